/*
 * Base for scenario events. Subclasses set m_finished from Tick or callbacks, and m_inited records
 * whether Init ran, so ReInit calls DeInit only when needed before clearing m_finished and
 * initializing again.
 */
using UnityEngine;

public abstract class SimpleEvent : ScriptableObject
{
    public string m_name;
    public bool m_finished = false;

    private bool m_inited = false;

    protected SimpleEvent()
    {
    }

    public virtual void Init()
    {
        m_inited = true;
    }

    public virtual void DeInit()
    {
        m_inited = false;
    }

    public virtual void Tick()
    {
    }

    public virtual void ReInit()
    {
        if (IsInited()) { DeInit(); }
        m_finished = false;
        Init();
    }

    public string GetName()
    {
        return m_name;
    }

    public bool IsFinished() { return m_finished; }
    public bool IsInited() { return m_inited; }
}
