// Stand-in for UnityEngine.EventSystems.EventSystem: the current event system and the selected object. Nothing is
// drawn, so no raycaster exists and raycasts find nothing.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();

        /// <summary>The first enabled event system, as in Unity.</summary>
        public static EventSystem current => systems.Count > 0 ? systems[0] : null;

        GameObject selected;

        protected virtual void OnEnable() => systems.Add(this);
        protected virtual void OnDisable() => systems.Remove(this);

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) => this.selected = selected;

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) => raycastResults.Clear();

        public bool IsPointerOverGameObject() => false;
    }
}
