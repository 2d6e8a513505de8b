using System;

/// <summary>
/// One state of a machine: it acts while active, reports when it has done its work, and reaches
/// its character through the callback set by the owning machine.
/// </summary>
[Serializable]
public abstract class FSMState
{
    private string m_name;
    private FSMCallback m_callback;
    private float m_activeTime;
    private bool m_started;

    public FSMState()
    {
        m_name = GetType().Name;
    }

    public FSMState(string name)
    {
        m_name = name;
    }

    public string GetName()
    {
        return m_name;
    }

    public virtual void SetCallback(FSMCallback callback)
    {
        m_callback = callback;
    }

    public FSMCallback GetCallback()
    {
        return m_callback;
    }

    /// <summary>
    /// Seconds ticked since the state was last started.
    /// </summary>
    public float GetActiveTime()
    {
        return m_activeTime;
    }

    /// <summary>
    /// True once the state has done its work; rules set to fire on finish wait for it.
    /// </summary>
    public abstract bool IsFinished();

    /// <summary>
    /// A transit state only passes through: the machine checks its rules in the same tick it is
    /// entered.
    /// </summary>
    public virtual bool IsTransit()
    {
        return false;
    }

    public virtual void OnStateStarted()
    {
        m_activeTime = 0.0f;
        m_started = true;
    }

    public virtual void OnStateFinished()
    {
        m_started = false;
    }

    public virtual void Tick(float delta)
    {
        m_activeTime += delta;
    }

    /// <summary>
    /// Restarts a running state from its beginning; a state that is not running is left alone.
    /// </summary>
    public virtual void Reset()
    {
        if (!m_started)
        {
            return;
        }

        OnStateFinished();
        OnStateStarted();
    }
}
