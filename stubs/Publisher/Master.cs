// Stand-in for the publisher SDK's Master: the menu tags its menus are marked with.
namespace Ketchapp.Utilities
{
    public static partial class Master
    {
        public enum Tags { AlwaysShown, Banner, Loot, Rotate, Skip }
    }
}
