// Stand-in for part of Unity's UnityEngine (not the real engine; written from the game's calls):
// Input - mouse and one touch, set by the host with the stand-in-only Input.SetMouse before each frame; a second
// finger (a pinch) with Input.SetSecondTouch.
namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    public static class Input
    {
        private static Vector3 pendingPosition;
        private static bool pendingHeld;
        private static Vector3 position;
        private static Vector3 lastPosition;
        private static bool held;
        private static bool down;
        private static bool up;
        private static Vector3 pendingSecond, second, lastSecond;
        private static bool pendingSecondHeld, secondHeld, secondDown, secondUp;

        public static Vector3 mousePosition => position;

        // Stand-in only: the host sets the pointer before Step(); edges are seen for exactly one frame.
        public static void SetMouse(Vector3 screenPosition, bool button0Held)
        {
            pendingPosition = screenPosition;
            pendingHeld = button0Held;
        }

        // Stand-in only: a second finger on the screen, as SetMouse.
        public static void SetSecondTouch(Vector3 screenPosition, bool held)
        {
            pendingSecond = screenPosition;
            pendingSecondHeld = held;
        }

        internal static void BeginFrame()
        {
            lastSecond = second;
            second = pendingSecond;
            secondDown = pendingSecondHeld && !secondHeld;
            secondUp = !pendingSecondHeld && secondHeld;
            secondHeld = pendingSecondHeld;
            lastPosition = position;
            position = pendingPosition;
            down = pendingHeld && !held;
            up = !pendingHeld && held;
            held = pendingHeld;
        }

        internal static void Reset()
        {
            pendingPosition = position = lastPosition = Vector3.zero;
            pendingHeld = held = down = up = false;
            pendingSecond = second = lastSecond = Vector3.zero;
            pendingSecondHeld = secondHeld = secondDown = secondUp = false;
        }

        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;

        public static int touchCount => (held || up ? 1 : 0) + (secondHeld || secondUp ? 1 : 0);

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touchCount) throw new System.ArgumentException("Index out of bounds.");
            return index == 0 && (held || up) ? MakeTouch(position, lastPosition, down, up) : MakeTouch(second, lastSecond, secondDown, secondUp);
        }

        private static Touch MakeTouch(Vector3 position, Vector3 lastPosition, bool down, bool up)
        {
            var delta = down ? Vector3.zero : position - lastPosition;
            TouchPhase phase = down ? TouchPhase.Began : up ? TouchPhase.Ended : delta.sqrMagnitude > 0f ? TouchPhase.Moved : TouchPhase.Stationary;
            return new Touch { position = position, phase = phase };
        }
    }
}
