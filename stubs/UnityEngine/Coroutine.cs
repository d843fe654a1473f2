// Stand-in for Unity's coroutines: Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // Every operation here completes at once.
    public class AsyncOperation : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        static readonly List<Coroutine> running = new List<Coroutine>();
        internal MonoBehaviour owner;
        internal string method;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        bool endOfFrame;
        int resumeFrame;
        float resumeTime = float.MinValue;
        Coroutine awaited;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, method = method };
            c.stack.Push(routine);
            running.Add(c);
            c.Step();
            return c;
        }

        internal static void Stop(Predicate<Coroutine> which)
        {
            foreach (var c in running)
                if (which(c)) c.done = true;
        }
        internal static void Clear() => running.Clear();

        // Resumes the coroutines whose wait is over: the normal pass after Update, or the end-of-frame pass.
        internal static void Resume(bool atEndOfFrame)
        {
            foreach (var c in running.ToArray())
                if (!c.done && c.endOfFrame == atEndOfFrame && c.Ready()) c.Step();
            running.RemoveAll(c => c.done);
        }

        bool Ready()
        {
            if (Time.frameCount < resumeFrame) return false;
            if (awaited != null) return awaited.done;
            return Time.time + 1e-4f >= resumeTime;
        }

        void Step()
        {
            while (!done && stack.Count > 0)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Engine.Report(e); break; }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                // As in Unity, any other yielded value, null included, resumes on the next frame.
                // An AsyncOperation also lands here; Unity would instead wait until that operation
                // is done.
                Wait(y);
                return;
            }
            done = true;
        }

        void Wait(object y)
        {
            awaited = y as Coroutine;
            endOfFrame = y is WaitForEndOfFrame;
            resumeTime = y is WaitForSeconds w ? Time.time + w.seconds : float.MinValue;
            // The end-of-frame pass of this frame is still to come while a frame runs its earlier phases.
            resumeFrame = endOfFrame && StandIn.inFrame && !StandIn.endOfFramePhase ? Time.frameCount : Time.frameCount + 1;
        }
    }
}
