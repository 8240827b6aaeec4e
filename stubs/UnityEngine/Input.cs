// Stand-in for UnityEngine.Input: mouse, keys and touches as the game reads them each frame.
// There is no device here: the host or a test sets the state through the members marked
// "not a Unity API" below; the host's frame loop calls EndFrame after each frame, so a press or
// release shows in GetMouseButtonDown/Up and GetKeyUp for exactly one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<int> buttonsHeld = new HashSet<int>(), buttonsDown = new HashSet<int>(), buttonsUp = new HashSet<int>();
        private static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        private static Touch[] touches = new Touch[0];

        public static Vector3 mousePosition { get; private set; }
        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index) => touches[index];
        public static bool GetMouseButton(int button) => buttonsHeld.Contains(button);
        public static bool GetMouseButtonDown(int button) => buttonsDown.Contains(button);
        public static bool GetMouseButtonUp(int button) => buttonsUp.Contains(button);
        public static bool GetKey(KeyCode key) => keysHeld.Contains(key);
        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);

        /// <summary>Not a Unity API: moves the mouse.</summary>
        public static void SetMousePosition(Vector3 position) => mousePosition = position;

        /// <summary>Not a Unity API: presses (true) or releases (false) a mouse button.</summary>
        public static void SetMouseButton(int button, bool pressed)
        {
            if (pressed ? buttonsHeld.Add(button) : buttonsHeld.Remove(button))
            {
                (pressed ? buttonsDown : buttonsUp).Add(button);
            }
        }

        /// <summary>Not a Unity API: presses (true) or releases (false) a key.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (!pressed && keysHeld.Remove(key))
            {
                keysUp.Add(key);
            }
            else if (pressed)
            {
                keysHeld.Add(key);
            }
        }

        /// <summary>Not a Unity API: the touches reported until the next call (none to lift all fingers).</summary>
        public static void SetTouches(params Touch[] current) => touches = current ?? new Touch[0];

        /// <summary>Not a Unity API: the host calls it after each frame; presses and releases end.</summary>
        public static void EndFrame()
        {
            buttonsDown.Clear();
            buttonsUp.Clear();
            keysUp.Clear();
        }
    }
}
