// Stand-in for UnityEngine.Canvas, CanvasGroup and CanvasRenderer. Nothing is drawn: a canvas update rebuilds
// no renderer.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases()
        {
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public sealed class CanvasRenderer : Component
    {
    }
}
