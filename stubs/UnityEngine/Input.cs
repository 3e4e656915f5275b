// Part of the stand-in of the Unity engine: Input, the keyboard and the pointer. The host's typed
// commands queue presses and releases; each frame applies what was queued for it, and the
// "down" and "up" edges last that one frame. The pointer is in world units (the stand-in
// camera maps screen point (x, y) to world (x, y)); there is no touch screen.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static readonly bool[] mouseHeld = new bool[3];
        private static readonly bool[] mouseDown = new bool[3];
        private static readonly bool[] mouseUp = new bool[3];
        private static readonly List<System.Action> queued = new List<System.Action>();

        public static Vector3 mousePosition { get; private set; }

        public static int touchCount
        {
            get { return 0; }
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        // Any key or mouse button held.
        public static bool anyKey
        {
            get { return keysHeld.Count > 0 || mouseHeld[0] || mouseHeld[1] || mouseHeld[2]; }
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button >= 0 && button < 3 && mouseDown[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button >= 0 && button < 3 && mouseUp[button];
        }

        // ---- for the host ----

        internal static void QueueKey(KeyCode key, bool press)
        {
            queued.Add(() =>
            {
                if (press && keysHeld.Add(key))
                    keysDown.Add(key);
                else if (!press)
                    keysHeld.Remove(key);
            });
        }

        internal static void QueueMouse(int button, bool press)
        {
            queued.Add(() =>
            {
                if (press && !mouseHeld[button])
                {
                    mouseHeld[button] = true;
                    mouseDown[button] = true;
                }
                else if (!press && mouseHeld[button])
                {
                    mouseHeld[button] = false;
                    mouseUp[button] = true;
                }
            });
        }

        internal static void SetPointer(Vector3 position)
        {
            mousePosition = new Vector3(position.x, position.y, 0f);
        }

        internal static void BeginFrame()
        {
            System.Action[] due = queued.ToArray();
            queued.Clear();
            foreach (System.Action apply in due)
                apply();
        }

        internal static void EndFrame()
        {
            keysDown.Clear();
            for (int i = 0; i < 3; i++)
            {
                mouseDown[i] = false;
                mouseUp[i] = false;
            }
        }

        internal static void Reset()
        {
            keysHeld.Clear();
            queued.Clear();
            EndFrame();
            for (int i = 0; i < 3; i++)
                mouseHeld[i] = false;
            mousePosition = Vector3.zero;
        }
    }
}
