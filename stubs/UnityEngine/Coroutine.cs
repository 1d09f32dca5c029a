// Stand-in for the game engine's coroutines and yield instructions: a coroutine runs to its first yield
// when started and resumes in the frame loop (null: next frame; WaitForSeconds: once that much frame
// time has passed; WaitForEndOfFrame: after LateUpdate; nested routines).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal string methodName;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingOn;
        float resumeAt;
        internal bool done;
        internal bool atEndOfFrame;
        int steppedFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        /// <summary>Whether the coroutine may resume now (in the normal or the end-of-frame pass).</summary>
        internal bool Ready(bool endOfFrame)
        {
            if (done) return false;
            if (atEndOfFrame != endOfFrame) return false;
            if (!endOfFrame && steppedFrame == Time.frameCount) return false;
            if (waitingOn is WaitForSeconds) return Time.time >= resumeAt - 1e-5f;
            Coroutine inner = waitingOn as Coroutine;
            if (inner != null) return inner.done;
            return true;
        }

        internal void Step()
        {
            atEndOfFrame = false;
            waitingOn = null;
            steppedFrame = Time.frameCount;
            while (!done && stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    EngineLoop.Report(e);
                    Stop();
                    return;
                }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                object y = top.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    stack.Push(nested);
                    continue;
                }
                waitingOn = y;
                WaitForSeconds wait = y as WaitForSeconds;
                if (wait != null) resumeAt = Time.time + wait.seconds;
                atEndOfFrame = y is WaitForEndOfFrame;
                return;
            }
            Stop();
        }
    }
}
