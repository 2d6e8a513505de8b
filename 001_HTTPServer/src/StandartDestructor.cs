/*
 * Builds the destructor's top-level machine: a neutral sub-machine that seeks a target cutter, a
 * cutter combat sub-machine and a player combat sub-machine, all sharing Common's target provider.
 * Neutral and init enter cutter combat through toCombat, which combines a cutter-target check, the
 * combat distance rule and a cutter-enabled check. Cutter combat returns to neutral on a target
 * change, on a lost cutter target, when the neutral distance rule holds, or when the cutter is in
 * none of its enabled states. The player-damage rule, checked from both neutral and cutter combat,
 * switches to player combat, which goes back to neutral when the player is out of the cutter or
 * the target changes.
 */
using UnityEngine;

[System.Serializable]
public class StandartDestructor : Common
{
    [SerializeField]
    private StandartDestructorNeutral m_neutral;
    [SerializeField]
    private FSMDistanceRule m_neutralRule;

    [SerializeField]
    private StandartDestructorCombat m_combat;
    [SerializeField]
    private FSMDistanceRule m_combatRule;

    [SerializeField]
    private StandartFighterCombat m_playerCombat;
    [SerializeField]
    private FSMPlayerDoDamageRule m_playerDoDamageRule;

    private FSMChangeCutterTargetRule m_changeTargetRule;

