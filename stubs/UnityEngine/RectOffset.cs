// Stand-in for UnityEngine.RectOffset: the padding of a layout group.
namespace UnityEngine
{
    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
    }
}
