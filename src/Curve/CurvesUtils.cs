namespace Curve
{
    public static class CurvesUtils
    {
        /// <summary>
        /// The number padded with zeros to the given digits, e.g. 1 and 2 give "01".
        /// </summary>
        public static string GetSimpleName(int number, int digits) => number.ToString().PadLeft(digits, '0');
    }
}
