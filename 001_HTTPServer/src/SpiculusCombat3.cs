/*
 * Builds the state machine for the third Spiculus fight stage and adds a blocked-hit counter that
 * opens a special attack. While the stage is active, each punch event on this character goes to
 * OnCharacterPunched, which counts consecutive blocked hits and sets m_specialRule true once the
 * drawn threshold is reached; that flag guards the edges into the special attack state from the
 * fight and block states. Tick clears the flag whenever the character has a QTE human. The graph
 * also adds hammer and lighting states, and the combo state goes to the insult gesture directly
 * under the fury rule.
 */
using System;
using UnityEngine;

using Random = UnityEngine.Random;

[Serializable]
public class SpiculusCombat3 : CombatCommon
{
    /// <summary>
    /// Bounds for Unity's Random.Range(int, int), whose maximum is exclusive: the defaults 3 and 5
    /// draw 3 or 4, and equal bounds return that value.
    /// </summary>
    [SerializeField]
    private int m_minSpecialBlock = 3;
    [SerializeField]
    private int m_maxSpecialBlock = 5;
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
    private FSMRandomRule m_hammerRule;
    private FSMSpiculusHammerState m_hammerState;
    [SerializeField]
    protected FSMStrafeRule m_strafeRule;
    [SerializeField]
    protected FSMStrafeState m_strafeState;
    [SerializeField]
    private FSMSpiculusGestState m_insultState;
    private FSMSpiculusSpecialState m_specialAttackState;
    private FSMSimpleRule m_specialRule;
    [SerializeField]
    private FSMSpiculusLightingRule m_lightingTimerRule;
    /// <summary>
    /// m_blockCount counts consecutive blocked punches and m_blocksToSpecialAttack is the count
    /// that fires the special; the initializer 3 is replaced in OnStateStarted, in the same call
    /// that subscribes the handler.
    /// </summary>
    private int m_blockCount;
    private int m_blocksToSpecialAttack = 3;

    public SpiculusCombat3()
    {
    }

    public SpiculusCombat3(string name)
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
        var waitState = new FSMWaitState(GetName() + "_attack_state");
        waitState.SetTime(-1F);
        AddState(waitState);
        m_hardAttackState = new FSMSpiculusAttackState(GetName() + "_hard_attack_state");
        AddState(m_hardAttackState);
        m_comboState = new FSMSpiculusComboState(GetName() + "_combo_state");
        AddState(m_comboState);
        m_insultState = new FSMSpiculusGestState(GetName() + "_insult_state");
        m_insultState.SetType(FSMSpiculusGestState.Gest.Insult);
        AddState(m_insultState);
        m_specialAttackState = new FSMSpiculusSpecialState(GetName() + "_special_attack_state");
        AddState(m_specialAttackState);
        m_hammerState = new FSMSpiculusHammerState(GetName() + "_hammer_state");
        AddState(m_hammerState);
        var lightingState = new FSMSpiculusLightingState(GetName() + "_lighting_state");
        AddState(lightingState);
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
        m_hammerRule = new FSMRandomRule(GetName() + "_hammer_rule");
        m_hammerRule.SetPriority(-500);
        // Unlike the earlier stages, furyRule also gets SetOnFinish(true) and guards the combo's
        // edge straight into the insult state; this stage has no transit or warmup state.
        var furyRule = new FSMTargetFallDownRule(GetName() + "_fury_rule");
        furyRule.SetOnFinish(true);
        furyRule.SetPriority(-400);

        // m_specialRule starts false at priority -900 and is switched only by OnCharacterPunched
        // and Tick in this class.
        m_specialRule = new FSMSimpleRule(GetName() + "_special_rule");
        m_specialRule.SetResult(false);
        m_specialRule.SetOnFinish(false);
        m_specialRule.SetPriority(-900);

        // m_lightingTimerRule, at -450, guards the fight state's edge into lightingState.
        m_lightingTimerRule = new FSMSpiculusLightingRule(GetName() + "_lighting_rule");
        m_lightingTimerRule.SetPriority(-450);

        AddRuleToState(m_init, m_fightState, m_combatRule);
        AddRuleToState(m_init, m_moveToTargetState, m_trueRule);
        AddRuleToState(m_moveToTargetState, m_fightState, m_combatRule);
        AddRuleToState(m_moveToTargetState, m_moveToTargetState, m_trueRule);

