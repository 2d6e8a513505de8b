/*
 * Builds a friendly character's AI as a state machine that moves between a neutral sub-machine and
 * a combat sub-machine. The death, trap, lion, move-to-point and idle states inherited from Common
 * can take over from either one. The constructor creates every state and rule and wires all the
 * transitions. Both sub-machines and both distance rules are given the same m_targetProvider, so
 * they all read one target. Punch events are hooked only between OnStateStarted and
 * OnStateFinished, and the two handlers may show a speech-bubble effect above the character.
 */
using System;
using UnityEngine;

[Serializable]
public class StandartFriendly : Common
{
	[Serializable]
	private class Bubble
	{
		public string[] m_bubbles;

		public float m_chance = 0.5f;

		public Vector3 m_offset = new Vector3(0f, 2f, 0f);
	}

	[SerializeField]
	private StandartFriendlyNeutral m_neutral;

	[SerializeField]
	private FSMDistanceRule m_neutralRule;

	[SerializeField]
	private StandartFriendlyCombat m_combat;

	[SerializeField]
	private FSMFindOpponentRule m_findOpponentRule;

	[SerializeField]
	private FSMDistanceRule m_combatRule;

	[SerializeField]
	private FSMFriendlyChangeTargetRule m_changeTargetRule;

	[SerializeField]
	private Bubble m_bubbleOnKick;

	[SerializeField]
	private Bubble m_bubbleOnHit;

	public StandartFriendly()
		: base("Friendly")
	{
		m_neutral = new StandartFriendlyNeutral(GetName() + "_neutral");
		m_neutral.SetTarget(m_targetProvider);
		m_neutral.SetMovePoint(m_movePointProvider);
		AddState(m_neutral);
		m_combat = new StandartFriendlyCombat(GetName() + "_combat");
		m_combat.SetTarget(m_targetProvider);
		AddState(m_combat);
		// A zero-length wait that combat enters on m_neutralRule. It then returns to neutral
		// through m_trueRule.
		FSMWaitState fSMWaitState = new FSMWaitState(GetName() + "_transit_to_normal");
		fSMWaitState.SetTime(0f);
		AddState(fSMWaitState);
		m_changeTargetRule = new FSMFriendlyChangeTargetRule(GetName() + "_friendly_change_target_rule");
		m_changeTargetRule.SetPriority(-1000);
		FSMTargetExistRule fSMTargetExistRule = new FSMTargetExistRule(GetName() + "_has_target_rule");
		fSMTargetExistRule.SetPriority(-600);
		FSMPlayerTargetRule fSMPlayerTargetRule = new FSMPlayerTargetRule(GetName() + "_is_player_target_rule");
		fSMPlayerTargetRule.SetPriority(-555);
		FSMInvertRule fSMInvertRule = new FSMInvertRule(fSMPlayerTargetRule);
		fSMInvertRule.SetPriority(-555);
		m_findOpponentRule = new FSMFindOpponentRule(GetName() + "_find_opponent_rule");
		m_findOpponentRule.SetPriority(-605);
		FSMInvertRule noTargetRule = new FSMInvertRule(fSMTargetExistRule);
		noTargetRule.SetPriority(-600);
		m_neutralRule = new FSMDistanceRule(GetName() + "_to_neutral_distance_rule");
		m_neutralRule.SetTo(m_targetProvider);
		m_neutralRule.SetPriority(-500);
		m_combatRule = new FSMDistanceRule(GetName() + "_to_combat_distance_rule");
		m_combatRule.SetTo(m_targetProvider);
		m_combatRule.SetPriority(-500);
		// Entry into combat combines four rules: find opponent, target exists, target is not the
		// player, and combat distance. The same instance guards both init-to-combat and
		// neutral-to-combat.
		FSMCompositeRule fSMCompositeRule = new FSMCompositeRule(GetName());
		fSMCompositeRule.AddRule(m_findOpponentRule);
		fSMCompositeRule.AddRule(fSMTargetExistRule);
		fSMCompositeRule.AddRule(fSMInvertRule);
		fSMCompositeRule.AddRule(m_combatRule);
		fSMCompositeRule.SetPriority(-500);
		AddRuleToState(m_init, m_combat, fSMCompositeRule);
		AddRuleToState(m_init, m_neutral, m_trueRule);
		AddRuleToState(m_neutral, m_deadState, m_deadRule);
		AddRuleToState(m_neutral, m_trapState, m_trapRule);
		AddRuleToState(m_neutral, m_lionAttackedState, m_lionRule);
		AddRuleToState(m_neutral, m_moveToPointState, m_moveToPointRule);
		AddRuleToState(m_neutral, m_idleState, m_idleRule);
		// A target change makes neutral re-enter itself. In combat, the same rule or the lack of a
		// target sends the machine back to neutral.
		AddRuleToState(m_neutral, m_neutral, m_changeTargetRule);
		AddRuleToState(m_neutral, m_combat, fSMCompositeRule);
		AddRuleToState(m_neutral, m_neutral, m_trueRule);
		AddRuleToState(m_combat, m_deadState, m_deadRule);
		AddRuleToState(m_combat, m_trapState, m_trapRule);
		AddRuleToState(m_combat, m_lionAttackedState, m_lionRule);
		AddRuleToState(m_combat, m_moveToPointState, m_moveToPointRule);
		AddRuleToState(m_combat, m_idleState, m_idleRule);
		AddRuleToState(m_combat, m_neutral, m_changeTargetRule);
		AddRuleToState(m_combat, m_neutral, noTargetRule);
		AddRuleToState(m_combat, fSMWaitState, m_neutralRule);
		AddRuleToState(m_combat, m_combat, m_trueRule);
		AddRuleToState(fSMWaitState, m_neutral, m_trueRule);
	}

