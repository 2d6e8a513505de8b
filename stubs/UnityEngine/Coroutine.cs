// Stand-in for the Unity engine.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_root;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal string m_methodName;
        internal object m_wait;
        internal float m_resumeAt;
        internal int m_resumeFrame;
        internal bool m_done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_root = routine;
            m_stack.Push(routine);
        }

        internal void Stop()
        {
            m_done = true;
            m_stack.Clear();
            m_owner.m_coroutines.Remove(this);
        }
    }
}
