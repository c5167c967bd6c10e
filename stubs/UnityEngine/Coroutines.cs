// Stand-in for UnityEngine's coroutine and yield types (Coroutine, WaitForSeconds, WaitForEndOfFrame,
// AsyncOperation). The engine (Engine.cs) resumes a coroutine when what it yielded is ready.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal int waitFrame;
        internal double waitUntil;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        // Ends normally: whoever waits on it goes on.
        internal void Finish()
        {
            if (done) return;
            done = true;
            Engine.Finished(this);
        }

        // Stopped: whoever waits on it waits for ever, as in Unity.
        internal void Stop()
        {
            if (done) return;
            done = true;
            waitingFor = null;
            Engine.Finished(this, false);
        }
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

    public class AsyncOperation : YieldInstruction
    {
        public bool allowSceneActivation { get; set; } = true;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }

    // What the stand-ins yield for "wait until this is true" (DOTween's WaitForCompletion, say).
    internal sealed class WaitCondition : YieldInstruction
    {
        internal readonly Func<bool> done;

        internal WaitCondition(Func<bool> done)
        {
            this.done = done;
        }
    }
}
