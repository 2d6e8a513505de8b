/*
 * Neutral sub-machine for friendly characters. It walks toward the current target over the nav
 * mesh when a target exists and is not the player. From that walk it may switch to taking a weapon
 * or to the combat funny state.
 */
using System;
using UnityEngine;

[Serializable]
public class StandartFriendlyNeutral : NeutralCommon
{
	[SerializeField]
	private FSMTargetExistRule m_targetExistRule;

	[SerializeField]
	private FSMNavMeshMoveState m_moveToTargetState;

	public StandartFriendlyNeutral(string name)
		: base(name)
	{
		m_moveToTargetState = new FSMNavMeshMoveState(GetName() + "_move_to_target_state");
		AddState(m_moveToTargetState);
		m_targetExistRule = new FSMTargetExistRule(GetName() + "_has_target_rule");
		m_targetExistRule.SetPriority(-100);
		FSMPlayerTargetRule fSMPlayerTargetRule = new FSMPlayerTargetRule(GetName() + "_is_player_target_rule");
		fSMPlayerTargetRule.SetPriority(-555);
		FSMInvertRule fSMInvertRule = new FSMInvertRule(fSMPlayerTargetRule);
		fSMInvertRule.SetPriority(-555);
		// Composite of the target-exists rule and the inverted player-target rule. It guards the
		// step from init into the walk toward the target.
		FSMCompositeRule fSMCompositeRule = new FSMCompositeRule(GetName());
		fSMCompositeRule.AddRule(m_targetExistRule);
		fSMCompositeRule.AddRule(fSMInvertRule);
		fSMCompositeRule.SetPriority(-500);
		AddRuleToState(m_init, m_moveToTargetState, fSMCompositeRule);
		AddRuleToState(m_moveToTargetState, m_takeWeaponState, m_takeWeaponRule);
		AddRuleToState(m_moveToTargetState, m_combatFunnyState, m_combatFunnyRule);
		AddRuleToState(m_moveToTargetState, m_moveToTargetState, m_trueRule);
	}

	/// <summary>
	/// Passes the target to the walking state as well as to the base.
	/// </summary>
	public override void SetTarget(MoveTargetProvider target)
	{
		base.SetTarget(target);
		m_moveToTargetState.SetTarget(target);
	}
}
