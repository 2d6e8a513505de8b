using System;
using UnityEngine;

/// <summary>
/// Fires once its state has been active for the set time; the count restarts each time the rule
/// is activated.
/// </summary>
[Serializable]
public class FSMTimerRule : FSMRule
{
    [SerializeField]
    private float m_time = 5.0f;

    private float m_currentTime = 0.0f;

    public FSMTimerRule()
    {
    }

    public FSMTimerRule(string name) : base(name)
    {
    }

    protected virtual float GetTime()
    {
        return m_time;
    }

    public override void SetActive(bool active, FSMState state)
    {
        base.SetActive(active, state);
        m_currentTime = 0.0f;
    }

    public override void Tick(FSMState state, float delta)
    {
        base.Tick(state, delta);
        m_currentTime += delta;
    }

    protected override bool CheckTriggered(FSMState state)
    {
        return m_currentTime >= GetTime();
    }
}
