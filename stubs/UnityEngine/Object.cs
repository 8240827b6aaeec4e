// Stand-in for UnityEngine.Object: the base of every engine object, with Unity's "destroyed equals null"
// comparison, Instantiate (a copy of a whole object with its children and components), Destroy and the
// scene-wide finds over live objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public string name
        {
            get { return this is Component c ? c.gameObject.name : objectName; }
            set { if (this is Component c) c.gameObject.name = value; else objectName = value; }
        }

        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static Object Instantiate(Object original)
        {
            if (IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone = source.CloneHierarchy(map);
            foreach (Object o in map.Values)
                if (o is Component c)
                    RemapReferences(c, map);
            clone.name = source.name + "(Clone)";
            clone.ActivateCloned();
            return map[original];
        }

        internal Object ShallowCopy() => (Object)MemberwiseClone();

        // Fields of a copied component that point into the copied hierarchy point to the copies, and its UnityEvents
        // start without the listeners added at run time, as in Unity.
        static void RemapReferences(Component component, Dictionary<Object, Object> map)
        {
            for (Type t = component.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(component);
                    if (value is Events.UnityEventBase)
                        field.SetValue(component, Activator.CreateInstance(value.GetType(), true));
                    else if (value is Object o && map.TryGetValue(o, out Object mapped))
                        field.SetValue(component, mapped);
                    else if (value is Array array && typeof(Object).IsAssignableFrom(field.FieldType.GetElementType()))
                    {
                        Array copy = (Array)array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object item && map.TryGetValue(item, out Object m))
                                copy.SetValue(m, i);
                        field.SetValue(component, copy);
                    }
                    else if (value is IList list && !(value is Array) && field.FieldType.IsGenericType
                        && typeof(Object).IsAssignableFrom(field.FieldType.GetGenericArguments()[0]))
                    {
                        IList copy = (IList)Activator.CreateInstance(field.FieldType);
                        foreach (object item in list)
                            copy.Add(item is Object io && map.TryGetValue(io, out Object m) ? m : item);
                        field.SetValue(component, copy);
                    }
                }
            }
        }

        /// <summary>Destroyed at the end of the current frame, as in Unity.</summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            Engine.DestroyLater(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            if (obj is GameObject go) go.DestroyNow();
            else if (obj is Component c) c.gameObject.RemoveComponent(c);
            else obj.destroyed = true;
        }

        /// <summary>
        /// Does nothing here; in Unity it keeps the object through scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T FindObjectOfType<T>() => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() => GameObject.Live
            .Where(g => g.activeInHierarchy)
            .SelectMany(g => g.Components.Cast<Object>().Prepend(g))
            .Where(c => !(c is Behaviour b) || b.enabled)
            .OfType<T>()
            .ToArray();
    }
}
