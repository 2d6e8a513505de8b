/*
 * Builds a fighter's AI, named "Fighter", as a state machine over a neutral and a combat
 * sub-machine. It also uses the inherited death, trap, lion, move-to-point and idle states, two
 * bubble states, and a lion reset-target state. Compared with the friendly machine, it adds rules
 * about a fainted target, timed waits, and retargeting when the target already has other opponents
 * and a free character exists. The constructor wires every transition and shares m_targetProvider
 * among the sub-machines and distance rules. Punch events are hooked only while the state runs,
 * and the handlers may show a bubble effect.
 */
using System;
using UnityEngine;

[Serializable]
public class StandartGlory : Common
{
	[Serializable]
	private class Bubble
	{
		public string[] m_bubbles;

		public float m_chance = 0.5f;

		public Vector3 m_offset = new Vector3(0f, 2f, 0f);
	}

	[SerializeField]
	private StandartGloryNeutral m_neutral;

	[SerializeField]
	private FSMDistanceRule m_neutralRule;

	[SerializeField]
	private StandartGloryCombat m_combat;

	[SerializeField]
	private FSMDistanceRule m_combatRule;

	[SerializeField]
	private FSMChangeTargetRule m_changeTargetRule;

	[SerializeField]
	private FSMFindOpponentGloryRule m_findOpponentRule;

	[SerializeField]
	private FSMWaitRule m_waitToWinRule;

	[SerializeField]
	private FSMWaitRule m_waitOpponentRule;

	[SerializeField]
	private FSMBubbleWinState m_bubbleWinState;

	[SerializeField]
	private FSMBubbleWinRule m_bubbleWinRule;

	[SerializeField]
	private FSMBubbleWinState m_bubbleWaitState;

	private FSMThereIsFreeCharacterRule m_thereIsFreeCharacterRule;

	private FSMTargetHasOtherOpponnentsRule m_targetHasOtherOpponentRule;

	[SerializeField]
	private Bubble m_bubbleOnKick;

	[SerializeField]
	private Bubble m_bubbleOnHit;

