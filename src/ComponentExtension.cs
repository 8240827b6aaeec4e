/*
 * Extension helpers that find components and interface implementations in a Unity object
 * hierarchy. Most searches walk Transforms breadth first with a queue. Several take an active
 * flag: when it is true the search also descends below inactive objects; otherwise only children
 * of objects with activeSelf set are visited. The interface lookups first require T to be an
 * interface, then collect MonoBehaviours with Unity's own searches or the recursive ones here, and
 * cast the matches to T. The scene-wide versions start from each root object of the active scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static class ComponentExtension
{
    /// <summary>
    /// Adds a component of the original's runtime type to destination and copies, by reflection,
    /// only the fields that GetFields returns with no binding flags, which are the public ones;
    /// properties and private serialized fields are not carried over.
    /// </summary>
    public static T CopyComponent<T>(this T original, GameObject destination) where T : Component
    {
        System.Type type = original.GetType();
        Component copy = destination.AddComponent(type);
        FieldInfo[] fields = type.GetFields();
        foreach (FieldInfo field in fields)
        {
            field.SetValue(copy, field.GetValue(original));
        }

        return copy as T;
    }

    /// <summary>
    /// Walks upward through the parents, starting with root itself, and returns T from the first
    /// object whose name matches and that has a T. A matching name without T keeps climbing. It
    /// returns null once it passes the top of the hierarchy.
    /// </summary>
    public static T GetComponentInPredecessorsByName<T>(this Component root, string name) where T : Component
    {
        if (root.name.Equals(name))
        {
            T component = root.GetComponent<T>();
            if (component != null)
            {
                return component;
            }
        }

        if (root.transform.parent != null)
        {
            return GetComponentInPredecessorsByName<T>(root.transform.parent, name);
        }

        return null;
    }

    /// <summary>
    /// Searches descendants breadth first, excluding root, and matches the component's object
    /// name.
    /// </summary>
    public static T GetComponentInDescendantsByName<T>(this Component root, string name) where T : Component
    {
        Queue<Transform> q = new Queue<Transform>();
        q.Enqueue(root.transform);
        while (q.Count > 0)
        {
            Transform transform = q.Dequeue();
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                q.Enqueue(child);
                // Each child is tested as it is queued, before any of its own children, so a
                // shallower match wins and, within one level, an earlier sibling wins; a
                // component's name is its GameObject's name.
                T component = child.GetComponent<T>();
                if (component != null && component.name.Equals(name))
                {
                    return component;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Breadth first from original itself, returning the first T found, so shallower objects win.
    /// An inactive object is still checked, but its children are skipped unless active is true.
    /// </summary>
    public static T GetComponentRecursively<T>(this Component original, bool active = false) where T : Component
    {
        List<T> components = new List<T>();
        Queue<Transform> q = new Queue<Transform>();
        q.Enqueue(original.transform);
        while (q.Count > 0)
        {
            Transform transform = q.Dequeue();
            T component = transform.GetComponent<T>();
            if (component != null)
            {
                return component;
            }

            if (active || transform.gameObject.activeSelf)
            {
                for (int i = 0; i < transform.childCount; i++)
                {
                    q.Enqueue(transform.GetChild(i));
                }
            }
        }

        return components.FirstOrDefault();
    }

    /// <summary>
    /// Collects every T breadth first, including those on original. The same rule applies: an
    /// inactive object contributes its own components but not its descendants' unless active is
    /// true.
    /// </summary>
    public static T[] GetComponentsRecursively<T>(this Component original, bool active = false) where T : Component
    {
        List<T> components = new List<T>();
        Queue<Transform> q = new Queue<Transform>();
        q.Enqueue(original.transform);
        while (q.Count > 0)
        {
            Transform transform = q.Dequeue();
            components.AddRange(transform.GetComponents<T>());

            if (active || transform.gameObject.activeSelf)
            {
                for (int i = 0; i < transform.childCount; i++)
                {
                    q.Enqueue(transform.GetChild(i));
                }
            }
        }

        return components.ToArray();
    }

    /// <summary>
    /// With active false, an inactive root is skipped together with its whole subtree.
    /// </summary>
    public static T[] GetComponentsInScene<T>(bool active = false) where T : Component
    {
        List<T> components = new List<T>();
        foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            if (active || root.activeSelf)
            {
                components.AddRange(GetComponentsRecursively<T>(root.transform, active));
            }
        }

        return components.ToArray();
    }

    // Interfaces \\
    public static T GetInterface<T>(this Component root)
    {
        // A class or struct T throws NotSupportedException instead of returning default.
        if (!typeof(T).IsInterface)
        {
            throw new NotSupportedException("Given type is not an interface! " + typeof(T));
        }

        // Only MonoBehaviours whose type lists T among its interfaces are kept. The cast goes
        // through object because MonoBehaviour cannot be converted directly to an unconstrained T.
        IEnumerable<T> interfaces = root.GetComponents<MonoBehaviour>()
            .Where(a => a.GetType().GetInterfaces().Any(k => k == typeof(T)))
            .Select(a => (T)(object)a);

        return interfaces.FirstOrDefault();
    }

    public static T[] GetInterfaces<T>(this Component root)
    {
        if (!typeof(T).IsInterface)
        {
            throw new NotSupportedException("Given type is not an interface! " + typeof(T));
        }

        IEnumerable<T> interfaces = root.GetComponents<MonoBehaviour>()
            .Where(a => a.GetType().GetInterfaces().Any(k => k == typeof(T)))
            .Select(a => (T)(object)a);

        return interfaces.ToArray();
    }

    public static T GetInterfaceInChildren<T>(this Component root, bool active = false)
    {
        if (!typeof(T).IsInterface)
        {
            throw new NotSupportedException("Given type is not an interface! " + typeof(T));
        }

        // Unity's GetComponentsInChildren includes root's own object, and here active is passed as
        // its includeInactive argument.
        IEnumerable<T> interfaces = root.GetComponentsInChildren<MonoBehaviour>(active).Where(a => a.GetType().GetInterfaces().Any(k => k == typeof(T))).Select(a => (T)(object)a);
        return interfaces.FirstOrDefault();
    }

    public static T[] GetInterfacesInChildren<T>(this Component original, bool active)
    {
        if (!typeof(T).IsInterface)
        {
            throw new NotSupportedException("Given type is not an interface! " + typeof(T));
        }

        IEnumerable<T> interfaces = original.GetComponentsInChildren<MonoBehaviour>(active).Where(a => a.GetType().GetInterfaces().Any(k => k == typeof(T))).Select(a => (T)(object)a);
        return interfaces.ToArray();
    }

    public static T GetInterfaceInAnyChildren<T>(this Component original, bool active = false)
    {
        if (!typeof(T).IsInterface)
        {
            throw new NotSupportedException("Given type is not an interface! " + typeof(T));
        }

        // Uses the recursive search above, so active controls descent below inactive objects
        // rather than inclusion.
        IEnumerable<T> interfaces = original.GetComponentsRecursively<MonoBehaviour>(active).Where(a => a.GetType().GetInterfaces().Any(k => k == typeof(T))).Select(a => (T)(object)a);
        return interfaces.FirstOrDefault();
    }

    public static T[] GetInterfacesInAnyChildren<T>(this Component original, bool active = false)
    {
        if (!typeof(T).IsInterface)
        {
            throw new NotSupportedException("Given type is not an interface! " + typeof(T));
        }

        IEnumerable<T> interfaces = original.GetComponentsRecursively<MonoBehaviour>(active).Where(a => a.GetType().HasInterface(typeof(T))).Select(a => (T)(object)a);
        return interfaces.ToArray();
    }

    public static T GetInterfaceInScene<T>(bool active = false)
    {
        if (!typeof(T).IsInterface)
        {
            throw new NotSupportedException("Given type is not an interface! " + typeof(T));
        }

        List<T> interfaces = new List<T>();
        foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            if (active || root.activeSelf)
            {
                // Any component on the root serves as the starting point, since the search runs
                // from its transform, which is the root itself.
                interfaces.AddRange(GetInterfacesInAnyChildren<T>(root.GetComponent<Component>(), active));
                if (interfaces.Count > 0)
                {
                    interfaces.FirstOrDefault();
                }
            }
        }

        // Returns the first match in root order, or default when no root yields one.
        return interfaces.FirstOrDefault();
    }

    public static T[] GetInterfacesInScene<T>(bool active = false)
    {
        if (!typeof(T).IsInterface)
        {
            throw new NotSupportedException("Given type is not an interface! " + typeof(T));
        }

        List<T> interfaces = new List<T>();
        foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            if (active || root.activeSelf)
            {
                interfaces.AddRange(GetInterfacesInAnyChildren<T>(root.GetComponent<Component>(), active));
            }
        }

        return interfaces.ToArray();
    }
}
