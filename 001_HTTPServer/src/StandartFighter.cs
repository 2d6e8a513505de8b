/*
 * Builds the fighter's top-level machine: neutral and combat sub-machines sharing Common's target
 * provider, plus a zero-time transit state and a win-bubble state on the way out of combat. Combat
 * is entered when the target exists and the combat distance rule holds. It is left straight to
 * neutral on a target change or a lost target, or through the transit when the neutral distance
 * rule holds; from the transit, the win-bubble rule can lead to the bubble state before neutral.
 * OnStateStarted subscribes to the character's punch events and OnStateFinished removes those
 * subscriptions. While subscribed, the handlers may play a random bubble effect on special punches
 * that involve the player.
 */
using UnityEngine;

[System.Serializable]
public class StandartFighter : Common
{
    /// <summary>
    /// Serialized settings for one kind of bubble: effect names picked at random, the chance of
    /// playing at all, and an offset from the character's transform.
    /// </summary>
    [System.Serializable]
    private class Bubble
    {
        public string[] m_bubbles;
        /// <summary>
        /// Compared against a float Random.Range(0, 1) roll with &lt;=. Because the float roll
        /// includes both ends, a chance of 1 always plays and a chance of 0 plays only on a roll of
        /// exactly 0.
        /// </summary>
        public float m_chance = 0.5f;
        public Vector3 m_offset = new Vector3(0.0f, 2.0f, 0.0f);
    }

    [SerializeField]
    private StandartFighterNeutral m_neutral;
    [SerializeField]
    private FSMDistanceRule m_neutralRule;

    [SerializeField]
    private StandartFighterCombat m_combat;
    [SerializeField]
    private FSMDistanceRule m_combatRule;

    [SerializeField]
    private FSMChangeTargetRule m_changeTargetRule;

    [SerializeField]
    private FSMBubbleWinState m_bubbleWinState;
    [SerializeField]
    private FSMBubbleWinRule m_bubbleWinRule;

    [SerializeField]
    private Bubble m_bubbleOnKick;
    [SerializeField]
    private Bubble m_bubbleOnHit;

    public StandartFighter()
        : base("Fighter")
    {
        m_neutral = new StandartFighterNeutral(GetName() + "_neutral");
        m_neutral.SetTarget(m_targetProvider);
        m_neutral.SetMovePoint(m_movePointProvider);
        AddState(m_neutral);

        m_combat = new StandartFighterCombat(GetName() + "_combat");
        m_combat.SetTarget(m_targetProvider);
        AddState(m_combat);

        // A zero-time wait placed between combat and neutral, so the win-bubble rule is checked on
        // the way out of combat.
        FSMWaitState transitToNormalState = new FSMWaitState(GetName() + "_transit_to_normal");
        transitToNormalState.SetTime(0.0f);
        AddState(transitToNormalState);

        m_bubbleWinState = new FSMBubbleWinState(GetName() + "_bubble_win_state");
        AddState(m_bubbleWinState);

        m_changeTargetRule = new FSMChangeTargetRule(GetName() + "_change_target_rule");
        m_changeTargetRule.SetPriority(-1000);

        FSMTargetExistRule hasTargetRule = new FSMTargetExistRule(GetName() + "_has_target_rule");
        hasTargetRule.SetPriority(-600);
        FSMInvertRule invertTargetExistRule = new FSMInvertRule(hasTargetRule);
        invertTargetExistRule.SetPriority(-600);

        m_neutralRule = new FSMDistanceRule(GetName() + "_to_neutral_distance_rule");
        m_neutralRule.SetTo(m_targetProvider);
        m_neutralRule.SetPriority(-500);

        m_combatRule = new FSMDistanceRule(GetName() + "_to_combat_distance_rule");
        m_combatRule.SetTo(m_targetProvider);
        m_combatRule.SetPriority(-500);

        // Combines the target-exists check and the combat distance rule with the composite's
        // default operation. It is reused for the initial entry, entry from neutral and re-entry
        // from the win-bubble state.
        FSMCompositeRule distanceAndTargetExistRule = new FSMCompositeRule(GetName());
        distanceAndTargetExistRule.AddRule(hasTargetRule);
        distanceAndTargetExistRule.AddRule(m_combatRule);
        distanceAndTargetExistRule.SetPriority(-500);

        m_bubbleWinRule = new FSMBubbleWinRule(GetName() + "_bubble_win_rule");
        m_bubbleWinRule.SetPriority(-100);

        AddRuleToState(m_init, m_combat, distanceAndTargetExistRule);
        AddRuleToState(m_init, m_neutral, m_trueRule);

        AddRuleToState(m_neutral, m_deadState, m_deadRule);
        AddRuleToState(m_neutral, m_trapState, m_trapRule);
        AddRuleToState(m_neutral, m_lionAttackedState, m_lionRule);
        AddRuleToState(m_neutral, m_moveToPointState, m_moveToPointRule);
        AddRuleToState(m_neutral, m_idleState, m_idleRule);

        AddRuleToState(m_neutral, m_neutral, m_changeTargetRule);
        AddRuleToState(m_neutral, m_combat, distanceAndTargetExistRule);
        AddRuleToState(m_neutral, m_neutral, m_trueRule);

        AddRuleToState(m_combat, m_deadState, m_deadRule);
        AddRuleToState(m_combat, m_trapState, m_trapRule);
        AddRuleToState(m_combat, m_lionAttackedState, m_lionRule);
        AddRuleToState(m_combat, m_moveToPointState, m_moveToPointRule);
        AddRuleToState(m_combat, m_idleState, m_idleRule);

        AddRuleToState(m_combat, m_neutral, m_changeTargetRule);
        AddRuleToState(m_combat, m_neutral, invertTargetExistRule);
        // Leaving combat by distance goes through the transit state, not straight to neutral as
        // the other two exits do.
        AddRuleToState(m_combat, transitToNormalState, m_neutralRule);
        AddRuleToState(m_combat, m_combat, m_trueRule);

        AddRuleToState(transitToNormalState, m_bubbleWinState, m_bubbleWinRule);
        AddRuleToState(transitToNormalState, m_neutral, m_trueRule);

        AddRuleToState(m_bubbleWinState, m_deadState, m_deadRule);
        AddRuleToState(m_bubbleWinState, m_trapState, m_trapRule);
        AddRuleToState(m_bubbleWinState, m_lionAttackedState, m_lionRule);
        AddRuleToState(m_bubbleWinState, m_moveToPointState, m_moveToPointRule);
        AddRuleToState(m_bubbleWinState, m_idleState, m_idleRule);

        // The win-bubble state can return straight to combat when the entry conditions hold again;
        // otherwise it goes to neutral.
        AddRuleToState(m_bubbleWinState, m_combat, distanceAndTargetExistRule);

        AddRuleToState(m_bubbleWinState, m_neutral, m_trueRule);
    }

