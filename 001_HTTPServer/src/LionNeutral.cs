/*
 * Defines the lion's out-of-combat behaviour as its own FSM, with its own init state and true
 * rule. The lion alternates between standing and moving around the arena, roars or retreats when
 * distance rules fire, and chases a target when one exists, aggro is not null and the lion is
 * active. After a roar it changes target, waits in a timer state when aggro is empty, or resets
 * its target before that same wait, and then loops back to init. Init marks m_init as the start
 * state, OnStateStarted asks the Distributor to reset the character's target on every entry, and
 * SetTarget feeds the chase state and the target-lock distance rule.
 */
using UnityEngine;
using System;

[Serializable]
public class LionNeutral : FSM
{
	/// <summary>
	/// Creates no states; Init and SetTarget use fields that only the named constructor sets.
	/// </summary>
	public LionNeutral()
	{
		
	}
	public LionNeutral(string name) : base(name)
	{
		m_init = new FSMWaitState(GetName()+"_init_state"); m_init.SetTime(-1);
		AddState(m_init);
		m_standState = new FSMWaitState(GetName()+"_stand_state");
		AddState(m_standState);
		m_arenaMoveState = new FSMLionArenaMoveState(GetName()+"_arena_move_state");
		AddState(m_arenaMoveState);
		m_roarState = new FSMLionRoarState(GetName()+"_roar_state");
		AddState(m_roarState);
		m_retreatState = new FSMLionRetreatState(GetName()+"_retreat_state");
		AddState(m_retreatState);
		m_moveToTargetState = new FSMNavMeshMoveState(GetName()+"_move_to_target_state");
		AddState(m_moveToTargetState);
		m_changeTargetState = new FSMLionChangeTargetState (GetName () + "_change_target_state");
		AddState (m_changeTargetState);

		// The only wait here given a positive time, 2; it is reached after a roar when aggro is
		// empty or after a target reset, and its single edge leads back to init.
		FSMWaitState timerState = new FSMWaitState(GetName()+"_wait_sate"); timerState.SetTime(2);
		AddState(timerState);
		FSMWaitState afterRoarState = new FSMWaitState(GetName()+"_after_roar_state"); afterRoarState.SetTime(-1);
		AddState(afterRoarState);
		
		m_resetTargetState = new FSMLionResetTargetState (GetName () + "_reset_target_state");
		AddState (m_resetTargetState);

		FSMLionTargetLockState targetLockState = new FSMLionTargetLockState(GetName()+"_target_lock_state");
		AddState(targetLockState);
		
		
		m_standRule = new FSMRandomRule(GetName()+"_stand_rule"); m_standRule.SetPriority(-1000);
		m_standTimerRule = new FSMMinMaxTimerRule(GetName()+"_stand_timer_rule"); m_standTimerRule.SetPriority(-1000);
		m_roarRule = new FSMLionDistanceRule(GetName()+"_roar_rule"); m_roarRule.SetPriority(-1500);
		m_changeTargetRule = new FSMLionDistanceRule(GetName()+"_change_target_rule"); m_changeTargetRule.SetPriority(-1500);
		m_retreatRule = new FSMLionDistanceRule(GetName()+"_retreat_rule"); m_retreatRule.CanLock(false); m_retreatRule.SetPriority(-1500);
		// This machine's own true rule, at priority 0, while every conditional rule here has a
		// negative priority; it closes each state's rule list as the default edge.
		m_trueRule = new FSMTrueRule(GetName()+"_true_rule"); m_trueRule.SetPriority(0);
		m_targetExistRule = new FSMTargetExistRule(GetName()+"_has_target_rule"); 
		m_targetExistRule.SetPriority(-10000);
		FSMNullAggroRule aggroIsNullRule = new FSMNullAggroRule(GetName()+"_null_aggro_rule"); aggroIsNullRule.SetOnFinish(true); aggroIsNullRule.SetPriority(-11000);
		FSMInvertRule aggroNotNullRule = new FSMInvertRule(aggroIsNullRule); aggroNotNullRule.SetOnFinish(true); aggroNotNullRule.SetPriority(-11000);
		FSMLionActiveRule lionActiveRule = new FSMLionActiveRule(GetName()+"_lion_active_rule"); lionActiveRule.SetPriority(-11000);
		// Chasing from init needs non-null aggro, an existing target and an active lion, combined
		// into one rule at priority -10000.
		FSMCompositeRule moveCompositeRule = new FSMCompositeRule(GetName()); 
		moveCompositeRule.AddRule(aggroNotNullRule);
		moveCompositeRule.AddRule(m_targetExistRule);
		moveCompositeRule.AddRule(lionActiveRule);
		moveCompositeRule.SetPriority(-10000);

		m_targetLockRule = new FSMDistanceRule (GetName () + "_target_lock_rule");
		m_targetLockRule.SetPriority (-100);

		FSMLionTargetLockedRule lionTargetLockedRule = new FSMLionTargetLockedRule(GetName()+"_target_locked_rule"); lionTargetLockedRule.SetPriority(-110);
		FSMInvertRule invertlionTargetLockedRule = new FSMInvertRule(lionTargetLockedRule); invertlionTargetLockedRule.SetPriority(-110);
		// A lock is attempted only when the target is not already locked and the target-lock
		// distance rule holds; the lock state hands straight back to chasing.
		FSMCompositeRule lockCompositeRule = new FSMCompositeRule(GetName()); 
		lockCompositeRule.AddRule(invertlionTargetLockedRule);
		lockCompositeRule.AddRule(m_targetLockRule);
		lockCompositeRule.SetPriority(-120);

		FSMLionInTrapRule lionInTrapRule = new FSMLionInTrapRule (GetName () + "_lion_in_trap_rule");
		lionInTrapRule.SetPriority(-11000);

		// From init the lion takes a random stand, a chase when the composite holds, or otherwise
		// an arena move.
		AddRuleToState (m_init, m_standState, m_standRule);
		AddRuleToState (m_init, m_arenaMoveState, m_trueRule);
		AddRuleToState (m_init, m_moveToTargetState, moveCompositeRule);
		AddRuleToState (m_standState, m_arenaMoveState, m_standTimerRule);
		AddRuleToState (m_standState, m_roarState, m_roarRule);
		AddRuleToState (m_standState, m_retreatState, m_retreatRule);
		AddRuleToState (m_standState, m_standState, m_trueRule);
		AddRuleToState (m_arenaMoveState, m_roarState, m_roarRule);
		AddRuleToState (m_arenaMoveState, m_retreatState, m_retreatRule);
		// Arena movement returns to init, which decides again between standing, moving and
		// chasing.
		AddRuleToState (m_arenaMoveState, m_init, m_trueRule);
		AddRuleToState (m_roarState, afterRoarState, m_trueRule);
		// After a roar the lion switches target, waits when aggro is empty, or otherwise resets
		// the target before that same wait.
		AddRuleToState(afterRoarState, m_changeTargetState, m_changeTargetRule);
		AddRuleToState(afterRoarState, timerState, aggroIsNullRule);
		AddRuleToState(afterRoarState, m_resetTargetState, m_trueRule);
		AddRuleToState(m_changeTargetState, m_init, m_trueRule);
		AddRuleToState(m_resetTargetState, timerState, m_trueRule);
		AddRuleToState (m_retreatState, m_init, m_trueRule);
		AddRuleToState (m_moveToTargetState, targetLockState, lockCompositeRule);
		// Being trapped during a chase forces a retreat, which then returns to init.
		AddRuleToState (m_moveToTargetState, m_retreatState, lionInTrapRule);
		AddRuleToState (m_moveToTargetState, m_moveToTargetState, m_trueRule);
		AddRuleToState (timerState, m_init, m_trueRule);
		AddRuleToState (targetLockState, m_moveToTargetState, m_trueRule);
	}

