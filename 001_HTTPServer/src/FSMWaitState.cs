using System;
using UnityEngine;

/// <summary>
/// Waits a set time and then reports finished. A zero or negative time finishes at once and makes
/// the state a transit branch point.
/// </summary>
[Serializable]
public class FSMWaitState : FSMState
{
    [SerializeField]
    private float m_time = 1.0f;

    public FSMWaitState()
    {
    }

    public FSMWaitState(string name) : base(name)
    {
    }

    public void SetTime(float time)
    {
        m_time = time;
    }

    public override bool IsFinished()
    {
        return m_time <= 0.0f || GetActiveTime() >= m_time;
    }

    public override bool IsTransit()
    {
        return m_time <= 0.0f;
    }
}
