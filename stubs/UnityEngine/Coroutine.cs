// Stand-in for Unity's coroutines and yield instructions. A coroutine runs at once up to its first
// yield; EngineLoop resumes it: null (next frame), WaitForSeconds (scaled time),
// WaitForEndOfFrame, WaitForFixedUpdate, a Coroutine (when it ends), a nested IEnumerator (run in
// place; CustomYieldInstruction is one), any other YieldInstruction while its keepWaiting holds.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class YieldInstruction
    {
        // Other stand-ins (AsyncOperation, tweens) override this to make a coroutine wait on them.
        internal virtual bool keepWaiting => false;
    }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed partial class WaitForEndOfFrame : YieldInstruction { }
    public sealed partial class WaitForFixedUpdate : YieldInstruction { }

    public abstract partial class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public partial class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double m_end = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float seconds) { waitTime = seconds; }
        public override bool keepWaiting
        {
            get
            {
                if (m_end < 0) m_end = Time.s_unscaledTime + waitTime;
                if (Time.s_unscaledTime + 1e-5 < m_end) return true;
                m_end = -1;
                return false;
            }
        }
    }

    public sealed partial class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting => !m_predicate();
    }

    public sealed partial class Coroutine : YieldInstruction
    {
        internal enum Phase { Update, EndOfFrame, Fixed }
        enum Wait { Frame, Seconds, EndOfFrame, Fixed, Instruction, Coroutine }

        internal static readonly List<Coroutine> s_all = new List<Coroutine>();
        readonly MonoBehaviour m_owner;
        readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        readonly List<Coroutine> m_waiters = new List<Coroutine>();
        bool m_done;
        Wait m_wait;
        int m_frame;
        double m_until;
        YieldInstruction m_instruction;

        Coroutine(MonoBehaviour owner, IEnumerator routine) { m_owner = owner; m_stack.Push(routine); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.Running)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            s_all.Add(co);
            co.Advance();
            return co;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_all.ToArray())
                if (co.m_owner == (object)owner) co.Stop();
        }

        internal void Stop() { m_done = true; s_all.Remove(this); }

        internal static void Resume(Phase phase)
        {
            foreach (Coroutine co in s_all.ToArray())
            {
                if (co.m_done) continue;
                if (co.m_owner.m_destroyed || !co.m_owner.gameObject.activeInHierarchy) { co.Stop(); continue; }
                bool ready = phase switch
                {
                    Phase.Update => co.m_wait == Wait.Frame && Time.s_frameCount >= co.m_frame
                                    || co.m_wait == Wait.Seconds && Time.s_frameCount >= co.m_frame && Time.s_time + 1e-5 >= co.m_until
                                    || co.m_wait == Wait.Instruction && !co.m_instruction.keepWaiting,
                    Phase.EndOfFrame => co.m_wait == Wait.EndOfFrame && Time.s_frameCount >= co.m_frame,
                    _ => co.m_wait == Wait.Fixed && EngineLoop.s_fixedIndex >= co.m_frame,
                };
                if (ready) co.Advance();
            }
        }

        void Advance()
        {
            while (!m_done)
            {
                IEnumerator top = m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { EngineLoop.Report(e); Stop(); return; }
                if (m_done) return;
                if (!more)
                {
                    m_stack.Pop();
                    if (m_stack.Count > 0) continue;
                    Stop();
                    foreach (Coroutine waiter in m_waiters)
                        if (!waiter.m_done) waiter.Advance();
                    return;
                }
                m_frame = Time.s_frameCount + 1;
                switch (top.Current)
                {
                    case WaitForSeconds w: m_wait = Wait.Seconds; m_until = Time.s_time + w.m_Seconds; return;
                    case WaitForEndOfFrame _:
                        m_wait = Wait.EndOfFrame;
                        if (EngineLoop.s_beforeEndOfFrame) m_frame--;
                        return;
                    case WaitForFixedUpdate _: m_wait = Wait.Fixed; m_frame = EngineLoop.s_fixedIndex + (EngineLoop.s_inFixed ? 0 : 1); return;
                    case Coroutine c when !c.m_done: m_wait = Wait.Coroutine; c.m_waiters.Add(this); return;
                    // A custom instruction that is already done still holds the coroutine to the next frame.
                    case CustomYieldInstruction custom when !custom.keepWaiting: m_wait = Wait.Frame; return;
                    case IEnumerator nested: m_stack.Push(nested); continue;
                    case YieldInstruction y when !(y is Coroutine): m_wait = Wait.Instruction; m_instruction = y; return;
                    default: m_wait = Wait.Frame; return;
                }
            }
        }
    }
}
