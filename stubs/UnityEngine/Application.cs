// Stand-in for Unity's Application: always playing; platform and persistentDataPath are set by the
// host through EngineLoop (defaults: Android, a folder of this process under the system temp dir).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public static partial class Application
    {
        internal static readonly string s_defaultPath = Path.Combine(Path.GetTempPath(), "unity-standin-" + Environment.ProcessId);
        internal static string s_persistentDataPath = s_defaultPath;
        internal static RuntimePlatform s_platform = RuntimePlatform.Android;

        public static bool isPlaying => true;
        public static RuntimePlatform platform => s_platform;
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
