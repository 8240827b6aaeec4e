// Stand-in for UnityEngine.MonoBehaviour: a script component whose messages (Awake, OnEnable, Start, Update, ...)
// are found by reflection as Unity does, private ones too; a derived class's method replaces its base's.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, live;
        internal List<Coroutine> Routines = new List<Coroutine>();

        internal void ResetLifecycle()
        {
            awoken = started = live = false;
            Routines = new List<Coroutine>();
        }

        // The object became active in the hierarchy (or the component was added to an active object).
        internal void Activate()
        {
            if (!awoken)
            {
                awoken = true;
                Engine.Register(this);
                Engine.CallMessage(this, "Awake");
                if (destroyed || !gameObject.activeInHierarchy) return;
            }
            if (enabled && !live)
            {
                live = true;
                Engine.CallMessage(this, "OnEnable");
            }
        }

        internal void Deactivate()
        {
            if (live)
            {
                live = false;
                Engine.CallMessage(this, "OnDisable");
            }
            StopAllCoroutines();
        }

        internal void EnabledChanged(bool value)
        {
            if (value) Activate();
            else if (live)
            {
                live = false;
                Engine.CallMessage(this, "OnDisable");
            }
        }

        internal void Destroyed()
        {
            if (awoken) Engine.CallMessage(this, "OnDestroy");
            StopAllCoroutines();
            Engine.Unregister(this);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            Routines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.Stop();
            Routines.Remove(routine);
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Routines.ToArray())
                c.Stop();
            Routines.Clear();
        }
    }
}
