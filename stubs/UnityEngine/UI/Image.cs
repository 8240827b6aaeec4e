// Stand-in for UnityEngine.UI.Image and RawImage: graphics showing a sprite or a texture.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        float amount = 1f;

        public Sprite sprite { get; set; }

        /// <summary>The filled share, kept within 0..1 as in Unity.</summary>
        public float fillAmount
        {
            get => amount;
            set => amount = Mathf.Clamp01(value);
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }
}
