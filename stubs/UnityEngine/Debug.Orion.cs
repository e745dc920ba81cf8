// Stand-in for Unity's Debug.LogFormat with a log type, and LogOption.
namespace UnityEngine
{
    public enum LogOption { None = 0, NoStacktrace = 1 }

    public static partial class Debug
    {
        public static void LogFormat(LogType logType, LogOption logOptions, Object context, string format, params object[] args)
            => Write(logType, string.Format(format, args));
    }
}
