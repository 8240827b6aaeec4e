// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic: a UI element's colour and raycast flag. Nothing is
// drawn here, so a graphic marked dirty is never rebuilt and OnPopulateMesh is only an override point.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual Texture mainTexture => null;
        public RectTransform rectTransform => (RectTransform)transform;

        public virtual void SetAllDirty()
        {
        }

        protected virtual void OnPopulateMesh(VertexHelper vh) => vh.Clear();
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
