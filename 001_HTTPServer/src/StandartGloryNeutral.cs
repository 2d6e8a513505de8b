/*
 * Neutral sub-machine for fighters that walks toward the target over the nav mesh whenever a
 * target exists, whether or not that target is the player. From the walk it may press a trap
 * button, take a weapon, or enter the neutral or combat funny state.
 */
using System;
using UnityEngine;

[Serializable]
public class StandartGloryNeutral : NeutralCommon
{
	[SerializeField]
	private FSMTargetExistRule m_targetExistRule;

	[SerializeField]
	private FSMNavMeshMoveState m_moveToTargetState;

	public StandartGloryNeutral()
	{
	}

	public StandartGloryNeutral(string name)
		: base(name)
	{
		m_moveToTargetState = new FSMNavMeshMoveState(GetName() + "_move_to_target_state");
		AddState(m_moveToTargetState);
		m_targetExistRule = new FSMTargetExistRule(GetName() + "_has_target_rule");
		m_targetExistRule.SetPriority(-100);
		AddRuleToState(m_init, m_moveToTargetState, m_targetExistRule);
		AddRuleToState(m_moveToTargetState, m_pressTrapButtonState, m_pressTrapButtonRule);
		AddRuleToState(m_moveToTargetState, m_takeWeaponState, m_takeWeaponRule);
		AddRuleToState(m_moveToTargetState, m_neutralFunnyState, m_neutralFunnyRule);
		AddRuleToState(m_moveToTargetState, m_combatFunnyState, m_combatFunnyRule);
		AddRuleToState(m_moveToTargetState, m_moveToTargetState, m_trueRule);
	}

	/// <summary>
	/// Passes the target to the walking state as well as to the base, so the walk follows the same
	/// provider.
	/// </summary>
	public override void SetTarget(MoveTargetProvider target)
	{
		base.SetTarget(target);
		m_moveToTargetState.SetTarget(target);
	}
}
