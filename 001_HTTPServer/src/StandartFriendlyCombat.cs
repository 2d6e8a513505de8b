/*
 * Combat sub-machine for friendly characters that picks one of three fighting styles (active,
 * half-active or passive) from the group role. Each Distributor.Role value used has its own
 * FSMGroupRoleRule. From init and from each style, the rule for the current role moves to the
 * matching style, and m_trueRule otherwise keeps the current state. Entering the state locks the
 * character onto its controller's target; leaving unlocks it.
 */
using System;
using UnityEngine;

[Serializable]
public class StandartFriendlyCombat : CombatCommon
{
	[SerializeField]
	private AIFSMCombatActive m_active;

	[SerializeField]
	private AIFSMCombatHalfActive m_halfActive;

	[SerializeField]
	private AIFSMCombatPassive m_passive;

	private FSMGroupRoleRule m_activeRule;

	private FSMGroupRoleRule m_halfActiveRule;

	private FSMGroupRoleRule m_passiveRule;

	public StandartFriendlyCombat()
	{
	}

	public StandartFriendlyCombat(string name)
		: base(name)
	{
		m_active = new AIFSMCombatActive(GetName() + "_active");
		AddState(m_active);
		m_halfActive = new AIFSMCombatHalfActive(GetName() + "_half_active", true);
		AddState(m_halfActive);
		m_passive = new AIFSMCombatPassive(GetName() + "_passive");
		AddState(m_passive);
		m_activeRule = new FSMGroupRoleRule(Distributor.Role.Active);
		m_activeRule.SetPriority(-1000);
		m_halfActiveRule = new FSMGroupRoleRule(Distributor.Role.HalfActive);
		m_halfActiveRule.SetPriority(-900);
		m_passiveRule = new FSMGroupRoleRule(Distributor.Role.Passive);
		m_passiveRule.SetPriority(-800);
		AddRuleToState(m_init, m_active, m_activeRule);
		AddRuleToState(m_init, m_halfActive, m_halfActiveRule);
		AddRuleToState(m_init, m_passive, m_passiveRule);
		// Until a role rule matches, init stays in itself.
		AddRuleToState(m_init, m_init, m_trueRule);
		AddRuleToState(m_active, m_halfActive, m_halfActiveRule);
		AddRuleToState(m_active, m_passive, m_passiveRule);
		AddRuleToState(m_active, m_active, m_trueRule);
		AddRuleToState(m_halfActive, m_active, m_activeRule);
		AddRuleToState(m_halfActive, m_passive, m_passiveRule);
		AddRuleToState(m_halfActive, m_halfActive, m_trueRule);
		AddRuleToState(m_passive, m_active, m_activeRule);
		AddRuleToState(m_passive, m_halfActive, m_halfActiveRule);
		AddRuleToState(m_passive, m_passive, m_trueRule);
	}

	public override void OnStateStarted()
	{
		// The lock is taken before base.OnStateStarted, and OnStateFinished unlocks only after
		// base.OnStateFinished. The base work therefore runs entirely inside the lock.
		SingletonManual<LockManager>.Instance.Lock(GetCallback().GetChar(), GetCallback().GetController().GetTarget(), false);
		base.OnStateStarted();
	}

	public override void OnStateFinished()
	{
		base.OnStateFinished();
		SingletonManual<LockManager>.Instance.Unlock(GetCallback().GetChar(), false);
		// Restores the character's base colour once combat ends.
		GetCallback().GetChar().ResetBaseColor();
	}

	/// <summary>
	/// Forwards the same target provider to all three style states so they work against one target.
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
