// Stand-in for part of Unity's UnityEngine (not the real engine; written from the game's calls):
// Input - mouse and one touch, set by the host with the stand-in-only Input.SetMouse before each frame.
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

        public static Vector3 mousePosition => position;

        // Stand-in only: the host sets the pointer before Step(); edges are seen for exactly one frame.
        public static void SetMouse(Vector3 screenPosition, bool button0Held)
        {
            pendingPosition = screenPosition;
            pendingHeld = button0Held;
        }

        internal static void BeginFrame()
        {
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
        }

        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;

        public static int touchCount => held || up ? 1 : 0;

        public static Touch GetTouch(int index)
        {
            if (index != 0 || touchCount == 0) throw new System.ArgumentException("Index out of bounds.");
            var delta = down ? Vector3.zero : position - lastPosition;
            TouchPhase phase = down ? TouchPhase.Began : up ? TouchPhase.Ended : delta.sqrMagnitude > 0f ? TouchPhase.Moved : TouchPhase.Stationary;
            return new Touch { position = position, phase = phase };
        }
    }
}