    public override void OnStateStarted()
    {
        base.OnStateStarted();
        GetCallback().GetChar().EventCharacterPunch += OnCharacterPunch;
        GetCallback().GetChar().EventCharacterPunched += OnCharacterPunched;
    }

    /// <summary>
    /// Unsubscribes before the base finish, mirroring the subscription made after the base start.
    /// </summary>
    public override void OnStateFinished()
    {
        GetCallback().GetChar().EventCharacterPunch -= OnCharacterPunch;
        GetCallback().GetChar().EventCharacterPunched -= OnCharacterPunched;
        base.OnStateFinished();
    }

    /// <summary>
    /// Resets only the currently active sub-state and does not call the base Reset.
    /// </summary>
    public override void Reset()
    {
        GetActive().Reset();
    }

    /// <summary>
    /// Handles this fighter's own punches. It plays a kick bubble only when the target is the
    /// player and the punch is special. For example, with m_chance 0.5 and three names, a roll of
    /// 0.3 plays, and the index is drawn from 0 to 2 because the int Random.Range excludes its
    /// upper bound.
    /// </summary>
    public void OnCharacterPunch(Character current, Character target, Punchable.PunchInfo sendPunchInfo)
    {
        if (target.IsPlayer() == false)
        {
            return;
        }
        if (sendPunchInfo.IsSpecial() == false)
        {
            return;
        }
        if (UnityEngine.Random.Range(0.0f, 1.0f) <= m_bubbleOnKick.m_chance)
        {
            int bubbleIndex = UnityEngine.Random.Range(0, m_bubbleOnKick.m_bubbles.Length);
            int bubbleEffectId = SingletonGameObject<EffectManager>.Instance.GetEffectId(m_bubbleOnKick.m_bubbles[bubbleIndex]);
            SingletonGameObject<EffectManager>.Instance.PlayEffect(bubbleEffectId, GetCallback().GetChar().GetTransform(), m_bubbleOnKick.m_offset, Quaternion.identity);
        }
    }

    /// <summary>
    /// Handles punches received by current. It returns early unless the attacker is the player,
    /// current is not dead and the punch is special, and then rolls against m_bubbleOnHit in the
    /// same way as the kick handler.
    /// </summary>
    public void OnCharacterPunched(Character current, Character attacker, Punchable.PunchInfo sendPunchInfo)
    {
        if (attacker.IsPlayer() == false)
        {
            return;
        }
        if (current.GetHealth().IsDead() == true)
        {
            return;
        }
        if (sendPunchInfo.IsSpecial() == false)
        {
            return;
        }
        if (UnityEngine.Random.Range(0.0f, 1.0f) <= m_bubbleOnHit.m_chance)
        {
            int bubbleIndex = UnityEngine.Random.Range(0, m_bubbleOnHit.m_bubbles.Length);
            int bubbleEffectId = SingletonGameObject<EffectManager>.Instance.GetEffectId(m_bubbleOnHit.m_bubbles[bubbleIndex]);
            SingletonGameObject<EffectManager>.Instance.PlayEffect(bubbleEffectId, GetCallback().GetChar().GetTransform(), m_bubbleOnHit.m_offset, Quaternion.identity);
        }
    }
}
