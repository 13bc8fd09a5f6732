// Stands in for the Unity engine (UnityEngine): coroutines (Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame, CustomYieldInstruction) and their scheduler.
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
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>A yield instruction that keeps the coroutine waiting while keepWaiting is true (checked once a frame).</summary>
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

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal readonly string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;

        // What the coroutine waits for before its next step.
        internal int m_ResumeFrame;
        internal float m_ResumeTime;
        internal bool m_EndOfFrame;
        internal int m_EndOfFrameFrame;
        internal Coroutine m_WaitCoroutine;
        internal CustomYieldInstruction m_WaitCustom;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_MethodName = methodName;
            m_Stack.Push(routine);
        }
    }

    /// <summary>
    /// Steps coroutines once a frame after Update: null waits a frame, WaitForSeconds game time, WaitForEndOfFrame the
    /// end of the frame, a nested IEnumerator runs to its end, a Coroutine is waited for, a CustomYieldInstruction (WWW)
    /// while keepWaiting. A coroutine stops with its owner (destroyed or deactivated) or on an exception (logged).
    /// </summary>
    internal static class Coroutines
    {
        private static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            // A null routine is logged as an error and gives null here, while Unity's
            // StartCoroutine throws a NullReferenceException instead.
            if (routine == null)
            {
                Debug.LogError("StartCoroutine was given a null routine");
                return null;
            }
            if (Object.IsNullOrDestroyed(owner) || !owner.m_GameObject.m_WasActive)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + (owner is null ? "null" : owner.name) + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(owner, routine, methodName);
            s_Running.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void Stop(MonoBehaviour owner, Coroutine coroutine)
        {
            if (coroutine != null && ReferenceEquals(coroutine.m_Owner, owner))
            {
                coroutine.m_Done = true;
            }
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine coroutine in s_Running)
            {
                if (ReferenceEquals(coroutine.m_Owner, owner) && ReferenceEquals(coroutine.m_Routine, routine))
                {
                    coroutine.m_Done = true;
                }
            }
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine coroutine in s_Running)
            {
                if (ReferenceEquals(coroutine.m_Owner, owner) && coroutine.m_MethodName == methodName)
                {
                    coroutine.m_Done = true;
                }
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in s_Running)
            {
                if (ReferenceEquals(coroutine.m_Owner, owner))
                {
                    coroutine.m_Done = true;
                }
            }
        }

        internal static void Clear()
        {
            foreach (Coroutine coroutine in s_Running)
            {
                coroutine.m_Done = true;
            }
            s_Running.Clear();
        }

        /// <summary>The frame's coroutine step (after Update): every coroutine whose wait is over runs to its next yield.</summary>
        internal static void StepAll()
        {
            foreach (Coroutine coroutine in s_Running.ToArray())
            {
                if (!coroutine.m_Done && !coroutine.m_EndOfFrame && Ready(coroutine))
                {
                    Advance(coroutine);
                }
            }
            s_Running.RemoveAll(c => c.m_Done);
        }

        /// <summary>The end of the frame: coroutines waiting for WaitForEndOfFrame go on.</summary>
        internal static void StepEndOfFrame()
        {
            foreach (Coroutine coroutine in s_Running.ToArray())
            {
                if (!coroutine.m_Done && coroutine.m_EndOfFrame && coroutine.m_EndOfFrameFrame <= Engine.FrameCount && OwnerAlive(coroutine))
                {
                    coroutine.m_EndOfFrame = false;
                    Advance(coroutine);
                }
            }
            s_Running.RemoveAll(c => c.m_Done);
        }

        private static bool OwnerAlive(Coroutine coroutine)
        {
            MonoBehaviour owner = coroutine.m_Owner;
            if (owner.m_Destroyed || !owner.m_GameObject.m_WasActive)
            {
                coroutine.m_Done = true;
                return false;
            }
            return true;
        }

        private static bool Ready(Coroutine coroutine)
        {
            if (!OwnerAlive(coroutine))
            {
                return false;
            }
            if (Engine.FrameCount < coroutine.m_ResumeFrame || Time.time < coroutine.m_ResumeTime)
            {
                return false;
            }
            if (coroutine.m_WaitCoroutine != null)
            {
                if (!coroutine.m_WaitCoroutine.m_Done)
                {
                    return false;
                }
                coroutine.m_WaitCoroutine = null;
            }
            if (coroutine.m_WaitCustom != null)
            {
                bool keepWaiting;
                try
                {
                    if (coroutine.m_WaitCustom is WWW www)
                    {
                        www.WaitUntilDone();
                    }
                    keepWaiting = coroutine.m_WaitCustom.keepWaiting;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    keepWaiting = false;
                }
                if (keepWaiting)
                {
                    return false;
                }
                coroutine.m_WaitCustom = null;
            }
            return true;
        }

        /// <summary>Runs the coroutine up to its next yield and records what that yield waits for.</summary>
        private static void Advance(Coroutine coroutine)
        {
            coroutine.m_ResumeTime = 0f;
            while (!coroutine.m_Done)
            {
                if (coroutine.m_Stack.Count == 0)
                {
                    coroutine.m_Done = true;
                    return;
                }
                IEnumerator top = coroutine.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    coroutine.m_Done = true;
                    return;
                }
                if (coroutine.m_Done)
                {
                    return;
                }
                if (!moved)
                {
                    coroutine.m_Stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                int nextFrame = Engine.FrameCount + 1;
                switch (yielded)
                {
                    case WaitForSeconds wait:
                        coroutine.m_ResumeFrame = nextFrame;
                        coroutine.m_ResumeTime = Time.time + wait.m_Seconds;
                        return;
                    case WaitForEndOfFrame _:
                        coroutine.m_EndOfFrame = true;
                        coroutine.m_EndOfFrameFrame = Engine.InFrame && !Engine.InEndOfFrame ? Engine.FrameCount : nextFrame;
                        return;
                    case Coroutine other:
                        coroutine.m_WaitCoroutine = other;
                        coroutine.m_ResumeFrame = nextFrame;
                        return;
                    case CustomYieldInstruction custom:
                        coroutine.m_WaitCustom = custom;
                        coroutine.m_ResumeFrame = nextFrame;
                        return;
                    case IEnumerator nested:
                        coroutine.m_Stack.Push(nested);
                        continue;
                    // Any other yielded value waits exactly one frame here, while Unity waits for
                    // a yielded AsyncOperation to complete and for WaitForFixedUpdate until the
                    // next fixed step.
                    default:
                        coroutine.m_ResumeFrame = nextFrame;
                        return;
                }
            }
        }
    }
}
