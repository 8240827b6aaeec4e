// The stand-in's own frame loop: NOT a Unity API. Unity's host calls the behaviours of the loaded scene each frame;
// here the example (example/) and the tests call Engine.RunFrame instead. A frame advances Time, runs Start for
// behaviours that have not started, then Update, resumes coroutines, runs LateUpdate, resumes coroutines waiting
// for the end of the frame, and last destroys what Destroy marked.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Object> pendingDestroy = new List<Object>();

        internal static void Register(MonoBehaviour b) => behaviours.Add(b);
        internal static void Unregister(MonoBehaviour b) => behaviours.Remove(b);
        internal static void DestroyLater(Object obj) => pendingDestroy.Add(obj);

        /// <summary>Runs one frame of deltaTime unscaled seconds.</summary>
        public static void RunFrame(float deltaTime = 1f / 30f)
        {
            Time.Advance(deltaTime);

            MonoBehaviour[] running;
            do
            {
                running = Running().Where(b => !b.started).ToArray();
                foreach (MonoBehaviour b in running)
                {
                    b.started = true;
                    CallMessage(b, "Start");
                }
            } while (running.Length > 0);

            foreach (MonoBehaviour b in Running().ToArray())
                if (IsRunning(b)) CallMessage(b, "Update");
            ResumeCoroutines(false);
            foreach (MonoBehaviour b in Running().ToArray())
                if (IsRunning(b)) CallMessage(b, "LateUpdate");
            ResumeCoroutines(true);

            foreach (Object obj in pendingDestroy.ToArray())
            {
                pendingDestroy.Remove(obj);
                Object.DestroyImmediate(obj);
            }
        }

        /// <summary>Runs frames while the condition holds, at most maxFrames; returns the frames run.</summary>
        public static int RunFrames(int maxFrames, Func<bool> whileTrue = null, float deltaTime = 1f / 30f)
        {
            int frames = 0;
            while (frames < maxFrames && (whileTrue == null || whileTrue()))
            {
                RunFrame(deltaTime);
                frames++;
            }
            return frames;
        }

        static bool IsRunning(MonoBehaviour b) => b.live && !b.destroyed && b.gameObject.activeInHierarchy;

        static IEnumerable<MonoBehaviour> Running() => behaviours.Where(IsRunning);

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                foreach (Coroutine c in b.Routines.ToArray())
                    if (c.Ready && c.AtEndOfFrame == endOfFrame)
                        c.Step();
        }

        /// <summary>Calls a message method by name (most derived first, private too), with no or one argument.</summary>
        internal static bool CallMessage(MonoBehaviour target, string name, object argument = null)
        {
            for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1)
                    .OrderBy(m => m.GetParameters().Length == (argument == null ? 0 : 1) ? 0 : 1)
                    .FirstOrDefault();
                if (method == null) continue;
                try
                {
                    method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { argument });
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
                return true;
            }
            return false;
        }
    }
}
