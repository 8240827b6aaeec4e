// Stand-in for UnityEngine.EventSystems.UIBehaviour: the base of the UI components, a MonoBehaviour so the
// engine's messages reach them and their game subclasses.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => enabled && gameObject.activeInHierarchy;
    }
}
