/*
 * Raycasts the UI through the current EventSystem at a screen position, so EventSystem.current
 * must exist when either method is called. Raycast returns the hit object with the greatest depth,
 * or null when nothing is hit. RaycastAll returns every hit object in the order the EventSystem
 * reports them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;
using System.Collections.Generic;

public static class UIRaycastExtension
{
    public static GameObject Raycast(Vector3 screenPosition)
    {
        PointerEventData ped = new PointerEventData(EventSystem.current);
        ped.position = screenPosition;

        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(ped, results);
        if (results.Count > 0)
        {
            RaycastResult topItem = results[0];
            for (int i = 1; i < results.Count; ++i)
            {
                // A strict comparison keeps the earliest result among hits with equal depth.
                if (results[i].depth > topItem.depth)
                    topItem = results[i];
            }

            return topItem.gameObject;
        }
        return null;
    }

    public static GameObject[] RaycastAll(Vector3 screenPosition)
    {
        PointerEventData ped = new PointerEventData(EventSystem.current);
        ped.position = screenPosition;

        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(ped, results);

        return results.Select(v => v.gameObject).ToArray();
    }
}
