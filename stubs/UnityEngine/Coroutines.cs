// Part of the stand-in of the Unity engine: coroutines. A coroutine runs at once up to its first
// yield, then is resumed by the frame loop: null (next frame), WaitForSeconds (scaled time),
// WaitForEndOfFrame (end of the same frame), WaitUntil, a nested IEnumerator (run as a
// sub-routine), another Coroutine (waits for its end) and an AsyncOperation (waits until it is
// done).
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

    // A wait that the coroutine asks each frame whether to keep waiting.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !predicate(); }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { NextFrame, Seconds, EndOfFrame, OtherCoroutine, Async }

        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal Wait wait;
        internal float waitUntil;
        internal int yieldFrame;
        internal object waitingFor;
        internal bool finished;
    }

    internal static class CoroutineRunner
    {
        private static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            c.stack.Push(routine);
            running.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            c.finished = true;
            running.Remove(c);
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in running.ToArray())
                if (ReferenceEquals(c.owner, owner) && ReferenceEquals(c.routine, routine))
                    Stop(c);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in running.ToArray())
                if (ReferenceEquals(c.owner, owner))
                    Stop(c);
        }

        internal static void Clear()
        {
            foreach (Coroutine c in running)
                c.finished = true;
            running.Clear();
        }

        // Runs the coroutine until it has to wait, or ends.
        private static void Advance(Coroutine c)
        {
            while (!c.finished)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    // An exception ends the whole coroutine, nested routines included, as in
                    // Unity, but here it is added to StandInHost.Exceptions and written to
                    // standard error rather than logged to the Unity console.
                    StandInHost.ReportException(e, "coroutine of " + c.owner.name + " (" + c.owner.GetType().Name + ")");
                    Stop(c);
                    return;
                }
                if (c.finished)
                    return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        Stop(c);
                        return;
                    }
                    continue;
                }

                object yielded = top.Current;
                c.yieldFrame = Time.frameCount;
                c.waitingFor = null;
                if (yielded is WaitForSeconds seconds)
                {
                    c.wait = Coroutine.Wait.Seconds;
                    c.waitUntil = Time.time + seconds.seconds;
                    return;
                }
                if (yielded is WaitForEndOfFrame)
                {
                    c.wait = Coroutine.Wait.EndOfFrame;
                    return;
                }
                if (yielded is Coroutine other)
                {
                    if (other.finished)
                        continue;
                    c.wait = Coroutine.Wait.OtherCoroutine;
                    c.waitingFor = other;
                    return;
                }
                if (yielded is AsyncOperation operation)
                {
                    c.wait = Coroutine.Wait.Async;
                    c.waitingFor = operation;
                    return;
                }
                if (yielded is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.wait = Coroutine.Wait.NextFrame;
                return;
            }
        }

        private static bool IsDue(Coroutine c)
        {
            if (c.finished)
                return false;
            bool laterFrame = Time.frameCount > c.yieldFrame;
            switch (c.wait)
            {
                case Coroutine.Wait.NextFrame:
                    return laterFrame;
                case Coroutine.Wait.Seconds:
                    return laterFrame && Time.time >= c.waitUntil;
                case Coroutine.Wait.OtherCoroutine:
                    return ((Coroutine)c.waitingFor).finished;
                case Coroutine.Wait.Async:
                    return laterFrame && ((AsyncOperation)c.waitingFor).isDone;
                default:
                    return false;
            }
        }

        // The frame's coroutine phase, after Update.
        internal static void ResumeDue()
        {
            foreach (Coroutine c in running.ToArray())
                if (IsDue(c))
                    Advance(c);
        }

        // The end of the frame: those waiting for it go on.
        internal static void ResumeEndOfFrame()
        {
            // The host runs this step before objects given to Destroy go, so these coroutines can
            // still see them; Unity destroys such objects before rendering and resumes
            // end-of-frame waits only after rendering, so there they are already gone.
            foreach (Coroutine c in running.ToArray())
                if (!c.finished && c.wait == Coroutine.Wait.EndOfFrame)
                    Advance(c);
        }
    }
}
