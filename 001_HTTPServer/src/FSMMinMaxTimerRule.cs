using System;
using UnityEngine;

/// <summary>
/// A timer rule whose time is drawn between a minimum and a maximum on each activation.
/// </summary>
[Serializable]
public class FSMMinMaxTimerRule : FSMTimerRule
{
    [SerializeField]
    private float m_minTime = 3.0f;

    [SerializeField]
    private float m_maxTime = 6.0f;

    private float m_chosenTime = 0.0f;

    public FSMMinMaxTimerRule()
    {
    }

    public FSMMinMaxTimerRule(string name) : base(name)
    {
    }

    protected override float GetTime()
    {
        return m_chosenTime;
    }

    public override void SetActive(bool active, FSMState state)
    {
        base.SetActive(active, state);
        if (active)
        {
            m_chosenTime = UnityEngine.Random.Range(m_minTime, m_maxTime);
        }
    }
}
