// Stand-in for Unity's Application: always playing on Android; persistentDataPath is set by the
// host through EngineLoop (default: a folder of this process under the system temp dir).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

    public static partial class Application
    {
        internal static readonly string s_defaultPath = Path.Combine(Path.GetTempPath(), "unity-standin-" + Environment.ProcessId);
        internal static string s_persistentDataPath = s_defaultPath;

        public static bool isPlaying => true;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(s_persistentDataPath);
                return s_persistentDataPath;
            }
        }
    }
}
