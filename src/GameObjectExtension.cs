/*
 * Sets a layer on a GameObject and, by depth-first recursion, on every descendant in child index
 * order. A null object is ignored.
 */
using UnityEngine;

public static class GameObjectExtension
{
    public static void SetLayerRecursively(this GameObject obj, int newLayer)
    {
        if (null == obj)
        {
            return;
        }

        obj.layer = newLayer;

        for (int i = 0; i < obj.transform.childCount; i++)
        {
            Transform child = obj.transform.GetChild(i);
            if (child == null || child == obj)
            {
                continue;
            }

            SetLayerRecursively(child.gameObject, newLayer);
        }
    }
}
