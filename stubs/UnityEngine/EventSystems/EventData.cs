// Stand-in for UnityEngine.EventSystems.BaseEventData, PointerEventData and RaycastResult: the data handed to
// the event handlers and raycasts.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public InputButton button { get; set; }
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }

        /// <summary>The camera of the raycaster that hit the pressed object; none here, as nothing is drawn.</summary>
        public Camera pressEventCamera => null;
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public int depth;
    }
}
