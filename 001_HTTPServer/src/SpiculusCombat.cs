/*
 * Builds the state machine for the first fight stage of the Spiculus boss: the named constructor
 * creates each state and rule and wires the edges between them, and the overrides handle lock-on
 * and the target. The graph approaches the target until a distance rule fires, then circles a
 * central fight state that branches to attack, block and strafe states, each of which leads back
 * to it. The attack branch picks a combo or a hard attack, and either may pass through a fury
 * transit state into an insult or warmup gesture. SetTarget relies on objects that the named
 * constructor creates.
 */
using System;
using UnityEngine;

[Serializable]
public class SpiculusCombat : CombatCommon
{
    private FSMWaitState m_fightState;

    [SerializeField]
    private FSMNavMeshMoveState m_moveToTargetState;
    [SerializeField]
    private FSMDistanceRule m_combatRule;
    [SerializeField]
    private FSMDistanceRule m_neutralRule;
    [SerializeField]
    private FSMReactionRule m_reactionRule;
    [SerializeField]
    private FSMBlockState m_blockState;
    [SerializeField]
    private FSMAggressionRule m_aggressionRule;
    [SerializeField]
    private FSMSpiculusAttackState m_hardAttackState;
    [SerializeField]
    private FSMRandomRule m_comboRule;
    [SerializeField]
    private FSMSpiculusComboState m_comboState;
    [SerializeField]
    protected FSMStrafeRule m_strafeRule;
    [SerializeField]
    protected FSMStrafeState m_strafeState;
    [SerializeField]
    private FSMSpiculusGestState m_insultState;
    [SerializeField]
    private FSMSpiculusGestState m_warmupState;

    /// <summary>
    /// Creates no states or rules; only the SerializeField fields can be filled by Unity
    /// serialization, so m_fightState stays null on this path.
    /// </summary>
    public SpiculusCombat()
    {
    }

