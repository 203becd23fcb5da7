// Stand-in for the Unity engine's MonoBehaviour and coroutines (no engine here): message state and the coroutine scheduler.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, on;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this, root = routine };
            c.stack.Push(routine);
            if (!go.activeInHierarchy || destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                c.done = true;
                return c;
            }
            Host.routines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Host.routines) if (c.owner == this && c.root == routine) c.done = true;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Host.routines) if ((object)c.owner == this) c.done = true;
        }
    }

    public partial class YieldInstruction { }

    public partial class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public partial class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object wait;
        internal double until;
        internal int frame;

        internal bool Ready()
        {
            if (wait is WaitForSeconds) return Host.time >= until - 1e-6;
            if (wait is Coroutine c) return c.done;
            if (wait is WWW w) return w.isDone;
            if (wait is AsyncOperation a) return a.isDone;
            return frame < Host.frames;
        }

        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Host.LogException(e);
                    done = true;
                    return;
                }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                wait = top.Current;
                frame = Host.frames;
                if (wait is IEnumerator e2)
                {
                    stack.Push(e2);
                    continue;
                }
                if (wait is WaitForSeconds s) until = Host.time + s.seconds;
                return;
            }
        }
    }
}
