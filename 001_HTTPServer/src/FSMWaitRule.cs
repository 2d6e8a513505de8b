/*
 * Timer rule that fires m_delayTime seconds after activation, then again every m_delayTime seconds
 * while it is checked.
 */
using System;
using UnityEngine;

[System.Serializable]
public class FSMWaitRule : FSMRule
{
    float m_currTime;

    [SerializeField]
    float m_delayTime = 2f;

    [SerializeField]
    bool m_genRandomTime = true;

    [SerializeField]
    float m_delayRange = 5f;

    public FSMWaitRule() {}
    public FSMWaitRule(string name) : base(name) {}

    public override void SetActive(bool active, FSMState state)
    {
        base.SetActive(active, state);

        if (active)
        {
            if(m_genRandomTime)
            {
                // This overwrites the serialized delay. With range 5 and Random.value 0.4, the
                // delay is 2 s for this activation and all its repeats.
                m_delayTime = UnityEngine.Random.value * m_delayRange;
            }

            m_currTime = Time.time + m_delayTime;
        }
    }

    protected override bool CheckTriggered(FSMState state)
    {
        if (Time.time >= m_currTime)
        {
            m_currTime = Time.time + m_delayTime;
            return true;
        }

        return false;
    }
}
