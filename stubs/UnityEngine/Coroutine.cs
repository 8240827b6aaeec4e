// Stand-in for UnityEngine's coroutine types: Coroutine, WaitForSeconds, WaitForEndOfFrame and
// CustomYieldInstruction. A coroutine runs at once up to its first yield, then is resumed by the frame loop
// (stubs/UnityEngine/Engine.cs): null waits a frame, WaitForSeconds the game time, WaitForEndOfFrame the end of
// the frame, a CustomYieldInstruction (WWW) from the next frame on until it stops waiting, a nested IEnumerator or
// Coroutine until it has finished.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class WaitForSeconds
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class Coroutine
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        float resumeAt;
        int stepFrame;
        Coroutine awaited;
        CustomYieldInstruction instruction;
        internal bool AtEndOfFrame;
        internal bool Done { get; private set; }

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Stop()
        {
            Done = true;
            stack.Clear();
        }

        internal bool Ready => !Done && Time.time >= resumeAt && (awaited == null || awaited.Done) && (instruction == null || !instruction.keepWaiting) && (AtEndOfFrame || Time.frameCount > stepFrame);

        /// <summary>Runs the routine until its next yield.</summary>
        internal void Step()
        {
            awaited = null;
            instruction = null;
            AtEndOfFrame = false;
            stepFrame = Time.frameCount;
            while (!Done && stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    break;
                }
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is WaitForSeconds wait)
                    resumeAt = Time.time + wait.Seconds;
                else if (current is WaitForEndOfFrame)
                    AtEndOfFrame = true;
                else if (current is Coroutine other)
                    awaited = other;
                else if (current is CustomYieldInstruction custom)
                    instruction = custom;
                else if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                return;
            }
            Done = true;
            owner.Routines.Remove(this);
        }
    }
}
