// Stand-in for Unity's SystemInfo.
namespace UnityEngine
{
    public static partial class SystemInfo
    {
        public static string deviceModel => "Stand-in Device";
    }
}
