/*
 * Builds the state machine for the second Spiculus fight stage; it repeats the first stage's graph
 * and adds a sand kick and a sand-kick block state off the attack branch. From waitState a random
 * sand-attack rule, combined with either a target-block rule or its inversion, chooses between the
 * two sand-kick states, while the combo and hard attack edges remain. The block-guarded kick can
 * return to the fight state, chain into a combo, or fall through into the plain sand kick, which
 * leads back to the fight state. Lock-on and target handling match the first stage, and SetTarget
 * relies on objects made by the named constructor.
 */
using System;
using UnityEngine;

using Random = UnityEngine.Random;

[Serializable]
public class SpiculusCombat2 : CombatCommon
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
    private FSMRandomRule m_sandAttackRule;
    [SerializeField]
    protected FSMStrafeRule m_strafeRule;
    [SerializeField]
    protected FSMStrafeState m_strafeState;
    [SerializeField]
    private FSMSpiculusGestState m_insultState;
    [SerializeField]
    private FSMSpiculusGestState m_warmupState;

    /// <summary>
    /// Creates no states or rules; m_fightState is not a SerializeField field, so serialization
    /// leaves it null on this path.
    /// </summary>
    public SpiculusCombat2()
    {
    }

    public SpiculusCombat2(string name)
        : base(name)
    {
        m_moveToTargetState = new FSMNavMeshMoveState(GetName() + "_move_to_target_state");
        AddState(m_moveToTargetState);
        m_fightState = new FSMWaitState(GetName() + "_fight_state");
        AddState(m_fightState);
        m_strafeState = new FSMStrafeState(GetName() + "_simple_strafe_state");
        AddState(m_strafeState);
        m_blockState = new FSMBlockState(GetName() + "_block_state");
        AddState(m_blockState);
        // waitState and transitState are locals with SetTime(-1F), reached only through the edges
        // added below.
        var waitState = new FSMWaitState(GetName() + "_attack_state");
        waitState.SetTime(-1F);
        AddState(waitState);
        m_hardAttackState = new FSMSpiculusAttackState(GetName() + "_hard_attack_state");
        AddState(m_hardAttackState);
        m_comboState = new FSMSpiculusComboState(GetName() + "_combo_state");
        AddState(m_comboState);
        var transitState = new FSMWaitState(GetName() + "_fury_transit_state");
        transitState.SetTime(-1F);
        AddState(transitState);
        m_insultState = new FSMSpiculusGestState(GetName() + "_insult_state");
        m_insultState.SetType(FSMSpiculusGestState.Gest.Insult);
        AddState(m_insultState);
        m_warmupState = new FSMSpiculusGestState(GetName() + "_warmup_state");
        m_warmupState.SetType(FSMSpiculusGestState.Gest.Warmup);
        AddState(m_warmupState);
        // The two sand-kick states are locals, so they live only in this constructor's graph and
        // have no field to be serialized into.
        var sandKickState = new FSMSpiculusSandKickState(GetName() + "_sand_kick_state");
        AddState(sandKickState);
        var sandKickBlockState = new FSMSpiculusSandKickBlockState(GetName() + "_sand_kick_block_state");
        AddState(sandKickBlockState);
        // The distance, reaction, strafe, stand and aggression rules and their priorities copy the
        // first stage.
        m_neutralRule = new FSMDistanceRule(GetName() + "_to_neutral_distance_rule");
        m_neutralRule.SetPriority(-700);
        m_combatRule = new FSMDistanceRule(GetName() + "_to_combat_distance_rule");
        m_combatRule.SetPriority(-700); 
        m_reactionRule = new FSMReactionRule(GetName() + "_reaction_rule");
        m_reactionRule.SetPriority(-500);
        m_strafeRule = new FSMStrafeRule(GetName() + "_simple_strafe_rule");
        m_strafeRule.SetPriority(-100);
        var standRule = new FSMStandRule(GetName() + "_stand_rule");
        standRule.SetPriority(-600);
        m_aggressionRule = new FSMAggressionRule(GetName() + "_agression_rule");
        m_aggressionRule.SetPriority(-600);
        FSMCompositeRule attackRule = new FSMCompositeRule(GetName());
        attackRule.AddRule(standRule);
        attackRule.AddRule(m_aggressionRule);
        attackRule.SetPriority(-600);
        m_comboRule = new FSMRandomRule(GetName() + "_combo_rule");
        m_comboRule.SetPriority(-500);

        // targetAttackRule holds an FSMTargetBlockRule, and invertRule wraps that same instance;
        // both have priority -550.
        var targetAttackRule = new FSMTargetBlockRule(GetName() + "_target_block_rule");
        targetAttackRule.SetPriority(-550);
        var invertRule = new FSMInvertRule(targetAttackRule);
        invertRule.SetPriority(-550);

        // m_sandAttackRule is a single instance placed in both composites below, so the two
        // sand-kick edges share its random check and differ only in holding targetAttackRule or
        // its inversion.
        m_sandAttackRule = new FSMRandomRule(GetName() + "_sand_attack_rule");
        m_sandAttackRule.SetPriority(-450);

        var startSandKickAttackRule = new FSMCompositeRule(GetName());
        startSandKickAttackRule.AddRule(invertRule);
        startSandKickAttackRule.AddRule(m_sandAttackRule);
        startSandKickAttackRule.SetPriority(-450);
        var startSandKickBlockAttackRule = new FSMCompositeRule(GetName());
        startSandKickBlockAttackRule.AddRule(targetAttackRule);
        startSandKickBlockAttackRule.AddRule(m_sandAttackRule);
        startSandKickBlockAttackRule.SetPriority(-450);

        var furyRule = new FSMTargetFallDownRule(GetName() + "_fury_rule");
        furyRule.SetPriority(-400);
        var insultRule = new FSMRandomRule(GetName() + "_insult_rule");
        insultRule.SetPriority(-100);


        AddRuleToState(m_init, m_fightState, m_combatRule);
        AddRuleToState(m_init, m_moveToTargetState, m_trueRule);
        AddRuleToState(m_moveToTargetState, m_fightState, m_combatRule);
        AddRuleToState(m_moveToTargetState, m_moveToTargetState, m_trueRule);

        AddRuleToState(m_fightState, waitState, attackRule);
        AddRuleToState(m_fightState, m_blockState, m_reactionRule);
        AddRuleToState(m_fightState, m_strafeState, m_strafeRule);
        AddRuleToState(m_fightState, m_moveToTargetState, m_neutralRule);
        AddRuleToState(m_fightState, m_fightState, m_trueRule);

        AddRuleToState(m_strafeState, m_blockState, m_reactionRule);
        AddRuleToState(m_strafeState, m_fightState, m_trueRule);

        AddRuleToState(m_blockState, m_fightState, m_trueRule);

        // waitState's edges in order: combo, plain sand kick, block-guarded sand kick, then the
        // hard attack under m_trueRule.
        AddRuleToState(waitState, m_comboState, m_comboRule);
        AddRuleToState(waitState, sandKickState, startSandKickAttackRule);
        AddRuleToState(waitState, sandKickBlockState, startSandKickBlockAttackRule);
        AddRuleToState(waitState, m_hardAttackState, m_trueRule);


        AddRuleToState(m_hardAttackState, transitState, furyRule);
        AddRuleToState(m_hardAttackState, m_fightState, m_trueRule);

        // sandKickState leads only back to the fight state; unlike the hard attack and combo
        // states it has no fury edge into transitState.
        AddRuleToState(sandKickState, m_fightState, m_trueRule);


        AddRuleToState(m_comboState, transitState, furyRule);
        AddRuleToState(m_comboState, m_fightState, m_trueRule);

        AddRuleToState(transitState, m_insultState, insultRule);
        AddRuleToState(transitState, m_warmupState, m_trueRule);

        AddRuleToState(m_insultState, m_fightState, m_trueRule);

        AddRuleToState(m_warmupState, m_fightState, m_trueRule);

        // The block-guarded kick returns to the fight state under targetAttackRule, goes to the
        // combo under the shared m_comboRule, and otherwise chains into sandKickState.
        AddRuleToState(sandKickBlockState, m_fightState, targetAttackRule);
        AddRuleToState(sandKickBlockState, m_comboState, m_comboRule);
        AddRuleToState(sandKickBlockState, sandKickState, m_trueRule);
    }

    /// <summary>
    /// Same order as stage one: lock before the base start, auto-lock only for a player target; the
    /// call chain assumes the controller has a target with a character.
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
        // Unlock runs after base.OnStateFinished.
        SingletonManual<LockManager>.Instance.Unlock(GetCallback().GetChar(), false);
    }

    /// <summary>
    /// Forwards one provider to the base, the move state and both distance rules, which the named
    /// constructor must have created.
    /// </summary>
    public override void SetTarget(MoveTargetProvider target)
    {
        base.SetTarget(target);
        m_moveToTargetState.SetTarget(target);
        m_combatRule.SetTo(target);
        m_neutralRule.SetTo(target);
    }
}
