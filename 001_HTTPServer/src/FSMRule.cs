using System;
using System.Collections.Generic;

/// <summary>
/// A condition on a transition between two states. Rules of the active state are checked in
/// priority order (the lowest value first); the first that fires moves the machine.
/// </summary>
[Serializable]
public abstract class FSMRule
{
    private string m_name;
    private int m_priority = 0;
    /// <summary>
    /// When set, the rule is checked only once its state has finished.
    /// </summary>
    private bool m_onFinish = false;
    private bool m_active = false;
    private FSMState m_state;

    public FSMRule()
    {
        m_name = GetType().Name;
    }

    public FSMRule(string name)
    {
        m_name = name;
    }

    public string GetName()
    {
        return m_name;
    }

    public void SetPriority(int priority)
    {
        m_priority = priority;
    }

    public int GetPriority()
    {
        return m_priority;
    }

    public void SetOnFinish(bool onFinish)
    {
        m_onFinish = onFinish;
    }

    /// <summary>
    /// The state the rule was last activated or ticked for.
    /// </summary>
    public FSMState GetState()
    {
        return m_state;
    }

    /// <summary>
    /// Called with true when a state using the rule starts and with false when it ends.
    /// </summary>
    public virtual void SetActive(bool active, FSMState state)
    {
        m_active = active;
        m_state = state;
    }

    public virtual void Tick(FSMState state, float delta)
    {
        m_state = state;
    }

    /// <summary>
    /// Re-arms an active rule as if its state had just been entered.
    /// </summary>
    public virtual void ResetRule()
    {
        if (!m_active)
        {
            return;
        }

        FSMState state = m_state;
        SetActive(false, state);
        SetActive(true, state);
    }

    /// <summary>
    /// Checks the rule for the given state, holding back rules that wait for the state to finish.
    /// </summary>
    public bool IsTriggered(FSMState state)
    {
        if (m_onFinish && !state.IsFinished())
        {
            return false;
        }

        return CheckTriggered(state);
    }

    /// <summary>
    /// The bare condition, without the finish check; used by rules that wrap other rules.
    /// </summary>
    internal bool CheckCondition(FSMState state)
    {
        return CheckTriggered(state);
    }

    /// <summary>
    /// Adds this rule and the rules it wraps, each once, to the list the machine activates and
    /// ticks.
    /// </summary>
    internal virtual void CollectRules(List<FSMRule> rules)
    {
        if (!rules.Contains(this))
        {
            rules.Add(this);
        }
    }

    protected abstract bool CheckTriggered(FSMState state);
}
