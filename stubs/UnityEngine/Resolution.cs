// Stand-in for UnityEngine.Resolution: a screen size in pixels.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
    }
}
