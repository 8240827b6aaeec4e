// Stand-in for UnityEngine.Input: mouse, keys and touches as the game reads them each frame.
// There is no device here: the host or a test sets the state through the members marked
// "not a Unity API" below. A press or release made between frames (or during one) shows in
// GetMouseButtonDown/Up and GetKeyUp for exactly the next frame (Time.frameCount + 1).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<int> buttonsHeld = new HashSet<int>();
        private static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        private static readonly Dictionary<int, int> buttonDownFrame = new Dictionary<int, int>(), buttonUpFrame = new Dictionary<int, int>();
        private static readonly Dictionary<KeyCode, int> keyUpFrame = new Dictionary<KeyCode, int>();
        private static Touch[] touches = new Touch[0];

        public static Vector3 mousePosition { get; private set; }
        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index) => touches[index];
        public static bool GetMouseButton(int button) => buttonsHeld.Contains(button);
        public static bool GetMouseButtonDown(int button) => buttonDownFrame.TryGetValue(button, out int frame) && frame == Time.frameCount;
        public static bool GetMouseButtonUp(int button) => buttonUpFrame.TryGetValue(button, out int frame) && frame == Time.frameCount;
        public static bool GetKey(KeyCode key) => keysHeld.Contains(key);
        public static bool GetKeyUp(KeyCode key) => keyUpFrame.TryGetValue(key, out int frame) && frame == Time.frameCount;

        /// <summary>Not a Unity API: moves the mouse.</summary>
        public static void SetMousePosition(Vector3 position) => mousePosition = position;

        /// <summary>Not a Unity API: presses (true) or releases (false) a mouse button.</summary>
        public static void SetMouseButton(int button, bool pressed)
        {
            if (pressed ? buttonsHeld.Add(button) : buttonsHeld.Remove(button))
            {
                (pressed ? buttonDownFrame : buttonUpFrame)[button] = Time.frameCount + 1;
            }
        }

        /// <summary>Not a Unity API: presses (true) or releases (false) a key.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed)
            {
                keysHeld.Add(key);
            }
            else if (keysHeld.Remove(key))
            {
                keyUpFrame[key] = Time.frameCount + 1;
            }
        }

        /// <summary>Not a Unity API: the touches reported until the next call (none lifts all fingers).</summary>
        public static void SetTouches(params Touch[] current) => touches = current ?? new Touch[0];
    }
}
