// Stand-in for Unity's coroutines and yield instructions: a coroutine runs to its first yield at once and is resumed
// by the frame loop for yield null, WaitForSeconds (scaled time), WaitForSecondsRealtime, WaitForFixedUpdate,
// WaitForEndOfFrame, a nested IEnumerator or Coroutine and an AsyncOperation; it stops when its object is
// deactivated or destroyed.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal int resumeFrame;
        internal double resumeTime;
        internal bool done;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // Works as a nested IEnumerator: the coroutine waits while keepWaiting is true.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float seconds;
        double until = -1;

        public WaitForSecondsRealtime(float time) { seconds = time; }

        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = Time.realtime + seconds;
                if (Time.realtime < until) return true;
                until = -1;
                return false;
            }
        }
    }

    internal static class Coroutines
    {
        internal enum Phase { Normal, Fixed, EndOfFrame }

        static readonly List<Coroutine> all = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            all.Add(co);
            Step(co);
            return co;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var co in all)
                if (co.owner == (object)owner) co.done = true;
        }

        // Runs the coroutine until it yields something to wait for, or ends.
        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Messages.Report(e); co.done = true; return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; ResumeWaiters(co); }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitingFor = y;
                co.resumeFrame = Time.frameCount + 1;
                if (y is WaitForSeconds w) co.resumeTime = Time.timeD + w.seconds;
                // waiting coroutines resume in the order they began to wait
                all.Remove(co);
                all.Add(co);
                return;
            }
        }

        // A coroutine waiting on one that just ended goes on at once.
        static void ResumeWaiters(Coroutine ended)
        {
            foreach (var co in all.ToArray())
                if (!co.done && co.waitingFor == (object)ended && !co.owner.destroyed) Step(co);
        }

        internal static void Run(Phase phase)
        {
            foreach (var co in all.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed) { co.done = true; continue; }
                if (Ready(co, phase)) Step(co);
            }
            all.RemoveAll(c => c.done);
        }

        static bool Ready(Coroutine co, Phase phase)
        {
            switch (co.waitingFor)
            {
                case WaitForFixedUpdate _: return phase == Phase.Fixed;
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
            }
            if (phase != Phase.Normal) return false;
            switch (co.waitingFor)
            {
                case WaitForSeconds _: return Time.timeD >= co.resumeTime;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                default: return Time.frameCount >= co.resumeFrame;
            }
        }
    }
}
