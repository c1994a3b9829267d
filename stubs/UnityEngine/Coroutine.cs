// Stand-in for the Unity engine: coroutines and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }
    /// <summary>Waits the given scaled seconds (by Time.time).</summary>
    public sealed class WaitForSeconds : YieldInstruction { internal float m_Seconds; public WaitForSeconds(float seconds) { m_Seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>A running coroutine: a stack of nested enumerators and what the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, EndOfFrame, Other }
        internal MonoBehaviour m_owner;
        internal IEnumerator m_root;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal Wait m_wait;
        internal float m_until;
        internal Coroutine m_other;
        internal int m_stepFrame = -1;
        internal bool m_done;

        internal Coroutine(MonoBehaviour owner, IEnumerator root) { m_owner = owner; m_root = root; m_stack.Push(root); }

        internal void Stop() { m_done = true; m_owner?.m_coroutines.Remove(this); }

        internal bool Ready(Wait phase)
        {
            if (m_done || m_stepFrame == Time.frameCount && phase == Wait.Frame) return false;
            switch (m_wait)
            {
                case Wait.Frame: return phase == Wait.Frame;
                case Wait.Seconds: return phase == Wait.Frame && Time.time >= m_until;
                case Wait.Other: return phase == Wait.Frame && m_other.m_done;
                default: return phase == m_wait;
            }
        }

        /// <summary>Runs the coroutine up to its next yield.</summary>
        internal void Step()
        {
            m_stepFrame = Time.frameCount;
            while (!m_done)
            {
                if (m_stack.Count == 0) { Stop(); return; }
                var e = m_stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Stop(); EngineLoop.Report(ex); return; }
                if (!more) { m_stack.Pop(); continue; }
                switch (e.Current)
                {
                    case WaitForSeconds w: m_wait = Wait.Seconds; m_until = Time.time + w.m_Seconds; return;
                    case WaitForEndOfFrame _: m_wait = Wait.EndOfFrame; return;
                    case Coroutine c: if (c.m_done) continue; m_wait = Wait.Other; m_other = c; return;
                    case IEnumerator n: m_stack.Push(n); continue;
                    default: m_wait = Wait.Frame; return;
                }
            }
        }
    }
}
