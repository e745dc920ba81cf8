using System;
using System.Globalization;

namespace DalbeNix.Core.CSharp
{
    public static class CSharpUtility
    {
        /// <summary>
        /// Converts a text value to the type named by its full name (e.g. "System.Int32").
        /// Throws when the text does not convert.
        /// </summary>
        public static object GetConvertValue(string value, string typeName)
            => Convert.ChangeType(value, Type.GetType(typeName), CultureInfo.InvariantCulture);
    }
}