	public virtual void SetTarget(MoveTargetProvider target)
	{
		// Only the chase state and the lock distance rule receive the target; the roar,
		// change-target and retreat distance rules are not given it here.
		m_moveToTargetState.SetTarget(target);
		m_targetLockRule.SetTo(target);
	}


	protected override bool Init()
	{
		SetInitial(m_init);
		return(true);
	}
	/// <summary>
	/// Accepts a move point and ignores it.
	/// </summary>
	public virtual void SetMovePoint(MoveTargetProvider point){}
	public override void OnStateStarted()
	{
		base.OnStateStarted();
		// Runs after the base start, so the Distributor target reset happens on every entry into
		// neutral.
		SingletonManual<Distributor>.Instance.ResetTarget(GetCallback().GetChar());
	}


	private FSMWaitState m_init;
	private FSMTrueRule m_trueRule;
	private FSMWaitState m_standState;
	[SerializeField]private FSMRandomRule m_standRule;
	[SerializeField]private FSMMinMaxTimerRule m_standTimerRule;
	[SerializeField]private FSMLionArenaMoveState m_arenaMoveState;
	[SerializeField]private FSMLionDistanceRule m_roarRule;
	[SerializeField]private FSMLionDistanceRule m_changeTargetRule;
	[SerializeField]private FSMLionRoarState m_roarState;
	[SerializeField]private FSMLionDistanceRule m_retreatRule;
	[SerializeField]private FSMLionRetreatState m_retreatState;
	[SerializeField]private FSMTargetExistRule m_targetExistRule;
	[SerializeField]private FSMNavMeshMoveState m_moveToTargetState;
	
	[SerializeField]private FSMDistanceRule m_targetLockRule;
	
	private FSMLionChangeTargetState m_changeTargetState;
	
	private FSMLionResetTargetState m_resetTargetState;
}
