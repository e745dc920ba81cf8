// Stand-in host entry points (not in Unity) for input: what the player's mouse, fingers and keys
// do before the next frame.
namespace UnityEngine
{
    public static partial class EngineLoop
    {
        public static void SetMouse(Vector3 position, bool down) => Input.SetMouse(position, down);

        public static void SetTouches(params Touch[] touches) => Input.SetTouches(touches);

        public static void PressKey(KeyCode key) => Input.PressKey(key);
    }
}
