// Stand-in for Unity's Application.version: the build's version string (player settings are not here).
namespace UnityEngine
{
    public static partial class Application
    {
        public static string version => "1.0";
    }
}
