using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs actions after a delay, from its Update. Actions are grouped by type so a whole group
/// (the waves, the host's timers) can be cancelled at once. A not-repeated action is pending at
/// most once: scheduling it again starts its delay anew.
/// </summary>
public class SceneHelper : SingletonGameObject<SceneHelper>
{
    public enum ActionType
    {
        Simple,
        Wave,
        Host,
        HUDPvP
    }

    private class ScheduledAction
    {
        public Action m_action;
        public float m_time;
        public ActionType m_type;
        public bool m_notRepeated;
    }

    private List<ScheduledAction> m_actions = new List<ScheduledAction>();

    public void ScheduleAction(Action action, float delay, ActionType type = ActionType.Simple)
    {
        Add(action, delay, type, false);
    }

    public void ScheduleNotRepeatedAction(Action action, float delay, ActionType type)
    {
        CancelNotRepeatedAction(action);
        Add(action, delay, type, true);
    }

    public void CancelAction(Action action)
    {
        m_actions.RemoveAll(a => !a.m_notRepeated && a.m_action == action);
    }

    public void CancelActionsByType(ActionType type)
    {
        m_actions.RemoveAll(a => !a.m_notRepeated && a.m_type == type);
    }

    public void CancelNotRepeatedAction(Action action)
    {
        m_actions.RemoveAll(a => a.m_notRepeated && a.m_action == action);
    }

    public void CancelNotRepeatedActionsByType(ActionType type)
    {
        m_actions.RemoveAll(a => a.m_notRepeated && a.m_type == type);
    }

    private void Add(Action action, float delay, ActionType type, bool notRepeated)
    {
        if (action == null)
        {
            return;
        }
        ScheduledAction scheduled = new ScheduledAction();
        scheduled.m_action = action;
        scheduled.m_time = Time.time + Mathf.Max(0f, delay);
        scheduled.m_type = type;
        scheduled.m_notRepeated = notRepeated;
        m_actions.Add(scheduled);
    }

    private void Update()
    {
        if (m_actions.Count == 0)
        {
            return;
        }
        float now = Time.time;
        List<ScheduledAction> due = null;
        for (int i = 0; i < m_actions.Count; ++i)
        {
            if (m_actions[i].m_time <= now)
            {
                if (due == null)
                {
                    due = new List<ScheduledAction>();
                }
                due.Add(m_actions[i]);
            }
        }
        if (due == null)
        {
            return;
        }
        foreach (ScheduledAction scheduled in due)
        {
            // An earlier action of this frame may have cancelled it.
            if (m_actions.Remove(scheduled))
            {
                scheduled.m_action();
            }
        }
    }
}
