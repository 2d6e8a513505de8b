/*
 * Runs a one-shot callback with this GameObject on the first Update in which the attached particle
 * system has live particles. Calling SetAction arms the callback again or replaces a pending one.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleSystemStartWaiter : MonoBehaviour
{
    private Action<GameObject>  m_startAction;
    private ParticleSystem      m_ps;

    private void Start()
    {
        m_ps = GetComponent<ParticleSystem>();
    }

    private void Update()
    {
        if (m_startAction != null && m_ps.particleCount > 0)
        {
            m_startAction.SafeInvoke<GameObject>(gameObject);
            m_startAction = null;
        }
    }

    public void SetAction(Action<GameObject> act)
    {
        m_startAction = act;
    }
}
