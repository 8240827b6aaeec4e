// Stand-in for UnityEngine.Touch: one finger on the screen, as Input.GetTouch reports it.
namespace UnityEngine
{
    public struct Touch
    {
        public int fingerId { get; }
        public Vector2 position { get; }
        public Vector2 deltaPosition { get; }
        public TouchPhase phase { get; }
    }
}
