using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DalbeNix.Core.CSharp
{
    public static class ReflectionUtility
    {
        /// <summary>
        /// Every field of the type (static or not, any visibility) carrying attribute T, with that attribute.
        /// </summary>
        public static KeyValuePair<FieldInfo, T>[] GetFieldsWithAttributes<T>(Type type) where T : Attribute
            => type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance)
                .Select(field => new KeyValuePair<FieldInfo, T>(field, field.GetCustomAttribute<T>()))
                .Where(pair => pair.Value != null)
                .ToArray();
    }
}
