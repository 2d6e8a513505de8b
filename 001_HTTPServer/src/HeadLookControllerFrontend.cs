/*
 * Makes the menu character alternate between looking at a fixed target and idling, each phase
 * lasting a random time within its serialized range. Tick always runs the base tick and then,
 * while active, flips the phase once its deadline passes. The first active tick switches to
 * looking, because the deadline starts at zero. SetActive(false) drops the target at once.
 */
using UnityEngine;

public class HeadLookControllerFrontend : HeadLookController
{
    [SerializeField] float  m_minTimeForLook  = 1.5f;
    [SerializeField] float  m_maxTimeForLook  = 3.5f;
    [SerializeField] float  m_minTimeForIdle  = 2.0f;
    [SerializeField] float  m_maxTimeForIdle  = 5.0f;

    [SerializeField] Transform  m_staticTarget;

    bool    m_stateIsLook;
    float   m_timeToChangeState;

    bool    m_active;

    public override void Tick()
    {
        base.Tick();

        if(!m_active)
        {
            return;
        }

        if (Time.time > m_timeToChangeState)
        {
            m_stateIsLook = !m_stateIsLook;

            if(m_stateIsLook)
            {
                m_timeToChangeState = Time.time + Random.Range(m_minTimeForLook, m_maxTimeForLook);
                SetTarget(m_staticTarget);
            }
            else
            {
                m_timeToChangeState = Time.time + Random.Range(m_minTimeForIdle, m_maxTimeForIdle);
                SetTarget(null);
            }
        }
    }

    public void SetActive(bool active)
    {
        m_active = active;
        
        if (!m_active)
        {
            SetTarget(null);
        }
    }
}
