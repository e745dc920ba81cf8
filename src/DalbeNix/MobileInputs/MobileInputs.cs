/*
 * Turns the first touch, or the left mouse button when no touch exists, into press state and
 * gesture events through static fields that any caller can read. Tick must run once per frame. It
 * starts a press with Down, tracks position and elapsed time while the press lasts, and calls Up
 * when contact ends. Up fills the shared SwipeInfo with its end point and direction, then uses its
 * Length and the elapsed time to raise swipe or tap callbacks, followed by the two up callbacks.
 * The tuning values are static, so changing them affects every user of the class.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DalbeNix.MobileInputs
{
    public static class MobileInputs
    {
        public static bool log = false;

        /// <summary>
        /// In seconds; a press must be released while swipeTimer is still below this to count as a
        /// swipe.
        /// </summary>
        public static float swipeMaxDuration = 0.75f;

        /// <summary>
        /// Compared against Length, so it is measured along the dominant axis only, in the same
        /// screen-pixel units as touch and mouse positions.
        /// </summary>
        public static float swipeMinLength = 50;
        
        /// <summary>
        /// Down replaces this with a new instance on each press, so flags such as cancelled from
        /// one press never carry into the next.
        /// </summary>
        private static SwipeInfo swipe = new SwipeInfo();

        public static Action<SwipeInfo> onSwipe;

        public static Action<SwipeInfo> onNextSwipe;

        public static Action<Vector2> onTap;

        public static Action<Vector2> onNextTap;
        
        public static Action<Vector2> onUp;
        
        public static Action<Vector2> onNextUp;

        [Header("Reseted when onBeginDrag is called")]
        public static Vector2 position;

        public static Vector2 direction;

        public static Vector2 movement;

        public static Vector2 downPosition;

        public static bool down = false;

        public static bool hold = false;
        
        public static bool up = false;

        private static Vector2 previousFingerPosition;

        private static float swipeTimer;

        /// <summary>
        /// Shared gesture record passed to swipe handlers; Up sets end, direction and ended before
        /// any handler sees it.
        /// </summary>
        public class SwipeInfo
        {
            public Vector2 start;
            public Vector2 end;
            public float angle;
            public float length;
            public Direction direction;

            public bool started = false;
            public bool ended = false;
            public bool cancelled = false;


            public enum Direction { UP, RIGHT, DOWN, LEFT }

            public void Cancel() { cancelled = true; }

            public void Start([Optional] Vector2 pos) { start = pos; }

            public void End([Optional] Vector2 pos) { end = pos; }

            /// <summary>
            /// The absolute value of atan2 gives 0 to 180 degrees from the positive x axis, so
            /// mirrored swipes match: deltas of (0,10) and (0,-10) both give 90.
            /// </summary>
            public float Angle()
            {
                float angle = Mathf.Abs(Mathf.Atan2(end.y - start.y, end.x - start.x));
                angle = angle * Mathf.Rad2Deg;
                if (angle > 360) angle -= 360;
                return angle;
            }
            public float Length()
            {
                // Returns the dominant-axis distance made positive by the direction sign, e.g.
                // start (0,0) and end (-80,30) is LEFT, so -80 times -1 gives 80.
                if (ended && !cancelled)
                {
                    float swipeHorizontalLength = end.x - start.x;
                    float swipeVerticalLength = end.y - start.y;
                    float sideFactor = 1;
                    if (direction == Direction.LEFT || direction == Direction.DOWN) sideFactor = -1;
                    if (direction == Direction.RIGHT || direction == Direction.LEFT)
                    {
                        return swipeHorizontalLength * sideFactor;
                    }
                    else
                    {
                        return swipeVerticalLength * sideFactor;
                    }
                }

                // Before ended is set or after Cancel, this tiny value keeps the result below
                // swipeMinLength, so the press reads as a tap rather than a swipe.
                return 0.0001f;
            }
        }


        /// <summary>
        /// Call once per frame (the touch input manager does). A press starts on a new first touch
        /// or left click; while it is active, it follows the first touch, or the mouse when there
        /// are no touches, and ends (Up) once neither a touch nor the left button is held.
        /// </summary>
        public static void Tick()
        {
            // The !down guard ignores a new Began while a press is active, and when any touch is
            // listed the mouse button is not checked at all.
            if (!down && (Input.touchCount > 0 ? Input.GetTouch(0).phase == TouchPhase.Began : Input.GetMouseButtonDown(0)))
            {
                Down(Input.touchCount > 0 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition);
            }

            if(down)
            {
                // This also runs on the frame Down fires, so the elapsed time includes that
                // frame's deltaTime.
                swipeTimer += Time.deltaTime;
                if (Input.touchCount > 0)
                {
                    var touch = Input.GetTouch(0);
                    position = touch.position;
                }
                else
                {
                    position = Input.mousePosition;
                }
                // hold is recomputed from scratch each frame, so it is true only on frames where
                // contact still exists; a finger's contact ends on the frame it ends.
                hold = false;
                if(Input.touchCount > 0)
                {
                    // Began, Moved and Stationary precede Ended in TouchPhase, so both Ended and
                    // Canceled end the press.
                    hold = Input.GetTouch(0).phase < TouchPhase.Ended;
                }
                else
                {
                    if (Input.GetMouseButton(0))
                    {
                        hold = true;
                    }
                }
                if (!hold) Up(position);
            }

            if(up)
            {
                // The up flag set by Up is cleared here when any touch is listed or the left
                // button is not held.
                if(Input.touchCount > 0) up = false; 
                else if(!Input.GetMouseButton(0)) up = false;
            }
        }
        private static Vector2 GetMovement(Vector2 currentPosition)
        {
            Vector2 move = currentPosition - previousFingerPosition;
            previousFingerPosition = currentPosition;
            return move;
        }

        private static Vector2 GetCurrentMovement() { return movement; }

        private static void Down([Optional] Vector2 pos)
        {
            position = pos;
            // Seeding this with the press point makes the first GetMovement delta relative to
            // where the press began.
            previousFingerPosition = position;
            downPosition = position;
            down = true;
            up = false;
            swipeTimer = 0;

            swipe = new SwipeInfo();
            swipe.Start(pos);

            if (log) Debug.Log("Mobile Inputs - Down");
        }
        /// <summary>
        /// A release classifies the press as a swipe (quick and long), a tap (short), or neither
        /// (slow and long, or a length of exactly swipeMinLength).
        /// </summary>
        private static void Up([Optional] Vector2 pos)
        {
            down = false;
            up = true;
            
            swipe.End(pos);
            // Ties between |x| and |y| fall to the vertical branch: a delta of (30,30) gives UP
            // and (30,-30) gives DOWN.
            Vector2 l_delta = swipe.end - swipe.start;
            if (Mathf.Abs(l_delta.x) > Mathf.Abs(l_delta.y)) swipe.direction = l_delta.x > 0 ? SwipeInfo.Direction.RIGHT : SwipeInfo.Direction.LEFT;
            else swipe.direction = l_delta.y > 0 ? SwipeInfo.Direction.UP : SwipeInfo.Direction.DOWN;
            // This must be set before the checks below, because Length returns 0.0001 until ended
            // is true.
            swipe.ended = true;

            //Swipe Check
            if (swipeTimer < swipeMaxDuration && swipe.Length() > swipeMinLength)
            {

                if (log) Debug.Log($"Mobile Inputs - End swipe : {swipe.Length()} {swipe.Angle()}");
                if (onSwipe != null)
                {
                    if (log) Debug.Log("Mobile Inputs - Call onSwipe event");
                    onSwipe(swipe);
                    if (log) Debug.Log("Mobile Inputs - After call onSwipe event");
                }
            }
            else if (swipe.Length() < swipeMinLength)
            {
                if (log) Debug.Log("Mobile Inputs - End tap");
                if (onTap != null)
                {
                    if (log) Debug.Log("Mobile Inputs - Call onTap event");
                    // Taps report the release point, not downPosition.
                    onTap(pos);
                    if (log) Debug.Log("Mobile Inputs - After call onTap event");
                }
            }

            //Next Swipe Check
            if (swipeTimer < swipeMaxDuration && swipe.Length() > swipeMinLength)
            {
                // Length is evaluated again here, so if an onSwipe handler called Cancel, it now
                // returns 0.0001 and the press takes the tap branch, reaching onNextTap instead of
                // onNextSwipe.
                if (log) Debug.Log($"Mobile Inputs - End swipe : {swipe.Length()} {swipe.Angle()}");
                if (onNextSwipe != null)
                {
                    if (log) Debug.Log("Mobile Inputs - Call onNextSwipe event");
                    onNextSwipe(swipe);
                    if (log) Debug.Log("Mobile Inputs - After call onNextSwipe event");
                }
            }
            else if (swipe.Length() < swipeMinLength)
            {
                if (log) Debug.Log("Mobile Inputs - End tap");
                if (onNextTap != null)
                {
                    if (log) Debug.Log("Mobile Inputs - Call onNextTap event");
                    onNextTap(pos);
                    if (log) Debug.Log("Mobile Inputs - After call onNextTap event");
                }
            }
            
            // These run on every release, after any swipe or tap callbacks, with onNextUp called
            // before onUp.
            if(onNextUp != null)
            {
                onNextUp(pos);
            }
            if(onUp != null)
            {
                onUp(pos);
            }
        }
    }
}
