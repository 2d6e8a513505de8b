/*
 * Builds the druid's combat sub-machine. The named constructor creates the move, fight, strafe,
 * block, attack, hard-attack, combo and breath states and wires them together with distance,
 * aggression, reaction, random and strafe rules. From the fight state the druid can walk back
 * toward the target, start an attack, block or strafe. An attack becomes either a combo followed
 * by a breath pause or a single hard attack, and each branch returns to fight. SetTarget passes
 * the target into the move state and both distance rules, and OnStateStarted/OnStateFinished pair
 * a LockManager lock with its release.
 */
using System;
using UnityEngine;

[Serializable]
public class DruidCombat : CombatCommon{

	/// <summary>
	/// Builds no states or rules; only the named constructor creates the objects that SetTarget and
	/// the transitions rely on.
	/// </summary>
	public DruidCombat() {}

	public DruidCombat(string name) : base(name)
	{
		m_moveToTargetState = new FSMNavMeshMoveState(GetName()+"_move_to_target_state");
		AddState(m_moveToTargetState);
		m_fightState = new FSMWaitState(GetName()+"_fight_state");
		AddState(m_fightState);
		m_strafeState = new FSMStrafeState(GetName()+"_simple_strafe_state");
		AddState(m_strafeState);
		// A branching point with no work of its own: it leaves only through the combo rule or the
		// hard-attack edge added below.
		FSMWaitState attackState = new FSMWaitState (GetName () + "_attack_state"); attackState.SetTime (-1);
		AddState(attackState);
		
		m_hardAttackState = new FSMDruidAttackState(GetName()+"_hard_attack_state");
		AddState(m_hardAttackState);
		m_comboState = new FSMDruidComboState(GetName() + "_combo_state");
		AddState(m_comboState);
		m_blockState = new FSMBlockState(GetName()+"_block_state");
		AddState(m_blockState);
		m_breathState = new FSMBreathState(GetName()+"_breath_state");
		AddState(m_breathState);

		m_neutralRule = new FSMDistanceRule(GetName()+"_to_neutral_distance_rule");
		m_neutralRule.SetPriority(-700);
		m_combatRule = new FSMDistanceRule(GetName()+"_to_combat_distance_rule");
		m_combatRule.SetPriority(-700);
		
		FSMStandRule standRule = new FSMStandRule(GetName()+"_stand_rule"); standRule.SetPriority(-600);
		m_aggressionRule = new FSMAggressionRule(GetName()+"_agression_rule"); m_aggressionRule.SetPriority(-600);
		// Groups the stand and aggression checks into the single rule that leads from fight into
		// an attack.
		FSMCompositeRule aggroCompositeRule = new FSMCompositeRule(GetName()); aggroCompositeRule.AddRule(standRule); aggroCompositeRule.AddRule(m_aggressionRule); 
		aggroCompositeRule.SetPriority(-600);
		
		m_comboRule = new FSMRandomRule(GetName()+"_combo_rule"); m_comboRule.SetPriority(-500);
		m_reactionRule = new FSMReactionRule(GetName()+"_reaction_rule"); m_reactionRule.SetPriority(-500);
		m_strafeRule = new FSMStrafeRule(GetName()+"_simple_strafe_rule"); m_strafeRule.SetPriority(-100);

		// Starts in fight if the combat distance rule already holds, otherwise walks toward the
		// target.
		AddRuleToState(m_init, m_fightState, m_combatRule);
		AddRuleToState(m_init, m_moveToTargetState,m_trueRule);
		AddRuleToState(m_moveToTargetState, m_fightState, m_combatRule);
		AddRuleToState(m_moveToTargetState, m_moveToTargetState,m_trueRule);
		
		// Fight's edges in order: back to moving when the neutral distance rule fires, attack,
		// block on a reaction, strafe, and otherwise stay.
		AddRuleToState(m_fightState, m_moveToTargetState, m_neutralRule);
		AddRuleToState(m_fightState, attackState, aggroCompositeRule);
		AddRuleToState(m_fightState, m_blockState, m_reactionRule);
		AddRuleToState(m_fightState, m_strafeState, m_strafeRule);
		AddRuleToState(m_fightState, m_fightState,m_trueRule);
		
		// The random combo rule is listed first; when it does not fire, the attack falls through
		// to one hard attack.
		AddRuleToState(attackState, m_comboState, m_comboRule);
		AddRuleToState(attackState, m_hardAttackState,m_trueRule);
		
		AddRuleToState(m_hardAttackState, m_fightState, m_trueRule);
		AddRuleToState(m_comboState, m_breathState, m_trueRule);
		AddRuleToState(m_breathState, m_fightState, m_trueRule);
		AddRuleToState(m_blockState, m_fightState, m_trueRule);
		// A reaction during a strafe goes straight to blocking instead of passing back through
		// fight.
		AddRuleToState(m_strafeState, m_blockState, m_reactionRule);
		AddRuleToState(m_strafeState, m_fightState, m_trueRule);
	}
	public override void OnStateStarted()
	{
		// The lock is taken before the base start and released in OnStateFinished after the base
		// finish, so each entry into combat is matched by one Unlock.
		SingletonManual<LockManager>.Instance.Lock(GetCallback().GetChar(),GetCallback().GetController().GetTarget(), false);
		base.OnStateStarted();
		if(GetCallback().GetController().GetTarget().GetCharacter().IsPlayer())
		{
			SingletonManual<LockManager>.Instance.SetAutoLock(GetCallback().GetChar());
		}
	}

	public override void OnStateFinished()
	{
		base.OnStateFinished();
		SingletonManual<LockManager>.Instance.Unlock(GetCallback().GetChar(), false);
	}

	public override void SetTarget(MoveTargetProvider target)
	{
		base.SetTarget(target);
		// The combat and neutral distance rules measure against this same target that the move
		// state walks toward.
		m_moveToTargetState.SetTarget(target);
		m_combatRule.SetTo(target);
		m_neutralRule.SetTo(target);
	}

	[SerializeField]private FSMNavMeshMoveState m_moveToTargetState;
	
	[SerializeField]private FSMDistanceRule m_combatRule;
	[SerializeField]private FSMDistanceRule m_neutralRule;
	
	private FSMWaitState m_fightState;

	[SerializeField]private FSMAggressionRule m_aggressionRule;
	[SerializeField]private FSMDruidAttackState m_hardAttackState;
	[SerializeField]private FSMRandomRule m_comboRule;
	[SerializeField]private FSMDruidComboState m_comboState;
	[SerializeField]private FSMReactionRule m_reactionRule;
	[SerializeField]private FSMBlockState m_blockState;
	[SerializeField]protected FSMStrafeRule m_strafeRule;
	[SerializeField]protected FSMStrafeState m_strafeState;
	[SerializeField]private FSMBreathState m_breathState;
}
