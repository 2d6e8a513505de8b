/*
 * Builds an active combat state machine on top of AIFSMCombatPassive by adding reaction, block,
 * dodge and attack states and wiring them into the inherited states. From m_init and the move,
 * move-back and strafe states, the reaction rule leads to m_reactionState and the composite
 * aggression rule leads to m_aggressionState. A reaction branches into block or dodge, and
 * aggression branches into combo, unique or plain attack. Each attack branch returns to m_init.
 * One FSMReaction object is shared by the reaction rule and by the reaction and dodge states.
 */
using System;
using UnityEngine;

[Serializable]
public class AIFSMCombatActive : AIFSMCombatPassive
{
	//reactions
	private FSMReaction m_reactionParams;
	[SerializeField]
	private FSMReactionRule m_reactionRule;
	[SerializeField]
	private FSMReactionState m_reactionState;
	
	[SerializeField]
	private FSMBlockRule m_blockRule;
	[SerializeField]
	private FSMDodgeState m_dodgeState;

	
	[SerializeField]
	private FSMBlockState m_blockState;
	
	//aggression
	[SerializeField]
	private FSMAggressionRule m_aggressionRule;
	private FSMWaitState m_aggressionState;
	
	//attack
	//combo
	[SerializeField]
	private FSMRandomRule m_comboRule;
	[SerializeField]
	private FSMComboWithChanceState m_comboState;
	//unique
	[SerializeField]
	private FSMRandomRule m_uniqueRule;
	[SerializeField]
	private FSMAttackState m_attackState;
	[SerializeField]
	private FSMUniqueState m_uniqueState;

	
	/// <summary>
	/// Builds no states or rules; only the named constructor creates the transition graph.
	/// </summary>
	public AIFSMCombatActive()
		:base()
	{
		
	}
	
	public AIFSMCombatActive(string name)
		:base(name)
	{
		//REACTIONS
		m_reactionParams = new FSMReaction();

		m_reactionState = new FSMReactionState(name+"_reaction_state");
		m_reactionState.SetParams(m_reactionParams);
		
		AddState(m_reactionState);
		
		//DODGE======
		m_dodgeState = new FSMDodgeState(name+"_dodge_state");
		m_dodgeState.SetParams(m_reactionParams);
		AddState(m_dodgeState);
		
		//BLOCK======
		m_blockState = new FSMBlockState(name+"_block_state");
		AddState(m_blockState);
		
		
		//ATTACK======
		m_aggressionState  =new FSMWaitState(name+"_aggression_state");
		// The aggression state serves only as a branch point: its only outgoing transitions go to
		// the combo, unique and attack states.
		m_aggressionState.SetTime(0);
		AddState(m_aggressionState);
		
		//combo
		m_comboState = new FSMComboWithChanceState(name+"_combo_state");
		AddState(m_comboState);


		m_uniqueState = new FSMUniqueState(name+"_unique_state");
		AddState(m_uniqueState);
		
		m_attackState = new FSMAttackState(name+"_attack_state");
		AddState(m_attackState);
		
		//REACTIONS SHOULD BE ON TOP OF CHAIN
		//reaction rules========
		m_reactionRule = new FSMReactionRule(name+"_reaction_rule");
		m_reactionRule.SetParams(m_reactionParams);
		m_reactionRule.SetPriority(-500);
		
		m_blockRule = new FSMBlockRule(GetName()+"_block_rule");
		m_blockRule.SetPriority(-500);
		
		//=============
		//attack rules==========
		m_aggressionRule = new FSMAggressionRule(name+"_agression_rule");
		m_aggressionRule.SetPriority(-600);
		
		// Combines the inherited m_canDoRule with m_aggressionRule. This composite, not
		// m_aggressionRule alone, guards every transition into m_aggressionState added below.
		FSMCompositeRule aggressionRule= new FSMCompositeRule(name+"_aggression_rule");
		aggressionRule.AddRule(m_canDoRule);
		aggressionRule.AddRule(m_aggressionRule);
		aggressionRule.SetPriority(-600);
		
		m_comboRule = new FSMRandomRule(name+"_combo_rule");
		m_comboRule.SetPriority(-600);
		
		m_uniqueRule = new FSMRandomRule(name+"_unique_rule");
		m_uniqueRule.SetPriority(-500);
		
		//TRANSITIONS
		//									|init->aggressionState->combo/unique/attack->init
		//====================
		//init state
		AddRuleToState(m_init,m_aggressionState,aggressionRule);
		
		AddRuleToState(m_init,m_reactionState,m_reactionRule);
		
		AddRuleToState(m_moveState,m_reactionState,m_reactionRule);
		AddRuleToState(m_moveBackState,m_reactionState,m_reactionRule);
		AddRuleToState(m_moveBackState,m_aggressionState,aggressionRule);
		
		
		//reaction states===============
		
		AddRuleToState(m_reactionState,m_blockState,m_blockRule);
		// A reaction leaves to block under m_blockRule; its only other way out is dodge, guarded
		// by m_trueRule.
		AddRuleToState(m_reactionState,m_dodgeState,m_trueRule);
		
		//block tests
		AddRuleToState(m_blockState,m_aggressionState,aggressionRule);
		AddRuleToState(m_blockState,m_init,m_trueRule);
		
		//dodge tests
		AddRuleToState(m_dodgeState,m_aggressionState,aggressionRule);
		// Dodge can chain straight into another reaction without passing through m_init.
		AddRuleToState(m_dodgeState,m_reactionState,m_reactionRule);
		AddRuleToState(m_dodgeState,m_init,m_trueRule);
		
		//attack state
		//aggression
		AddRuleToState(m_aggressionState,m_comboState,m_comboRule);
		AddRuleToState(m_aggressionState,m_uniqueState,m_uniqueRule);
		AddRuleToState(m_aggressionState,m_attackState,m_trueRule);
		
		// m_invCanDoRule and m_trueRule both lead back to m_init, so the combo branch ends in
		// m_init either way. The unique and attack states below use the same pair.
		AddRuleToState(m_comboState,m_init,m_invCanDoRule);
		AddRuleToState(m_comboState,m_init,m_trueRule);
		
		AddRuleToState(m_uniqueState,m_init,m_invCanDoRule);
		AddRuleToState(m_uniqueState,m_init,m_trueRule);
		
		AddRuleToState(m_attackState,m_init,m_invCanDoRule);
		AddRuleToState(m_attackState,m_init,m_trueRule);
		
		//strafes	from strafe	
		AddRuleToState(m_cameraStrafeState,m_reactionState,m_reactionRule);
		//to attack
		AddRuleToState(m_cameraStrafeState,m_aggressionState,aggressionRule);
		
		//from reaction
		AddRuleToState(m_strafeState,m_reactionState,m_reactionRule);
		//to attack
		AddRuleToState(m_strafeState,m_aggressionState,aggressionRule);
	}
	
	
	public override void OnStateStarted ()
	{
		base.OnStateStarted ();
		
		// Turns the character red each time this combat machine starts.
		GetCallback().GetChar().ChangeColor(Color.red);
		
		// Auto-lock is requested only when the controller's current target is the player. The
		// controller must have a target with a character at this point.
		if(GetCallback().GetController().GetTarget().GetCharacter().IsPlayer())
		{
			SingletonManual<LockManager>.Instance.SetAutoLock(GetCallback().GetChar());
		}
	}
	
	public override void Reset ()
	{
		// Does not call base.Reset; it only forces the machine back to m_init.
		ForceSwitchState(m_init);
	}
	
}
