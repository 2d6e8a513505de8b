/*
 * Builds the Kolhid boss's top-level machine. It has a neutral stand state and a transit state
 * that chooses between two KolhidCombat sub-machines sharing one target provider. From each combat
 * stage there are exits to idle, move-to-point, death, or back to init when the target is lost.
 * The switch to the second stage is driven by m_stageRule, which OnNewStage sets when the boss
 * health controller raises EventBorderLock. That handler is attached in OnStateStarted and
 * detached in OnStateFinished.
 */
using UnityEngine;
using System;


[Serializable]
public class KolhidFSM : Common
{

	public KolhidFSM() : base("Kolhid")
	{
		FSMWaitState standState = new FSMWaitState(GetName()+"_neutral_state");
		AddState(standState);
		m_combat = new FSMWaitState(GetName()+"_combat_transit_state");
		m_combat.SetTime(-1);
		AddState(m_combat);
		
		m_combatStageOne = new KolhidCombat(GetName()+"_combat_stage_one");
		m_combatStageOne.SetTarget(m_targetProvider);
		AddState(m_combatStageOne);
		m_combatStageTwo = new KolhidCombat(GetName()+"_combat_stage_two");
		m_combatStageTwo.SetTarget(m_targetProvider);
		AddState(m_combatStageTwo);
		
		FSMTargetExistRule existRule = new FSMTargetExistRule (GetName () + "_has_target_rule"); existRule.SetPriority (-600);
		FSMInvertRule invertRule = new FSMInvertRule (existRule); invertRule.SetPriority (-600);

		// Nothing here sets it back to false, so after stage two has been triggered, a later pass
		// through the transit state picks stage two again.
		m_stageRule = new FSMSimpleRule(GetName()+"_stage_2_rule"); 
		m_stageRule.SetOnFinish(false); 
		m_stageRule.SetPriority(-9000);

		AddRuleToState(m_init, m_combat, existRule);
		AddRuleToState(m_init, standState, m_trueRule);
		
		AddRuleToState(standState, m_idleState, m_idleRule);
		AddRuleToState(standState, m_moveToPointState, m_moveToPointRule);
		AddRuleToState(standState, m_deadState, m_deadRule);
		AddRuleToState(standState, m_combat, existRule);
		AddRuleToState(standState, standState, m_trueRule);

		AddRuleToState(m_combat, m_combatStageTwo, m_stageRule);
		AddRuleToState(m_combat, m_combatStageOne, m_trueRule);
		
		AddRuleToState(m_combatStageOne, m_deadState, m_deadRule);
		AddRuleToState(m_combatStageOne, m_idleState, m_idleRule);
		AddRuleToState(m_combatStageOne, m_moveToPointState, m_moveToPointRule);
		AddRuleToState(m_combatStageOne, m_init, invertRule);
		AddRuleToState(m_combatStageOne, m_combatStageTwo, m_stageRule);
		AddRuleToState(m_combatStageOne, m_combatStageOne, m_trueRule);
		
		AddRuleToState(m_combatStageTwo, m_deadState, m_deadRule);
		AddRuleToState(m_combatStageTwo, m_idleState, m_idleRule);
		AddRuleToState(m_combatStageTwo, m_moveToPointState, m_moveToPointRule);
		// Stage two has no stage-rule edge, so it leaves only on death, idle, move-to-point or
		// target loss.
		AddRuleToState(m_combatStageTwo, m_init, invertRule);
		AddRuleToState(m_combatStageTwo, m_combatStageTwo, m_trueRule);
	}

	public override void OnStateStarted()
	{
		base.OnStateStarted();
		// The character's health controller must be a HealthControllerBoss for this subscription
		// to work.
		HealthControllerBoss controller = GetCallback().GetChar().GetHealth() as HealthControllerBoss;
		controller.EventBorderLock +=OnNewStage;
	}
	
	public override void OnStateFinished()
	{
		base.OnStateFinished();
		HealthControllerBoss controller = GetCallback().GetChar().GetHealth() as HealthControllerBoss;
		controller.EventBorderLock -=OnNewStage;
	}

	private void OnNewStage(HealthControllerBoss hc, int stage, float health)
	{
		// Only the first border event has an effect; later events leave the rule as it is.
		if(m_stageRule.GetResult())
		{ return; }
		m_stageRule.SetResult(true);
	}

	
	private FSMWaitState m_combat;
	private FSMSimpleRule m_stageRule;
	[SerializeField]private KolhidCombat m_combatStageOne;
	[SerializeField]private KolhidCombat m_combatStageTwo;
}
