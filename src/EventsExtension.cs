/*
 * Reports whether a pointer raycast through the EventSystem hits any UI. It reuses one shared
 * static result list, which stays filled after the call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public static class EventsExtension
{
    public static List<RaycastResult> RaycastResults = new List<RaycastResult>();

    public static bool IsPointerOverAnUserInterfaceInstance(this EventSystem system)
    {
        RaycastResults.Clear();

        // With no active touch it returns false before raycasting, leaving the list empty.
        if (Input.touchCount <= 0) return false;

        PointerEventData eventData = new PointerEventData(system);
        eventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        system.RaycastAll(eventData, RaycastResults);

        return RaycastResults.Count > 0;
    }
}