    public StandartDestructor()
        : base("Destructor")
    {
        m_neutral = new StandartDestructorNeutral(GetName() + "_neutral");
        m_neutral.SetTarget(m_targetProvider);
        m_neutral.SetMovePoint(m_movePointProvider);
        AddState(m_neutral);

        m_combat = new StandartDestructorCombat(GetName() + "_cutter_combat");
        m_combat.SetTarget(m_targetProvider);
        AddState(m_combat);

        m_playerCombat = new StandartFighterCombat(GetName() + "_player_combat");
        m_playerCombat.SetTarget(m_targetProvider);
        AddState(m_playerCombat);

        FSMTargetCutterExistRule cutterTargetExistRule = new FSMTargetCutterExistRule(GetName() + "_has_cutter_target_rule");
        cutterTargetExistRule.SetPriority(-900);
        FSMInvertRule invertCutterTargetExistRule = new FSMInvertRule(cutterTargetExistRule);
        invertCutterTargetExistRule.SetPriority(-900);

        m_changeTargetRule = new FSMChangeCutterTargetRule(GetName() + "_change_target_rule");
        m_changeTargetRule.SetPriority(-1000);

        // A separate instance from m_combatRule, although both are bound to the same target. This
        // one decides the exit from cutter combat, and m_combatRule decides the entry.
        m_neutralRule = new FSMDistanceRule(GetName() + "_neutral_rule");
        m_neutralRule.SetTo(m_targetProvider);
        m_neutralRule.SetPriority(-500);

        m_combatRule = new FSMDistanceRule(GetName() + "_combat_rule");
        m_combatRule.SetTo(m_targetProvider);
        m_combatRule.SetPriority(-500);

        FSMCutterStateRule cutterActiveRule = new FSMCutterStateRule(GetName() + "_cutter_active_rule", Cutter.StatueStates.StatueUp);
        cutterActiveRule.SetPriority(-800);
        FSMCutterStateRule cutterOnRule = new FSMCutterStateRule(GetName() + "_cutter_move_up_rule", Cutter.StatueStates.StatueMoveUp);
        cutterOnRule.SetPriority(-800);
        FSMCutterStateRule cuterDisableRule = new FSMCutterStateRule(GetName() + "_cutter_move_down_rule", Cutter.StatueStates.StatueMoveDown);
        cuterDisableRule.SetPriority(-800);

        // OR composite: true while the cutter is up, moving up or moving down. For example, a
        // cutter in StatueMoveDown still counts as enabled here.
        FSMCompositeRule cutterEnabledRule = new FSMCompositeRule(GetName() + "_cutter_enabled");
        cutterEnabledRule.SetOperation(FSMCompositeRule.Operation.Operation_OR);
        cutterEnabledRule.AddRule(cutterActiveRule);
        cutterEnabledRule.AddRule(cutterOnRule);
        cutterEnabledRule.AddRule(cuterDisableRule);
        cutterEnabledRule.SetPriority(-800);

        // No SetOperation is called, unlike cutterEnabledRule, so this composite uses
        // FSMCompositeRule's default operation over its three rules.
        FSMCompositeRule toCombat = new FSMCompositeRule(GetName());
        toCombat.AddRule(cutterTargetExistRule);
        toCombat.AddRule(m_combatRule);
        toCombat.AddRule(cutterEnabledRule);
        toCombat.SetPriority(-500);



        // -1100 is the most negative priority set in this constructor, below the -1000 of the
        // target-change rule.
        m_playerDoDamageRule = new FSMPlayerDoDamageRule(GetName() + "_player_do_damage_rule");
        m_playerDoDamageRule.SetPriority(-1100);

        FSMPlayerOutOfCutterRule playerOutOfCutter = new FSMPlayerOutOfCutterRule(GetName() + "_player_out_of_cutter_rule");
        playerOutOfCutter.SetPriority(-1000);

        // True once the cutter is in none of the three states above, which stops cutter combat.
        FSMInvertRule combatStopRule = new FSMInvertRule(cutterEnabledRule);
        combatStopRule.SetPriority(-800);


        // m_init tries cutter combat first and otherwise goes to neutral.
        AddRuleToState(m_init, m_combat, toCombat);
        AddRuleToState(m_init, m_neutral, m_trueRule);

        AddRuleToState(m_neutral, m_deadState, m_deadRule);
        AddRuleToState(m_neutral, m_trapState, m_trapRule);
        AddRuleToState(m_neutral, m_lionAttackedState, m_lionRule);
        AddRuleToState(m_neutral, m_moveToPointState, m_moveToPointRule);
        AddRuleToState(m_neutral, m_idleState, m_idleRule);

        AddRuleToState(m_neutral, m_neutral, m_changeTargetRule);
        AddRuleToState(m_neutral, m_combat, toCombat);
        AddRuleToState(m_neutral, m_playerCombat, m_playerDoDamageRule);
        AddRuleToState(m_neutral, m_neutral, m_trueRule);

        AddRuleToState(m_combat, m_deadState, m_deadRule);
        AddRuleToState(m_combat, m_trapState, m_trapRule);
        AddRuleToState(m_combat, m_lionAttackedState, m_lionRule);
        AddRuleToState(m_combat, m_moveToPointState, m_moveToPointRule);
        AddRuleToState(m_combat, m_idleState, m_idleRule);

        AddRuleToState(m_combat, m_neutral, m_changeTargetRule);
        // Four independent exits lead from cutter combat back to neutral.
        AddRuleToState(m_combat, m_neutral, invertCutterTargetExistRule);
        AddRuleToState(m_combat, m_neutral, m_neutralRule);
        AddRuleToState(m_combat, m_neutral, combatStopRule);
        AddRuleToState(m_combat, m_playerCombat, m_playerDoDamageRule);
        AddRuleToState(m_combat, m_combat, m_trueRule);

        AddRuleToState(m_playerCombat, m_deadState, m_deadRule);
        AddRuleToState(m_playerCombat, m_trapState, m_trapRule);
        AddRuleToState(m_playerCombat, m_lionAttackedState, m_lionRule);
        AddRuleToState(m_playerCombat, m_moveToPointState, m_moveToPointRule);
        AddRuleToState(m_playerCombat, m_idleState, m_idleRule);

        // None of player combat's registered transitions lead to cutter combat. It passes through
        // neutral first, where toCombat is checked again.
        AddRuleToState(m_playerCombat, m_neutral, playerOutOfCutter);
        AddRuleToState(m_playerCombat, m_neutral, m_changeTargetRule);
        AddRuleToState(m_playerCombat, m_playerCombat, m_trueRule);
    }
}
