// Stand-in for Unity's Debug: messages are written to the console (stdout).
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static partial class Debug
    {
        static void Write(LogType type, object message)
            => Console.WriteLine((type == LogType.Log ? "" : type + ": ") + message);

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        /// <summary>
        /// Every context argument is ignored in this stub, whereas Unity uses it to link the
        /// message to that object in the editor.
        /// </summary>
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogErrorFormat(Object context, string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        public static void Assert(bool condition, object message, Object context)
        {
            if (!condition) Write(LogType.Assert, "Assertion failed: " + message);
        }
    }
}
