// Stand-in for UnityEngine.Input: there is no device here, so no key, mouse button or touch is ever down and the
// mouse stays at the origin.
using System;

namespace UnityEngine
{
    public static class Input
    {
        public static Vector3 mousePosition => new Vector3(0f, 0f, 0f);
        public static int touchCount => 0;

        public static Touch GetTouch(int index) => throw new ArgumentOutOfRangeException(nameof(index), "There are no touches.");
        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;
        public static bool GetKey(KeyCode key) => false;
        public static bool GetKeyUp(KeyCode key) => false;
    }
}
