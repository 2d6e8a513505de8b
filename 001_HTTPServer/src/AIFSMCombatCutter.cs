/*
 * Extends the base combat machine with an aggression-and-attack path. When the can-do and
 * aggression rules hold, init or strafe hands over to a zero-time wait state. That state passes on
 * to an attack state, which returns to init.
 */
using UnityEngine;

[System.Serializable]
public class AIFSMCombatCutter : AIFSMCombatBase
{
    // ---------------

    [SerializeField]
    private FSMAggressionRule m_aggressionRule;
    private FSMWaitState m_aggressionState;

    [SerializeField]
    private FSMAttackState m_attackState;

    // ---------------

    public AIFSMCombatCutter()
    {
    }

    public AIFSMCombatCutter(string name) : base(name)
    {
        // ---------------------- add aggression rule

        // aggression state
        {
            m_aggressionState = new FSMWaitState(name + "_aggression_state");
            m_aggressionState.SetTime(0.0f);
            AddState(m_aggressionState);
        }

        // attack state
        {
            m_attackState = new FSMAttackState(name + "_attack_state");
            AddState(m_attackState);
        }

        // aggression rule
        m_aggressionRule = new FSMAggressionRule(name + "_agression_rule");
        m_aggressionRule.SetPriority(-600);

        // Reuses the base's shared m_canDoRule, so aggression is gated by the same can-do check
        // that gates movement and strafing.
        FSMCompositeRule composite = new FSMCompositeRule(name + "_aggression_rule");
        composite.AddRule(m_canDoRule);
        composite.AddRule(m_aggressionRule);
        composite.SetPriority(-600);

        AddRuleToState(m_init, m_aggressionState, composite);

        AddRuleToState(m_aggressionState, m_attackState, m_trueRule);

        AddRuleToState(m_attackState, m_init, m_invCanDoRule);
        AddRuleToState(m_attackState, m_init, m_trueRule);

        // Strafing can also break into aggression through the same composite.
        AddRuleToState(m_strafeState, m_aggressionState, composite);
    }

    // ----------------

    public override void OnStateStarted()
    {
        base.OnStateStarted();
    }
}
