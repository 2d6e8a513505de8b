/*
 * Builds the lion's combat sub-machine, which locks onto the target and then waits in a QTE state
 * until the encounter resolves. Losing the QTE, losing the lock or being trapped leads to a roar,
 * then a retreat, then the end state. Losing the target instead leads to eating and then the end
 * state. The end state has no outgoing rules here, so the sub-machine rests there until the parent
 * machine switches away.
 */
using UnityEngine;
using System;

[Serializable]
public class LionCombat : CombatCommon
{
	public LionCombat(string name) : base(name)
	{
		FSMLionLockState lockState = new FSMLionLockState(GetName()+"_lock_state");
		AddState(lockState);
		FSMWaitState QTEState = new FSMWaitState(GetName()+"_QTE_state");
		AddState(QTEState);

		m_roarAfterDefeat = new FSMLionRoarState(GetName()+"_roar_after_defeat");
		AddState(m_roarAfterDefeat);

		m_retreatState = new FSMLionRetreatState(GetName()+"_retreat_state");
		AddState(m_retreatState);
		
		FSMLionEatingState eatingState = new FSMLionEatingState(GetName()+"_eating_state");
		AddState(eatingState);

		FSMWaitState endState = new FSMWaitState(GetName()+"_combat_end_state"); endState.SetTime(-1);
		AddState(endState);

		FSMLionLockedRule lockedRule = new FSMLionLockedRule(GetName()+"_locked_rule");
		lockedRule.SetPriority(-10000);
		FSMInvertRule invertLockedRule = new FSMInvertRule(lockedRule);
		invertLockedRule.SetPriority(-10000);
		
		FSMTargetExistRule hasTargetRule = new FSMTargetExistRule (GetName () + "_has_target_rule"); 
		hasTargetRule.SetPriority (-15000);
		FSMInvertRule invertTargetRule = new FSMInvertRule (hasTargetRule); 
		invertTargetRule.SetPriority (-15000);

		m_eatingTimerRule = new FSMMinMaxTimerRule(GetName()+"_eating_timer_rule");
		m_eatingTimerRule.SetPriority(-600);
		m_roarRule = new FSMLionDistanceRule(GetName()+"_roar_rule");
		m_roarRule.SetPriority(-1500);

		FSMLionQTERule QTE_Rule = new FSMLionQTERule(GetName()+"_lion_QTE_rule");
		QTE_Rule.SetPriority(-11000);
		
		FSMInvertRule invertQTERule = new FSMInvertRule(QTE_Rule);
		invertQTERule.SetPriority(-11000);

		FSMLionInTrapRule lionInTrapRule = new FSMLionInTrapRule (GetName () + "_lion_in_trap_rule");
		lionInTrapRule.SetPriority(-11000);

		AddRuleToState(m_init, lockState, m_trueRule);
		AddRuleToState(lockState, QTEState, m_trueRule);
		// Three separate rules lead to the same roar state, so any one of them ends the QTE wait.
		AddRuleToState(QTEState, m_roarAfterDefeat, invertQTERule);
		AddRuleToState(QTEState, m_roarAfterDefeat, invertLockedRule);
		AddRuleToState(QTEState, m_roarAfterDefeat, lionInTrapRule);
		// Target loss is the only QTE exit that skips the roar and retreat.
		AddRuleToState(QTEState, eatingState, invertTargetRule);
		AddRuleToState(QTEState, QTEState, m_trueRule);


		AddRuleToState(m_roarAfterDefeat, m_retreatState, m_trueRule);

		AddRuleToState(m_retreatState, endState, m_trueRule);


		// Every edge out of eating leads to endState; the rules differ only in what triggers the
		// move.
		AddRuleToState(eatingState, endState, m_roarRule);
		AddRuleToState(eatingState, endState, m_eatingTimerRule);
		AddRuleToState(eatingState, endState, lionInTrapRule);
		AddRuleToState(eatingState, endState, m_trueRule);
		
	}

	[SerializeField]private FSMLionRoarState m_roarAfterDefeat;


	[SerializeField]private FSMLionRetreatState m_retreatState;

	[SerializeField]private FSMMinMaxTimerRule m_eatingTimerRule;
	[SerializeField]private FSMLionDistanceRule m_roarRule;
}
