using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scenario step: once every one of its conditions (events) has finished, its actions run in
/// order, each started and then updated until it finishes; the incident finishes after the last.
/// A disabled incident waits; one without conditions waits to be finished from outside (Victory
/// and Defeat).
/// </summary>
public class Incident : SimpleEvent
{
    public bool m_enable = true;

    [SerializeField]
    private List<SimpleEvent> m_conditions = new List<SimpleEvent>();

    [SerializeField]
    private List<ScenrioAction> m_actions = new List<ScenrioAction>();

    private int m_currentAction = -1;

    public override void Init()
    {
        base.Init();
        m_currentAction = -1;
        foreach (SimpleEvent condition in m_conditions)
        {
            if (!condition.IsInited())
            {
                condition.Init();
            }
        }
        foreach (ScenrioAction action in m_actions)
        {
            action.Init();
        }
    }

    public override void DeInit()
    {
        foreach (SimpleEvent condition in m_conditions)
        {
            if (condition.IsInited())
            {
                condition.DeInit();
            }
        }
        base.DeInit();
    }

    /// <summary>
    /// Conditions and actions start over with the incident.
    /// </summary>
    public override void ReInit()
    {
        if (IsInited())
        {
            DeInit();
        }
        m_finished = false;
        foreach (SimpleEvent condition in m_conditions)
        {
            condition.m_finished = false;
        }
        foreach (ScenrioAction action in m_actions)
        {
            action.m_finished = false;
        }
        Init();
    }

    public override void Tick()
    {
        if (!m_enable || m_finished)
        {
            return;
        }

        if (m_currentAction < 0)
        {
            if (!ConditionsMet())
            {
                return;
            }
            m_currentAction = 0;
            StartCurrentAction();
        }
        else
        {
            m_actions[m_currentAction].Update();
        }

        // Actions that finish at once let the next one start in the same tick.
        while (m_currentAction < m_actions.Count && m_actions[m_currentAction].m_finished)
        {
            ++m_currentAction;
            StartCurrentAction();
        }

        if (m_currentAction >= m_actions.Count)
        {
            m_finished = true;
        }
    }

    public List<ScenrioAction> GetActions()
    {
        return m_actions;
    }

    public List<T> GetConditions<T>() where T : SimpleEvent
    {
        List<T> result = new List<T>();
        foreach (SimpleEvent condition in m_conditions)
        {
            T t = condition as T;
            if (t != null)
            {
                result.Add(t);
            }
        }
        return result;
    }

    private bool ConditionsMet()
    {
        if (m_conditions.Count == 0)
        {
            return false;
        }
        bool met = true;
        foreach (SimpleEvent condition in m_conditions)
        {
            if (!condition.IsFinished())
            {
                condition.Tick();
            }
            met &= condition.IsFinished();
        }
        return met;
    }

    private void StartCurrentAction()
    {
        if (m_currentAction < m_actions.Count)
        {
            m_actions[m_currentAction].StartAction();
        }
    }
}
