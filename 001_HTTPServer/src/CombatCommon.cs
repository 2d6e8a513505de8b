/*
 * Minimal base state machine: it creates only a waiting init state and a priority-0 true rule,
 * adds no transitions, starts at the init state, and leaves SetTarget empty for subclasses to
 * override.
 */
using UnityEngine;

[System.Serializable]
public class CombatCommon : FSM
{
    // ----------------

    protected FSMTrueRule m_trueRule;
    protected FSMWaitState m_init;

    // ----------------

    public CombatCommon()
    {
    }

    public CombatCommon(string name) : base(name)
    {
        m_init = new FSMWaitState(GetName() + "_init_state");
        m_init.SetTime(-1.0f);
        AddState(m_init);

        m_trueRule = new FSMTrueRule(GetName() + "_true_rule");
        m_trueRule.SetPriority(0);
    }

    // -----------------

    public virtual void SetTarget(MoveTargetProvider target)
    {
    }

    protected override bool Init()
    {
        SetInitial(m_init);
        return true;
    }
}
