// Stand-in for the Unity engine.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_started;
        internal List<Coroutine> m_coroutines = new List<Coroutine>();
        internal List<InvokeEntry> m_invokes = new List<InvokeEntry>();

        internal sealed class InvokeEntry
        {
            public string m_method;
            public float m_at;
            public float m_rate;
        }

        internal override void ResetForClone()
        {
            m_awoken = false;
            m_started = false;
            m_coroutines = new List<Coroutine>();
            m_invokes = new List<InvokeEntry>();
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (m_gameObject != null && !m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(this, routine);
            m_coroutines.Add(co);
            EngineLoop.StepCoroutine(co);
            return co;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine co in m_coroutines.ToArray())
            {
                if (co.m_methodName == methodName)
                {
                    co.Stop();
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in m_coroutines.ToArray())
            {
                co.Stop();
            }
        }

        public void Invoke(string methodName, float time)
        {
            InvokeRepeating(methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            InvokeEntry e = new InvokeEntry();
            e.m_method = methodName;
            e.m_at = Time.time + time;
            e.m_rate = repeatRate;
            m_invokes.Add(e);
        }

        public void CancelInvoke()
        {
            m_invokes.Clear();
        }
    }
}
