/*
 * Builds the defender's top-level state machine on top of Common. It has a neutral sub-machine
 * that guards a cutter and a fighter combat sub-machine, both fed from the target provider
 * inherited from Common. The constructor gives both states the same dead, trap, lion,
 * move-to-point and idle exits, and links neutral and combat through a player-near-cutter check, a
 * lock check and a target check. SetDefendedCutter only changes what m_defendCutterProvider points
 * at, and the neutral state already holds that provider, so the guarded cutter can change after
 * construction.
 */
using UnityEngine;

[System.Serializable]
public class StandartDefender : Common
{
    /// <summary>
    /// Created once here and handed to the neutral state. SetDefendedCutter retargets this same
    /// instance instead of replacing it, so the neutral state sees each new cutter.
    /// </summary>
    protected MoveTargetProvider m_defendCutterProvider;

    private FSMChangeDefendedCutterRule m_changeCutterRule;

    [SerializeField]
    private StandartDefenderNeutral m_neutral;

    private FSMPlayerNearCutterRule m_combatRule;

    [SerializeField]
    private StandartFighterCombat m_combat;

    public StandartDefender() : base("Defender")
    {
        m_defendCutterProvider = new MoveTargetProvider();

        m_neutral = new StandartDefenderNeutral(GetName() + "_neutral");
        m_neutral.SetTarget(m_targetProvider);
        m_neutral.SetMovePoint(m_movePointProvider);
        m_neutral.SetDefendCutter(m_defendCutterProvider);
        AddState(m_neutral);

        m_combat = new StandartFighterCombat(GetName() + "_combat");
        m_combat.SetTarget(m_targetProvider);
        AddState(m_combat);

        m_changeCutterRule = new FSMChangeDefendedCutterRule(GetName() + "_change_defended_cutter");
        // -5000 is the most negative priority set in this file, well below the -1000 of the combat
        // rule.
        m_changeCutterRule.SetPriority(-5000);

        m_combatRule = new FSMPlayerNearCutterRule(GetName() + "_player_near_cutter_rule");
        m_combatRule.SetPriority(-1000);

        // Inverse of the player-near-cutter check. It is used only inside the composite below,
        // together with the inverted lock check.
        FSMInvertRule combatStopRule = new FSMInvertRule(m_combatRule);
        combatStopRule.SetPriority(-900);

        FSMTargetExistRule defenderTargetExistRule = new FSMTargetExistRule(GetName() + "_target_exist_rule");
        defenderTargetExistRule.SetPriority(-950);

        // The inverse shares its source's priority of -950. Only the inverse is registered, as an
        // exit from combat; the source rule is never added to a state directly.
        FSMInvertRule invertTargetExistRule = new FSMInvertRule(defenderTargetExistRule);
        invertTargetExistRule.SetPriority(-950);

        FSMPlayerLockRule playerLockRule = new FSMPlayerLockRule(GetName() + "_player_lock_rule");
        playerLockRule.SetPriority(-900);

        FSMInvertRule lockStoptRule = new FSMInvertRule(playerLockRule);
        lockStoptRule.SetPriority(-900);

        // No SetOperation is called, so this composite combines its two inverted rules with
        // FSMCompositeRule's default operation.
        FSMCompositeRule combatStopRuleForNeutral = new FSMCompositeRule(GetName());
        combatStopRuleForNeutral.AddRule(combatStopRule);
        combatStopRuleForNeutral.AddRule(lockStoptRule);
        combatStopRuleForNeutral.SetPriority(-900);

        AddRuleToState(m_init, m_neutral, m_trueRule);
        AddRuleToState(m_neutral, m_deadState, m_deadRule);
        AddRuleToState(m_neutral, m_trapState, m_trapRule);
        AddRuleToState(m_neutral, m_lionAttackedState, m_lionRule);
        AddRuleToState(m_neutral, m_moveToPointState, m_moveToPointRule);
        AddRuleToState(m_neutral, m_idleState, m_idleRule);

        // A self-transition on m_neutral, taken when the defended cutter changes.
        AddRuleToState(m_neutral, m_neutral, m_changeCutterRule);
        AddRuleToState(m_neutral, m_combat, m_combatRule);
        AddRuleToState(m_neutral, m_neutral, m_trueRule);

        AddRuleToState(m_combat, m_deadState, m_deadRule);
        AddRuleToState(m_combat, m_trapState, m_trapRule);
        AddRuleToState(m_combat, m_lionAttackedState, m_lionRule);
        AddRuleToState(m_combat, m_moveToPointState, m_moveToPointRule);
        AddRuleToState(m_combat, m_idleState, m_idleRule);

        // Combat has two separate ways back to neutral: the composite stop condition, or the
        // target no longer existing.
        AddRuleToState(m_combat, m_neutral, combatStopRuleForNeutral);
        AddRuleToState(m_combat, m_neutral, invertTargetExistRule);

        AddRuleToState(m_combat, m_combat, m_trueRule);
    }

    public void SetDefendedCutter(GameObject target)
    {
        m_defendCutterProvider.SetTarget(target);
    }
}