        AddRuleToState(m_fightState, waitState, attackRule);
        AddRuleToState(m_fightState, m_blockState, m_reactionRule);
        AddRuleToState(m_fightState, m_strafeState, m_strafeRule);
        // The special attack is reachable from the fight state here and from the block state
        // below, both under m_specialRule.
        AddRuleToState(m_fightState, m_specialAttackState, m_specialRule);
        AddRuleToState(m_fightState, m_moveToTargetState, m_neutralRule);
        AddRuleToState(m_fightState, lightingState, m_lightingTimerRule);
        AddRuleToState(m_fightState, m_fightState, m_trueRule);

        AddRuleToState(m_strafeState, m_blockState, m_reactionRule);
        AddRuleToState(m_strafeState, m_fightState, m_trueRule);
        AddRuleToState(m_blockState, m_specialAttackState, m_specialRule);
        AddRuleToState(m_blockState, m_fightState, m_trueRule);

        // m_hammerRule and m_comboRule share priority -500; the hammer edge is listed first.
        AddRuleToState(waitState, m_hammerState, m_hammerRule);
        AddRuleToState(waitState, m_comboState, m_comboRule);
        AddRuleToState(waitState, m_hardAttackState, m_trueRule);


        AddRuleToState(m_hardAttackState, m_fightState, m_trueRule);

        AddRuleToState(m_comboState, m_insultState, furyRule);
        AddRuleToState(m_comboState, m_fightState, m_trueRule);

        AddRuleToState(m_insultState, m_fightState, m_trueRule);
        AddRuleToState(m_specialAttackState, m_fightState, m_trueRule);
        AddRuleToState(m_hammerState, m_fightState, m_trueRule);
        AddRuleToState(lightingState, m_fightState, m_trueRule);
    }

	/// <summary>
	/// Subscribes the punch handler after the lock and base start, then resets the block count and
	/// draws a new threshold, so each entry into this stage starts counting from zero.
	/// </summary>
	public override void OnStateStarted()
	{
        SingletonManual<LockManager>.Instance.Lock(GetCallback().GetChar(), GetCallback().GetController().GetTarget(), false);
        base.OnStateStarted();
        if (GetCallback().GetController().GetTarget().GetCharacter().IsPlayer())
        {
            SingletonManual<LockManager>.Instance.SetAutoLock(GetCallback().GetChar());
        }
        GetCallback().GetChar().EventCharacterPunched += OnCharacterPunched;
        m_blockCount = 0;
        m_blocksToSpecialAttack = Random.Range(m_minSpecialBlock, m_maxSpecialBlock);
	}

    public override void OnStateFinished()
    {
        base.OnStateFinished();
        SingletonManual<LockManager>.Instance.Unlock(GetCallback().GetChar(), false);
        // Removing the handler here pairs the += on start, so punches outside this stage are not
        // counted and re-entry does not add a second subscription.
        GetCallback().GetChar().EventCharacterPunched -= OnCharacterPunched;
    }

    public override void SetTarget(MoveTargetProvider target)
    {
        base.SetTarget(target);
        m_moveToTargetState.SetTarget(target);
        m_combatRule.SetTo(target);
        m_neutralRule.SetTo(target);
    }
    /// <summary>
    /// Blocked punches raise the count and any unblocked punch resets it to zero. Example with
    /// threshold 4: blocked, blocked, unblocked leaves 0, then four blocked punches reach 4, set
    /// m_specialRule true, reset the count and draw the next threshold.
    /// </summary>
    public void OnCharacterPunched(Character current, Character attacker, Punchable.PunchInfo sendPunchInfo)
    {
        if (sendPunchInfo.m_beBlocked)
        {
            m_blockCount++;
        }
        else
        {
            m_blockCount = 0;
        }
        if (m_blockCount >= m_blocksToSpecialAttack)
        {
            m_specialRule.SetResult(true);
            m_blockCount = 0;
            m_blocksToSpecialAttack = Random.Range(m_minSpecialBlock, m_maxSpecialBlock);
        }
    }
    /// <summary>
    /// After base.Tick, clears m_specialRule while the character has a QTE human; the as-cast
    /// assumes the character is a CharacterSpiculus, since c is dereferenced without a check.
    /// </summary>
    public override void Tick(float delta)
    {
        
        base.Tick(delta);
        CharacterSpiculus c = GetCallback().GetChar() as CharacterSpiculus;
        if (c.GetQTEHuman() != null)
        {
            m_specialRule.SetResult(false);
        }
    }
}