	public StandartGlory()
		: base("Fighter")
	{
		m_neutral = new StandartGloryNeutral(GetName() + "_neutral");
		m_neutral.SetTarget(m_targetProvider);
		m_neutral.SetMovePoint(m_movePointProvider);
		AddState(m_neutral);
		m_combat = new StandartGloryCombat(GetName() + "_combat");
		m_combat.SetTarget(m_targetProvider);
		AddState(m_combat);
		FSMWaitState fSMWaitState = new FSMWaitState(GetName() + "_transit_to_normal");
		fSMWaitState.SetTime(0f);
		AddState(fSMWaitState);
		// Two FSMBubbleWinState instances are used. m_bubbleWinState follows combat ending on
		// distance; m_bubbleWaitState follows a fainted or missing target.
		m_bubbleWinState = new FSMBubbleWinState(GetName() + "_bubble_win_state");
		AddState(m_bubbleWinState);
		m_bubbleWaitState = new FSMBubbleWinState(GetName() + "_bubble_wait_state");
		AddState(m_bubbleWaitState);
		// Entered from combat when the target has other opponents and a free character exists. It
		// then returns to m_init so the whole machine starts over.
		FSMLionResetTargetState fSMLionResetTargetState = new FSMLionResetTargetState(GetName() + "_reset_target_state");
		AddState(fSMLionResetTargetState);
		FSMTargetFaintRule fSMTargetFaintRule = new FSMTargetFaintRule(GetName() + "_target_in_faint_rule");
		fSMTargetFaintRule.SetPriority(-1010);
		// The inverted faint rule goes into enterCombatRule. The plain faint rule goes into
		// faintedTargetRule and into the combat-to-neutral transition.
		FSMInvertRule fSMInvertRule = new FSMInvertRule(fSMTargetFaintRule);
		fSMInvertRule.SetPriority(-1005);
		m_changeTargetRule = new FSMChangeTargetRule(GetName() + "_change_target_rule");
		m_changeTargetRule.SetPriority(-1000);
		m_findOpponentRule = new FSMFindOpponentGloryRule(GetName() + "_find_opponent_glory_rule");
		m_findOpponentRule.SetPriority(-950);
		FSMTargetExistRule fSMTargetExistRule = new FSMTargetExistRule(GetName() + "_has_target_rule");
		fSMTargetExistRule.SetPriority(-600);
		FSMInvertRule noTargetRule = new FSMInvertRule(fSMTargetExistRule);
		noTargetRule.SetPriority(-600);
		m_targetHasOtherOpponentRule = new FSMTargetHasOtherOpponnentsRule(GetName() + "_has_other_opponent_rule");
		m_targetHasOtherOpponentRule.SetPriority(-500);
		m_thereIsFreeCharacterRule = new FSMThereIsFreeCharacterRule(GetName() + "_free_character_rule");
		m_thereIsFreeCharacterRule.SetPriority(-450);
		// Unnamed composite of the other-opponents rule and the free-character rule. It guards the
		// move from combat to the lion reset-target state.
		FSMCompositeRule fSMCompositeRule = new FSMCompositeRule();
		fSMCompositeRule.AddRule(m_targetHasOtherOpponentRule);
		fSMCompositeRule.AddRule(m_thereIsFreeCharacterRule);
		fSMCompositeRule.SetPriority(-500);
		m_neutralRule = new FSMDistanceRule(GetName() + "_to_neutral_distance_rule");
		m_neutralRule.SetTo(m_targetProvider);
		m_neutralRule.SetPriority(-500);
		m_combatRule = new FSMDistanceRule(GetName() + "_to_combat_distance_rule");
		m_combatRule.SetTo(m_targetProvider);
		m_combatRule.SetPriority(-500);
		// The m_combatRule instance is shared by enterCombatRule and faintedTargetRule, so any
		// setting applied to it affects both.
		FSMCompositeRule enterCombatRule = new FSMCompositeRule(GetName());
		enterCombatRule.AddRule(fSMTargetExistRule);
		enterCombatRule.AddRule(fSMInvertRule);
		enterCombatRule.AddRule(m_combatRule);
		enterCombatRule.SetPriority(-500);
		m_bubbleWinRule = new FSMBubbleWinRule(GetName() + "_bubble_win_rule");
		m_bubbleWinRule.SetPriority(-100);
		m_waitToWinRule = new FSMWaitRule(GetName() + "_wait_to_win_state");
		// Both wait rules carry priority 15000, far outside the range of every other rule here,
		// which runs from -1010 to -100.
		m_waitToWinRule.SetPriority(15000);
		m_waitOpponentRule = new FSMWaitRule(GetName() + "_wait_opponent_state");
		m_waitOpponentRule.SetPriority(15000);
		FSMPlayerTargetRule fSMPlayerTargetRule = new FSMPlayerTargetRule(GetName() + "_player_target_state");
		fSMPlayerTargetRule.SetPriority(-900);
		// Neutral enters m_bubbleWaitState through this composite of target faint, combat distance
		// and m_waitToWinRule.
		FSMCompositeRule faintedTargetRule = new FSMCompositeRule(GetName());
		faintedTargetRule.AddRule(fSMTargetFaintRule);
		faintedTargetRule.AddRule(m_combatRule);
		faintedTargetRule.AddRule(m_waitToWinRule);
		faintedTargetRule.SetPriority(-960);
		// Composite of no-target and m_waitOpponentRule. It is the second path from neutral into
		// m_bubbleWaitState.
		FSMCompositeRule noTargetWaitRule = new FSMCompositeRule(GetName());
		noTargetWaitRule.AddRule(noTargetRule);
		noTargetWaitRule.AddRule(m_waitOpponentRule);
		noTargetWaitRule.SetPriority(-400);
		AddRuleToState(m_init, m_combat, enterCombatRule);
		AddRuleToState(m_init, m_neutral, m_trueRule);
		AddRuleToState(m_neutral, m_deadState, m_deadRule);
		AddRuleToState(m_neutral, m_trapState, m_trapRule);
		AddRuleToState(m_neutral, m_lionAttackedState, m_lionRule);
		AddRuleToState(m_neutral, m_moveToPointState, m_moveToPointRule);
		AddRuleToState(m_neutral, m_idleState, m_idleRule);
		// Both a target change and the glory opponent search make neutral re-enter itself.
		AddRuleToState(m_neutral, m_neutral, m_changeTargetRule);
		AddRuleToState(m_neutral, m_neutral, m_findOpponentRule);
		AddRuleToState(m_neutral, m_combat, enterCombatRule);
		AddRuleToState(m_neutral, m_bubbleWaitState, faintedTargetRule);
		AddRuleToState(m_neutral, m_bubbleWaitState, noTargetWaitRule);
		AddRuleToState(m_neutral, m_neutral, m_trueRule);
		AddRuleToState(m_combat, m_deadState, m_deadRule);
		AddRuleToState(m_combat, m_trapState, m_trapRule);
		AddRuleToState(m_combat, m_lionAttackedState, m_lionRule);
		AddRuleToState(m_combat, m_moveToPointState, m_moveToPointRule);
		AddRuleToState(m_combat, m_idleState, m_idleRule);
		AddRuleToState(m_combat, m_neutral, m_changeTargetRule);
		AddRuleToState(m_combat, m_neutral, noTargetRule);
		// Leaving combat on distance goes through the zero-length wait state. From there the
		// machine can enter m_bubbleWinState, and otherwise it falls back to neutral.
		AddRuleToState(m_combat, fSMWaitState, m_neutralRule);
		AddRuleToState(m_combat, fSMLionResetTargetState, fSMCompositeRule);
		AddRuleToState(m_combat, m_combat, m_trueRule);
		AddRuleToState(m_combat, m_neutral, fSMTargetFaintRule);
		AddRuleToState(fSMWaitState, m_bubbleWinState, m_bubbleWinRule);
		AddRuleToState(fSMWaitState, m_neutral, m_trueRule);
		// Both bubble states offer the shared death, trap, lion, move-to-point and idle exits and
		// may re-enter combat. Otherwise they return to neutral through m_trueRule.
		AddRuleToState(m_bubbleWinState, m_deadState, m_deadRule);
		AddRuleToState(m_bubbleWinState, m_trapState, m_trapRule);
		AddRuleToState(m_bubbleWinState, m_lionAttackedState, m_lionRule);
		AddRuleToState(m_bubbleWinState, m_moveToPointState, m_moveToPointRule);
		AddRuleToState(m_bubbleWinState, m_idleState, m_idleRule);
		AddRuleToState(m_bubbleWinState, m_combat, enterCombatRule);
		AddRuleToState(m_bubbleWinState, m_neutral, m_trueRule);
		AddRuleToState(m_bubbleWaitState, m_deadState, m_deadRule);
		AddRuleToState(m_bubbleWaitState, m_trapState, m_trapRule);
		AddRuleToState(m_bubbleWaitState, m_lionAttackedState, m_lionRule);
		AddRuleToState(m_bubbleWaitState, m_moveToPointState, m_moveToPointRule);
		AddRuleToState(m_bubbleWaitState, m_idleState, m_idleRule);
		AddRuleToState(m_bubbleWaitState, m_combat, enterCombatRule);
		AddRuleToState(m_bubbleWaitState, m_neutral, m_trueRule);
		AddRuleToState(fSMLionResetTargetState, m_init, m_trueRule);
	}

