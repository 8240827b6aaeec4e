// Stand-in for UnityEngine.Rect: an axis-aligned rectangle (RectTransform.rect, Sprite.rect).
namespace UnityEngine
{
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        /// <summary>True when the point lies inside; the low edges count, the high edges do not (a negative size is allowed).</summary>
        public bool Contains(Vector2 point)
        {
            float xMin = Mathf.Min(x, x + width), xMax = Mathf.Max(x, x + width);
            float yMin = Mathf.Min(y, y + height), yMax = Mathf.Max(y, y + height);
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }
    }
}
