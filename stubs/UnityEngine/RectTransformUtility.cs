// Stand-in for UnityEngine.RectTransformUtility: screen points are canvas points here (an overlay canvas with no
// scaling), so a point's local position is its offset from the rectangle's pivot.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 pivot = rect.position;
            localPoint = new Vector2(screenPoint.x - pivot.x, screenPoint.y - pivot.y);
            return true;
        }
    }
}
