/*
 * Extends ScrollRect with two events that pass the normalized scroll position when a drag begins
 * and when it ends, each raised after the base ScrollRect has handled the drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollRectCustomized : ScrollRect
{
    protected ScrollRectCustomized()
    {
        // Created here so listeners can be added at once; the null checks below only matter if a
        // caller assigns null.
        onDragBegin = new ScrollRectEvent();
        onDragEnd = new ScrollRectEvent();
    }

    public ScrollRectEvent onDragBegin { get; set; }
    public ScrollRectEvent onDragEnd { get; set; }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);

        if (onDragBegin != null)
        {
            onDragBegin.Invoke(normalizedPosition);
        }

    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);

        if (onDragEnd != null)
        {
            onDragEnd.Invoke(normalizedPosition);
        }
    }
}
