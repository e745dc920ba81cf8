// Stand-in for Unity's Input: the mouse, touches and keys the host sets through EngineLoop
// (SetMouse, SetTouches, PressKey). A change is seen from the next frame: presses and releases
// (and a touch's Began/Moved/Ended phase) for that frame only, then the state rests. As in Unity,
// the first finger moves the mouse position.
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Input
    {
        private static Vector3 mouse;
        private static bool mouseHeld;
        private static int mouseFrame = -1;
        private static Touch[] setTouches = new Touch[0];
        private static int touchFrame = -1;
        private static readonly Dictionary<KeyCode, int> keyFrames = new Dictionary<KeyCode, int>();

        static Input() => EngineLoop.OnReset += Clear;

        public static Vector3 mousePosition => mouse;

        /// <summary>
        /// Only button 0 is tracked, so any other button always reads false here, unlike Unity,
        /// which also reports the right and middle mouse buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;

        public static bool GetMouseButtonDown(int button) => button == 0 && mouseHeld && mouseFrame == Time.frameCount;

        public static bool GetMouseButtonUp(int button) => button == 0 && !mouseHeld && mouseFrame == Time.frameCount;

        public static bool GetKeyDown(KeyCode key) => keyFrames.TryGetValue(key, out int frame) && frame == Time.frameCount;

        public static Touch[] touches
        {
            get
            {
                if (Time.frameCount <= touchFrame) return setTouches;
                var resting = new List<Touch>();
                foreach (Touch touch in setTouches)
                {
                    if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) continue;
                    Touch rest = touch;
                    rest.phase = TouchPhase.Stationary;
                    rest.deltaPosition = Vector2.zero;
                    resting.Add(rest);
                }
                return resting.ToArray();
            }
        }

        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index) => touches[index];

        internal static void SetMouse(Vector3 position, bool down)
        {
            if (down != mouseHeld) mouseFrame = Time.frameCount + 1;
            mouse = position;
            mouseHeld = down;
        }

        internal static void SetTouches(Touch[] touches)
        {
            setTouches = touches;
            if (touches.Length > 0) mouse = touches[0].position;
            touchFrame = Time.frameCount + 1;
        }

        internal static void PressKey(KeyCode key) => keyFrames[key] = Time.frameCount + 1;

        private static void Clear()
        {
            mouse = Vector3.zero;
            mouseHeld = false;
            mouseFrame = touchFrame = -1;
            setTouches = new Touch[0];
            keyFrames.Clear();
        }
    }
}
