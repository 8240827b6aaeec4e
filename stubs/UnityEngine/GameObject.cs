// Stand-in for UnityEngine.GameObject: a named object with an active state, a RectTransform (every object is a
// UI object here) and components; AddComponent runs Awake and OnEnable at once on an active object.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> Live = new List<GameObject>();

        internal List<Component> Components = new List<Component>();
        bool active = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            Live.Add(this);
            var rect = new RectTransform();
            rect.Attach(this);
            Components.Add(rect);
        }

        public Transform transform => (Transform)Components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is taken as a tag here, while Unity throws for a tag not defined in the
        /// project; layer likewise takes any int, where Unity accepts only 0 to 31.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy)
                HierarchyActiveChanged(!was);
        }

        internal void HierarchyActiveChanged(bool nowActive)
        {
            foreach (Component c in Components.ToArray())
                if (c is MonoBehaviour b)
                {
                    if (nowActive) b.Activate();
                    else b.Deactivate();
                }
            foreach (Transform child in transform.Children.ToArray())
                if (child.gameObject.activeSelf)
                    child.gameObject.HierarchyActiveChanged(nowActive);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.Attach(this);
            Components.Add(component);
            if (component is MonoBehaviour b && activeInHierarchy)
                b.Activate();
            return component;
        }

        internal void RemoveComponent(Component c)
        {
            if (c is MonoBehaviour b && activeInHierarchy)
                b.Deactivate();
            if (c is MonoBehaviour mb)
                mb.Destroyed();
            c.destroyed = true;
            Components.Remove(c);
        }

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => Components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => Components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, found, includeInactive);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.Components.OfType<T>());
            foreach (Transform child in go.transform.Children)
                Collect(child.gameObject, found, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        /// <summary>The first active object of that name, or null.</summary>
        public static GameObject Find(string name) => Live.FirstOrDefault(go => go.name == name && go.activeInHierarchy);

        /// <summary>Calls the method of that name on every MonoBehaviour of this object, as Unity does.</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (MonoBehaviour b in Components.OfType<MonoBehaviour>().ToArray())
                received |= Engine.CallMessage(b, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        internal GameObject CloneHierarchy(Dictionary<Object, Object> map)
        {
            var clone = (GameObject)ShallowCopy();
            clone.Components = new List<Component>();
            clone.destroyed = false;
            map[this] = clone;
            Live.Add(clone);
            foreach (Component c in Components)
            {
                var copy = (Component)c.ShallowCopy();
                copy.Attach(clone);
                if (copy is Transform t) t.ResetHierarchy();
                if (copy is MonoBehaviour b) b.ResetLifecycle();
                clone.Components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in transform.Children)
            {
                GameObject childClone = child.gameObject.CloneHierarchy(map);
                childClone.transform.parentTransform = clone.transform;
                clone.transform.Children.Add(childClone.transform);
            }
            return clone;
        }

        internal void ActivateCloned()
        {
            if (activeInHierarchy) HierarchyActiveChanged(true);
        }

        internal void DestroyNow()
        {
            if (destroyed) return;
            foreach (Transform child in transform.Children.ToArray())
                child.gameObject.DestroyNow();
            if (activeInHierarchy)
                foreach (MonoBehaviour b in Components.OfType<MonoBehaviour>().ToArray())
                    b.Deactivate();
            foreach (MonoBehaviour b in Components.OfType<MonoBehaviour>().ToArray())
                b.Destroyed();
            foreach (Component c in Components)
                c.destroyed = true;
            transform.parent?.Children.Remove(transform);
            destroyed = true;
            Live.Remove(this);
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }
}