    public SpiculusCombat(string name):
        base(name)
    {
        m_moveToTargetState = new FSMNavMeshMoveState(GetName() + "_move_to_target_state");
        AddState(m_moveToTargetState);
        m_fightState = new FSMWaitState(GetName() + "_fight_state");
        AddState(m_fightState);
        m_strafeState = new FSMStrafeState(GetName() + "_simple_strafe_state");
        AddState(m_strafeState);
        m_blockState = new FSMBlockState(GetName() + "_block_state");
        AddState(m_blockState);
        // waitState and transitState are locals set to SetTime(-1F); after construction they are
        // reached only through the edges added below.
        var waitState = new FSMWaitState(GetName() + "_attack_state");
        waitState.SetTime(-1F);
        AddState(waitState);
        m_hardAttackState = new FSMSpiculusAttackState(GetName() + "_hard_attack_state");
        AddState(m_hardAttackState);
        var transitState = new FSMWaitState(GetName() + "_fury_transit_state");
        transitState.SetTime(-1F);
        AddState(transitState);
        m_insultState = new FSMSpiculusGestState(GetName() + "_insult_state");
        m_insultState.SetType(FSMSpiculusGestState.Gest.Insult);
        AddState(m_insultState);
        m_warmupState = new FSMSpiculusGestState(GetName() + "_warmup_state");
        m_warmupState.SetType(FSMSpiculusGestState.Gest.Warmup);
        AddState(m_warmupState);
        m_comboState = new FSMSpiculusComboState(GetName() + "_combo_state");
        AddState(m_comboState);
        // Both distance rules get priority -700 and receive the target in SetTarget; this
        // constructor sets no distances on them.
        m_neutralRule = new FSMDistanceRule(GetName() + "_to_neutral_distance_rule");
        m_neutralRule.SetPriority(-700);
        m_combatRule = new FSMDistanceRule(GetName() + "_to_combat_distance_rule");
        m_combatRule.SetPriority(-700);
        m_reactionRule = new FSMReactionRule(GetName() + "_reaction_rule");
        m_reactionRule.SetPriority(-500);
        m_strafeRule = new FSMStrafeRule(GetName() + "_simple_strafe_rule");
        m_strafeRule.SetPriority(-100);
        FSMStandRule standRule = new FSMStandRule(GetName() + "_stand_rule");
        standRule.SetPriority(-600);
        m_aggressionRule = new FSMAggressionRule(GetName() + "_agression_rule");
        m_aggressionRule.SetPriority(-600);
        // attackRule groups standRule and m_aggressionRule under one priority of -600 and guards
        // the fight state's edge into waitState.
        FSMCompositeRule attackRule = new FSMCompositeRule(GetName());
        attackRule.AddRule(standRule);
        attackRule.AddRule(m_aggressionRule);
        attackRule.SetPriority(-600);
        // One furyRule instance guards both the hard-attack and the combo edges into transitState.
        FSMTargetFallDownRule furyRule = new FSMTargetFallDownRule(GetName() + "_fury_rule");
        furyRule.SetPriority(-400);
        FSMRandomRule insultRule = new FSMRandomRule(GetName() + "_insult_rule");
        insultRule.SetPriority(-100);
        m_comboRule = new FSMRandomRule(GetName() + "_combo_rule");
        m_comboRule.SetPriority(-500);


        // Every state's edge list ends with its m_trueRule edge, after any conditional edges.
        AddRuleToState(m_init, m_fightState, m_combatRule);
        AddRuleToState(m_init, m_moveToTargetState, m_trueRule);
        AddRuleToState(m_moveToTargetState, m_fightState, m_combatRule);
        AddRuleToState(m_moveToTargetState, m_moveToTargetState, m_trueRule);

        // m_reactionRule is one instance that guards the block edge from both the fight and the
        // strafe state.
        AddRuleToState(m_fightState, waitState, attackRule);
        AddRuleToState(m_fightState, m_blockState, m_reactionRule);
        AddRuleToState(m_fightState, m_strafeState, m_strafeRule);
        AddRuleToState(m_fightState, m_moveToTargetState, m_neutralRule);
        AddRuleToState(m_fightState, m_fightState, m_trueRule);

        AddRuleToState(m_strafeState, m_blockState, m_reactionRule);
        AddRuleToState(m_strafeState, m_fightState, m_trueRule);

        AddRuleToState(m_blockState, m_fightState, m_trueRule);

        AddRuleToState(waitState, m_comboState, m_comboRule);
        AddRuleToState(waitState, m_hardAttackState, m_trueRule);


        AddRuleToState(m_hardAttackState, transitState, furyRule);
        AddRuleToState(m_hardAttackState, m_fightState, m_trueRule);

        AddRuleToState(m_comboState, transitState, furyRule);
        AddRuleToState(m_comboState, m_fightState, m_trueRule);

        AddRuleToState(transitState, m_insultState, insultRule);
        AddRuleToState(transitState, m_warmupState, m_trueRule);

        AddRuleToState(m_insultState, m_fightState, m_trueRule);

        AddRuleToState(m_warmupState, m_fightState, m_trueRule);
    }

    /// <summary>
    /// Locks this character onto the controller's target before the base start, and sets auto-lock
    /// only when that target is the player; both lines assume the target and its character exist.
    /// </summary>
    public override void OnStateStarted()
    {
        SingletonManual<LockManager>.Instance.Lock(GetCallback().GetChar(), GetCallback().GetController().GetTarget(), false);
        base.OnStateStarted();
        if (GetCallback().GetController().GetTarget().GetCharacter().IsPlayer())
        {
            SingletonManual<LockManager>.Instance.SetAutoLock(GetCallback().GetChar());
        }
    }

    public override void OnStateFinished()
    {
        base.OnStateFinished();
        // Unlock follows base.OnStateFinished, the reverse of the order used on start.
        SingletonManual<LockManager>.Instance.Unlock(GetCallback().GetChar(), false);
    }

    /// <summary>
    /// Gives one provider to the base, the move state and both distance rules, so approach and
    /// range checks follow the same target.
    /// </summary>
    public override void SetTarget(MoveTargetProvider target)
    {
        base.SetTarget(target);
        m_moveToTargetState.SetTarget(target);
        m_combatRule.SetTo(target);
        m_neutralRule.SetTo(target);
    }
}
