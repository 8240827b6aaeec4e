/*
 * Transform helpers: a test for whether a transform is an immediate child, and a flat
 * breadth-first list of all descendants.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class TransformExtension
{
    /// <summary>
    /// Checks immediate children only, not grandchildren.
    /// </summary>
    public static bool ContainsChild(this Transform transform, Transform child)
    {
        for (int i = 0, n = transform.childCount; i < n; i++)
        {
            if (child == transform.GetChild(i))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The result excludes original and is ordered by depth, then by sibling index; a childless
    /// transform gives an empty array.
    /// </summary>
    public static Transform[] GetChildrenRecursively(this Transform original)
    {
        List<Transform> children = new List<Transform>();
        Queue<Transform> visits = new Queue<Transform>();
        visits.Enqueue(original);

        while (visits.Count > 0)
        {
            Transform transform = visits.Dequeue();
            for (int i = 0; i < transform.childCount; i++)
            {
                children.Add(transform.GetChild(i));
                visits.Enqueue(transform.GetChild(i));
            }
        }

        return children.ToArray();
    }
}
