// Stand-in for Unity's Application.productName: the build's product name (player settings are not here).
namespace UnityEngine
{
    public static partial class Application
    {
        public static string productName => "Game";
    }
}
