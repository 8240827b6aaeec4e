// Stand-in for UnityEngine.UI.ScrollRect: moves its content (a RectTransform) inside its own rectangle, the view.
// Normalized positions follow Unity's math on the two rectangles' bounds (0 = content's bottom/left edge at the
// view's, 1 = its top/right edge at the view's). A drag moves the content with the pointer; after it the content
// keeps its velocity, which decays at Unity's deceleration rate. At the end of a frame in which the content moved,
// onValueChanged is raised with the normalized position, as in Unity.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        const float decelerationRate = 0.135f;

        RectTransform contentRect;
        bool dragging;
        Vector2 pointerStart, contentStart, prevPosition, prevSize;

        public RectTransform content
        {
            get => contentRect;
            set
            {
                contentRect = value;
                UpdatePrevData();
            }
        }

        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        public Vector2 normalizedPosition => new Vector2(GetNormalizedPosition(0), GetNormalizedPosition(1));

        public float verticalNormalizedPosition
        {
            get => GetNormalizedPosition(1);
            set
            {
                // The content's bottom edge goes where this position puts it; the vertical velocity stops.
                float hidden = Size(contentRect, 1) - Size(View, 1);
                float newMin = Min(View, 1) - value * hidden;
                Vector2 position = contentRect.anchoredPosition;
                float y = position.y + newMin - Min(contentRect, 1);
                if (Mathf.Abs(position.y - y) > 0.01f)
                {
                    contentRect.anchoredPosition = new Vector2(position.x, y);
                    velocity = new Vector2(velocity.x, 0f);
                }
            }
        }

        RectTransform View => (RectTransform)transform;

        static float Min(RectTransform r, int axis) =>
            r == null ? 0f : axis == 0 ? r.position.x + r.rect.x : r.position.y + r.rect.y;

        static float Size(RectTransform r, int axis) =>
            r == null ? 0f : axis == 0 ? r.rect.width : r.rect.height;

        float GetNormalizedPosition(int axis)
        {
            float hidden = Size(contentRect, axis) - Size(View, axis);
            if (hidden <= 0f)
                return Min(View, axis) > Min(contentRect, axis) ? 1f : 0f;
            return (Min(View, axis) - Min(contentRect, axis)) / hidden;
        }

        public void StopMovement() => velocity = Vector2.zero;

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || contentRect == null) return;
            pointerStart = eventData.position;
            contentStart = contentRect.anchoredPosition;
            dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || contentRect == null) return;
            contentRect.anchoredPosition = contentStart + (eventData.position - pointerStart);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            dragging = false;
        }

        protected virtual void OnEnable() => UpdatePrevData();

        protected virtual void OnDisable()
        {
            dragging = false;
            velocity = Vector2.zero;
        }

        protected virtual void LateUpdate()
        {
            if (contentRect == null) return;
            float deltaTime = Time.unscaledDeltaTime;
            Vector2 position = contentRect.anchoredPosition;
            if (dragging && deltaTime > 0f)
                velocity = Vector2.Lerp(velocity, (position - prevPosition) / deltaTime, deltaTime * 10f);
            else if (!dragging && velocity != Vector2.zero)
            {
                Vector2 v = velocity * Mathf.Pow(decelerationRate, deltaTime);
                v = new Vector2(Mathf.Abs(v.x) < 1f ? 0f : v.x, Mathf.Abs(v.y) < 1f ? 0f : v.y);
                velocity = v;
                contentRect.anchoredPosition = position + v * deltaTime;
            }
            if (contentRect.anchoredPosition != prevPosition || contentRect.sizeDelta != prevSize)
            {
                onValueChanged.Invoke(normalizedPosition);
                UpdatePrevData();
            }
        }

        void UpdatePrevData()
        {
            if (contentRect == null) return;
            prevPosition = contentRect.anchoredPosition;
            prevSize = contentRect.sizeDelta;
        }
    }
}
