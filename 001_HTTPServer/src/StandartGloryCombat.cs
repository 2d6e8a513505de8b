/*
 * Combat sub-machine for fighters that picks active, half-active or passive fighting from the
 * group role, as the friendly combat does. The difference is that entering the active style from
 * init, half-active or passive first passes through a player-only bubble state. Entering locks the
 * character onto its controller's target. Leaving unlocks it and resets the base colour.
 */
using System;
using UnityEngine;

[Serializable]
public class StandartGloryCombat : CombatCommon
{
	[SerializeField]
	private AIFSMCombatActive m_active;

	[SerializeField]
	private AIFSMCombatHalfActive m_halfActive;

	[SerializeField]
	private AIFSMCombatPassive m_passive;

	[SerializeField]
	private FSMBubbleState m_bubbleActiveState;

	private FSMGroupRoleRule m_activeRule;

	private FSMGroupRoleRule m_halfActiveRule;

	private FSMGroupRoleRule m_passiveRule;

	public StandartGloryCombat()
	{
	}

	public StandartGloryCombat(string name)
		: base(name)
	{
		m_active = new AIFSMCombatActive(GetName() + "_active");
		AddState(m_active);
		m_halfActive = new AIFSMCombatHalfActive(GetName() + "_half_active", true);
		AddState(m_halfActive);
		m_passive = new AIFSMCombatPassive(GetName() + "_passive");
		AddState(m_passive);
		// Player-only bubble state shown on becoming active. Its only transition leads on into
		// m_active through m_trueRule.
		m_bubbleActiveState = new FSMBubbleState(GetName() + "_combat_become_active_state");
		m_bubbleActiveState.SetPlayerOnly(true);
		AddState(m_bubbleActiveState);
		m_activeRule = new FSMGroupRoleRule(Distributor.Role.Active);
		m_activeRule.SetPriority(-1000);
		m_halfActiveRule = new FSMGroupRoleRule(Distributor.Role.HalfActive);
		m_halfActiveRule.SetPriority(-900);
		m_passiveRule = new FSMGroupRoleRule(Distributor.Role.Passive);
		m_passiveRule.SetPriority(-800);
		AddRuleToState(m_init, m_bubbleActiveState, m_activeRule);
		AddRuleToState(m_init, m_halfActive, m_halfActiveRule);
		AddRuleToState(m_init, m_passive, m_passiveRule);
		AddRuleToState(m_init, m_init, m_trueRule);
		// m_active has no active-role arc, so the bubble state is reached only from init,
		// half-active or passive, and staying active does not show it again.
		AddRuleToState(m_active, m_halfActive, m_halfActiveRule);
		AddRuleToState(m_active, m_passive, m_passiveRule);
		AddRuleToState(m_active, m_active, m_trueRule);
		AddRuleToState(m_halfActive, m_bubbleActiveState, m_activeRule);
		AddRuleToState(m_halfActive, m_passive, m_passiveRule);
		AddRuleToState(m_halfActive, m_halfActive, m_trueRule);
		AddRuleToState(m_passive, m_bubbleActiveState, m_activeRule);
		AddRuleToState(m_passive, m_halfActive, m_halfActiveRule);
		AddRuleToState(m_passive, m_passive, m_trueRule);
		AddRuleToState(m_bubbleActiveState, m_active, m_trueRule);
	}

	public override void OnStateStarted()
	{
		// The lock is taken before base start and released after base finish, so it brackets the
		// base work in both directions.
		SingletonManual<LockManager>.Instance.Lock(GetCallback().GetChar(), GetCallback().GetController().GetTarget(), false);
		base.OnStateStarted();
	}

	public override void OnStateFinished()
	{
		base.OnStateFinished();
		SingletonManual<LockManager>.Instance.Unlock(GetCallback().GetChar(), false);
		GetCallback().GetChar().ResetBaseColor();
	}

	/// <summary>
	/// Hands the target provider to the three style states. The bubble state is not given one.
	/// </summary>
	public override void SetTarget(MoveTargetProvider target)
	{
		base.SetTarget(target);
		m_active.SetTarget(target);
		m_halfActive.SetTarget(target);
		m_passive.SetTarget(target);
	}

	public override void Reset()
	{
		GetActive().Reset();
	}
}
