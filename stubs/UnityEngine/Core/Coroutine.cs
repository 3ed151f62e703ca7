// Stand-in for Unity's coroutine machinery (headless): Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame, CustomYieldInstruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Advance has no case for this type, so yielding it waits one frame and resumes after Update,
    /// whereas Unity resumes it after the next FixedUpdate.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string methodName;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal bool atEndOfFrame;
        int waitFrame;
        float resumeAt;
        object waitingOn;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            root = routine;
            this.methodName = methodName;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        // True while the coroutine waits on something that is not yet over.
        internal bool Waiting(bool endOfFrame)
        {
            if (atEndOfFrame) return !endOfFrame;
            if (endOfFrame) return true;
            if (Time.frameCount < waitFrame) return true;
            if (Time.time < resumeAt) return true;
            switch (waitingOn)
            {
                case null: return false;
                case Coroutine c: return !c.done;
                case CustomYieldInstruction y: return y.keepWaiting;
                default:
                    var p = waitingOn.GetType().GetProperty("isDone", BindingFlags.Public | BindingFlags.Instance);
                    return p != null && !(bool)p.GetValue(waitingOn);
            }
        }

        internal void Advance()
        {
            atEndOfFrame = false;
            waitingOn = null;
            resumeAt = 0f;
            waitFrame = 0;
            while (!done)
            {
                if (stack.Count == 0) { Stop(); return; }
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Engine.Report(e); Stop(); return; }
                if (!more) { stack.Pop(); continue; }
                object y = top.Current;
                switch (y)
                {
                    case WaitForSeconds w: resumeAt = Time.time + w.seconds; waitFrame = Time.frameCount + 1; return;
                    case WaitForEndOfFrame _: atEndOfFrame = true; return;
                    case Coroutine c: if (!c.done) { waitingOn = c; return; } continue;
                    case CustomYieldInstruction cy: if (cy.keepWaiting) { waitingOn = cy; return; } continue;
                    case IEnumerator nested: stack.Push(nested); continue;
                    case null: waitFrame = Time.frameCount + 1; return;
                    default:
                        if (y.GetType().GetProperty("isDone") != null) { waitingOn = y; waitFrame = Time.frameCount + 1; return; }
                        waitFrame = Time.frameCount + 1;
                        return;
                }
            }
        }
    }
}