	public override void OnStateStarted()
	{
		base.OnStateStarted();
		// Each start adds one subscription. OnStateFinished removes both before base cleanup.
		GetCallback().GetChar().EventCharacterPunch += OnCharacterPunch;
		GetCallback().GetChar().EventCharacterPunched += OnCharacterPunched;
	}

	public override void OnStateFinished()
	{
		GetCallback().GetChar().EventCharacterPunch -= OnCharacterPunch;
		GetCallback().GetChar().EventCharacterPunched -= OnCharacterPunched;
		base.OnStateFinished();
	}

	public override void Reset()
	{
		// Resets only the currently active child state.
		GetActive().Reset();
	}

	/// <summary>
	/// Shows a kick bubble when this character lands a special punch on the player.
	/// </summary>
	public void OnCharacterPunch(Character current, Character target, Punchable.PunchInfo sendPunchInfo)
	{
		if (!target.IsPlayer())
		{
			return;
		}
		if (!sendPunchInfo.IsSpecial())
		{
			return;
		}
		// Float Random.Range includes both ends, so the roll passes whenever it is at most
		// m_chance (at most 0.5 by default).
		if (UnityEngine.Random.Range(0f, 1f) <= m_bubbleOnKick.m_chance)
		{
			// Integer Random.Range excludes its maximum, so with four names the index is 0 to 3.
			int bubbleIndex = UnityEngine.Random.Range(0, m_bubbleOnKick.m_bubbles.Length);
			int effectId = SingletonGameObject<EffectManager>.Instance.GetEffectId(m_bubbleOnKick.m_bubbles[bubbleIndex]);
			SingletonGameObject<EffectManager>.Instance.PlayEffect(effectId, GetCallback().GetChar().GetTransform(), m_bubbleOnKick.m_offset, Quaternion.identity, false, false);
		}
	}

	/// <summary>
	/// Shows a hit bubble when the player lands a special punch on this character while it is still
	/// alive. The friendly machine tests the opposite and reacts only to non-player attackers.
	/// </summary>
	public void OnCharacterPunched(Character current, Character attacker, Punchable.PunchInfo sendPunchInfo)
	{
		if (!attacker.IsPlayer())
		{
			return;
		}
		if (current.GetHealth().IsDead())
		{
			return;
		}
		if (!sendPunchInfo.IsSpecial())
		{
			return;
		}
		if (UnityEngine.Random.Range(0f, 1f) <= m_bubbleOnHit.m_chance)
		{
			int bubbleIndex = UnityEngine.Random.Range(0, m_bubbleOnHit.m_bubbles.Length);
			int effectId = SingletonGameObject<EffectManager>.Instance.GetEffectId(m_bubbleOnHit.m_bubbles[bubbleIndex]);
			SingletonGameObject<EffectManager>.Instance.PlayEffect(effectId, GetCallback().GetChar().GetTransform(), m_bubbleOnHit.m_offset, Quaternion.identity, false, false);
		}
	}
}
