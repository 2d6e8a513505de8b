using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A finite state machine that is itself a state, so machines nest. Each tick the active state
/// acts, the rules of its transitions are ticked, and the first rule that fires (lowest priority
/// value first, then the order the transitions were added) moves the machine to that
/// transition's state. A transit state is passed through in the same tick.
/// </summary>
[Serializable]
public class FSM : FSMState
{
    private class Transition
    {
        public FSMState m_to;
        public FSMRule m_rule;
        public int m_order;
    }

    private List<FSMState> m_states = new List<FSMState>();
    private Dictionary<FSMState, List<Transition>> m_transitions = new Dictionary<FSMState, List<Transition>>();
    private List<FSMRule> m_activeRules = new List<FSMRule>();
    private FSMState m_initial;
    private FSMState m_current;
    private int m_transitionCount;

    public FSM()
    {
    }

    public FSM(string name) : base(name)
    {
    }

    public void AddState(FSMState state)
    {
        if (m_states.Contains(state))
        {
            return;
        }

        m_states.Add(state);
        state.SetCallback(GetCallback());
    }

    /// <summary>
    /// Adds a transition from one state to another (or back to itself) taken when the rule fires.
    /// </summary>
    public void AddRuleToState(FSMState from, FSMState to, FSMRule rule)
    {
        AddState(from);
        AddState(to);

        List<Transition> list;
        if (!m_transitions.TryGetValue(from, out list))
        {
            list = new List<Transition>();
            m_transitions.Add(from, list);
        }

        Transition transition = new Transition();
        transition.m_to = to;
        transition.m_rule = rule;
        transition.m_order = m_transitionCount++;
        list.Add(transition);

        // Rules added to the running state start watching at once.
        if (from == m_current)
        {
            int count = m_activeRules.Count;
            rule.CollectRules(m_activeRules);
            for (int i = count; i < m_activeRules.Count; i++)
            {
                m_activeRules[i].SetActive(true, from);
            }
        }
    }

    public void SetInitial(FSMState state)
    {
        AddState(state);
        m_initial = state;
    }

    /// <summary>
    /// The state the machine is in, or null while the machine is not running.
    /// </summary>
    public FSMState GetActive()
    {
        return m_current;
    }

    /// <summary>
    /// Moves to the given state at once, without checking any rule.
    /// </summary>
    public void ForceSwitchState(FSMState state)
    {
        AddState(state);
        SwitchState(state);
    }

    /// <summary>
    /// Chooses the starting state; the default starts from the first state added.
    /// </summary>
    protected virtual bool Init()
    {
        if (m_initial == null && m_states.Count > 0)
        {
            m_initial = m_states[0];
        }

        return m_initial != null;
    }

    public override void SetCallback(FSMCallback callback)
    {
        base.SetCallback(callback);
        for (int i = 0; i < m_states.Count; i++)
        {
            m_states[i].SetCallback(callback);
        }
    }

    /// <summary>
    /// A machine has finished when its active state has finished and no rule led it away.
    /// </summary>
    public override bool IsFinished()
    {
        return m_current == null || m_current.IsFinished();
    }

    public override void OnStateStarted()
    {
        base.OnStateStarted();

        if (!Init() || m_initial == null)
        {
            Debug.LogError("FSM " + GetName() + " has no initial state");
            return;
        }

        SwitchState(m_initial);
    }

    public override void OnStateFinished()
    {
        LeaveCurrent();
        base.OnStateFinished();
    }

    /// <summary>
    /// Returns a running machine to its starting state.
    /// </summary>
    public override void Reset()
    {
        if (m_current == null || m_initial == null)
        {
            return;
        }

        SwitchState(m_initial);
    }

    public override void Tick(float delta)
    {
        base.Tick(delta);

        if (m_current == null)
        {
            return;
        }

        FSMState state = m_current;
        state.Tick(delta);

        // The state may have switched the machine itself while acting.
        if (state != m_current)
        {
            return;
        }

        for (int i = 0; i < m_activeRules.Count; i++)
        {
            m_activeRules[i].Tick(state, delta);
        }

        // Transit states are passed through in this tick; the guard stops rule loops between them.
        int guard = m_states.Count + 1;
        FSMState next = FindNext(state);
        while (next != null)
        {
            FSMState previous = m_current;
            SwitchState(next);
            if (!next.IsTransit() || next == previous || --guard <= 0)
            {
                break;
            }
            next = FindNext(next);
        }
    }

    private FSMState FindNext(FSMState state)
    {
        List<Transition> list;
        if (!m_transitions.TryGetValue(state, out list))
        {
            return null;
        }

        // Priorities may change after a transition is added, so the order is found on each check.
        Transition[] sorted = list.ToArray();
        Array.Sort(sorted, CompareTransitions);

        for (int i = 0; i < sorted.Length; i++)
        {
            if (sorted[i].m_rule.IsTriggered(state))
            {
                return sorted[i].m_to;
            }
        }

        return null;
    }

    private static int CompareTransitions(Transition a, Transition b)
    {
        int result = a.m_rule.GetPriority().CompareTo(b.m_rule.GetPriority());
        if (result == 0)
        {
            result = a.m_order.CompareTo(b.m_order);
        }
        return result;
    }

    private void SwitchState(FSMState state)
    {
        LeaveCurrent();

        m_current = state;
        m_current.OnStateStarted();

        List<Transition> list;
        if (m_current == state && m_transitions.TryGetValue(state, out list))
        {
            // Each rule, wrapped ones included, is activated once however many transitions share it.
            for (int i = 0; i < list.Count; i++)
            {
                list[i].m_rule.CollectRules(m_activeRules);
            }
            for (int i = 0; i < m_activeRules.Count; i++)
            {
                m_activeRules[i].SetActive(true, state);
            }
        }
    }

    private void LeaveCurrent()
    {
        if (m_current == null)
        {
            return;
        }

        FSMState state = m_current;
        for (int i = 0; i < m_activeRules.Count; i++)
        {
            m_activeRules[i].SetActive(false, state);
        }
        m_activeRules.Clear();

        m_current = null;
        state.OnStateFinished();
    }
}
