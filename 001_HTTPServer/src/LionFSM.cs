/*
 * Builds the lion's top-level machine, switching between a LionNeutral roaming sub-machine and a
 * LionCombat sub-machine that both receive the shared m_targetProvider. Combat is entered only
 * through one composite rule that combines target presence, combat distance, non-null aggro and
 * the target not being in a QTE. Idle, move-to-point and death exits are available from both
 * sub-machines.
 */
using UnityEngine;
using System;

[Serializable]
public class LionFSM : Common
{
	public LionFSM() : base("Lion")
	{
		m_neutral = new LionNeutral(GetName()+"_neutral_state");
		m_neutral.SetTarget(m_targetProvider);
		AddState(m_neutral);
		m_combat = new LionCombat (GetName () + "_combat_state");
		m_combat.SetTarget (m_targetProvider);
		AddState (m_combat);
		
		FSMTargetExistRule hasTargetRule = new FSMTargetExistRule (GetName () + "_has_target_rule");
		hasTargetRule.SetPriority (-600);
		
		m_combatRule = new FSMDistanceRule(GetName () + "_to_combat_distance_rule");
		// Both distance rules measure against the shared target provider that the sub-machines
		// also use.
		m_combatRule.SetTo(m_targetProvider);
		m_combatRule.SetPriority(-500);
		
		m_neutralRule = new FSMDistanceRule(GetName () + "_to_neutral_distance_rule");
		m_neutralRule.SetTo(m_targetProvider);
		m_neutralRule.SetPriority(-500);
		
		FSMNullAggroRule targetIsNullRule = new FSMNullAggroRule(GetName()+"_null_aggro_rule");
		targetIsNullRule.SetPriority(-11000);
		FSMInvertRule targetNotNullRule = new FSMInvertRule(targetIsNullRule);
		targetNotNullRule.SetPriority(-11000);
		
		FSMLionTargetInQTERule targetInQTERule = new FSMLionTargetInQTERule(GetName()+"_lion_target_in_qte_rule");
		targetInQTERule.SetPriority(-11000);
		FSMInvertRule invertTargetInQTERule = new FSMInvertRule(targetInQTERule);
		invertTargetInQTERule.SetPriority(-11000);
		
		// Entry from init and entry from neutral use this same rule, so the four conditions stay
		// identical on both paths.
		FSMCompositeRule combatCompositeRule = new FSMCompositeRule (GetName ());
		combatCompositeRule.AddRule (hasTargetRule);
		combatCompositeRule.AddRule (m_combatRule);
		combatCompositeRule.AddRule (targetNotNullRule);
		combatCompositeRule.AddRule (invertTargetInQTERule);
		combatCompositeRule.SetPriority (-500);
		
		FSMInvertRule invertTargetRule = new FSMInvertRule (hasTargetRule);
		invertTargetRule.SetPriority (-600);
		
		AddRuleToState (m_init, m_neutral, m_trueRule);
		AddRuleToState (m_init, m_combat, combatCompositeRule);
		AddRuleToState (m_neutral, m_idleState, m_idleRule);
		AddRuleToState (m_neutral, m_moveToPointState, m_moveToPointRule);
		AddRuleToState (m_neutral, m_deadState, m_deadRule);
		AddRuleToState (m_neutral, m_combat, combatCompositeRule);
		AddRuleToState (m_neutral, m_neutral, m_trueRule);
		AddRuleToState (m_combat, m_idleState, m_idleRule);
		AddRuleToState (m_combat, m_moveToPointState, m_moveToPointRule);
		AddRuleToState (m_combat, m_deadState, m_deadRule);
		// Combat falls back to neutral either through the neutral distance rule or through the
		// fallback true rule.
		AddRuleToState (m_combat, m_neutral, m_neutralRule);
		AddRuleToState (m_combat, m_neutral, m_trueRule);
	}

	[SerializeField]private FSMDistanceRule m_neutralRule;
	[SerializeField]private LionNeutral m_neutral;
	[SerializeField]private FSMDistanceRule m_combatRule;
	[SerializeField]private LionCombat m_combat;
}