	public override void OnStateStarted()
	{
		base.OnStateStarted();
		// Each start adds one subscription. A second start without OnStateFinished in between
		// would make every punch raise the handlers twice.
		GetCallback().GetChar().EventCharacterPunch += OnCharacterPunch;
		GetCallback().GetChar().EventCharacterPunched += OnCharacterPunched;
	}

	public override void OnStateFinished()
	{
		// The handlers are removed before base.OnStateFinished, which is the reverse of the start
		// order.
		GetCallback().GetChar().EventCharacterPunch -= OnCharacterPunch;
		GetCallback().GetChar().EventCharacterPunched -= OnCharacterPunched;
		base.OnStateFinished();
	}

	public override void Reset()
	{
		// Resets only the currently active child state, not the whole machine.
		GetActive().Reset();
	}

	/// <summary>
	/// Raised when this character punches someone. A kick bubble is considered only when the target
	/// is the player and the punch is special.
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
		// Float Random.Range includes both ends. With the default m_chance of 0.5, a roll of
		// exactly 0.5 still shows a bubble, and a chance of 1 or more always does.
		if (UnityEngine.Random.Range(0f, 1f) <= m_bubbleOnKick.m_chance)
		{
			// Integer Random.Range excludes its upper bound, so with three names the index is 0, 1
			// or 2.
			int bubbleIndex = UnityEngine.Random.Range(0, m_bubbleOnKick.m_bubbles.Length);
			int effectId = SingletonGameObject<EffectManager>.Instance.GetEffectId(m_bubbleOnKick.m_bubbles[bubbleIndex]);
			// The effect is placed relative to the character's transform at m_offset, which is two
			// units up by default.
			SingletonGameObject<EffectManager>.Instance.PlayEffect(effectId, GetCallback().GetChar().GetTransform(), m_bubbleOnKick.m_offset, Quaternion.identity, false, false);
		}
	}

	/// <summary>
	/// Raised when this character is hit. A hit bubble is considered only for a special punch from
	/// a non-player attacker while this character is still alive.
	/// </summary>
	public void OnCharacterPunched(Character current, Character attacker, Punchable.PunchInfo sendPunchInfo)
	{
		if (attacker.IsPlayer())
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
