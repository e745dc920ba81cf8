// Stand-in for Unity's Assertions: a failed assertion is logged as an error, not thrown.
namespace UnityEngine.Assertions
{
    public static partial class Assert
    {
        public static void IsTrue(bool condition, string message)
        {
            if (!condition) Debug.LogError("Assertion failed. " + message);
        }

        public static void IsNotNull<T>(T value) where T : class
        {
            if (value is Object o ? !o : value == null) Debug.LogError("Assertion failed. Value was Null");
        }
    }
}
