/*
 * Neutral behaviour for the defender. If a defended cutter exists, it passes through a transit
 * state and walks toward the cutter when the distance rule holds; otherwise it alternates between
 * a timed wait and patrolling. Weapon and trap-button transitions from NeutralCommon can interrupt
 * the approach, the patrol or the wait. SetDefendCutter is the only place where the approach state
 * and the distance rule receive their target, so it must run before the machine does;
 * StandartDefender calls it in its constructor.
 */
using UnityEngine;

[System.Serializable]
public class StandartDefenderNeutral : NeutralCommon
{
    private FSMWaitState m_cutterTransit;

    [SerializeField]
    private FSMNavMeshMoveState m_moveToDefendedCutterState;

    [SerializeField]
    private FSMDefendedCutterExistRule m_defendCutterExistRule;

    [SerializeField]
    private FSMDistanceRule m_cutterDistanceRule;

    [SerializeField]
    private FSMDefenderPatrolState m_patrolState;

    [SerializeField]
    private FSMMinMaxTimerRule m_patrolWaitRule;

    private FSMWaitState m_patrolWaitState;

    /// <summary>
    /// Leaves every field at its default. The states and rules exist only after the named
    /// constructor runs.
    /// </summary>
    public StandartDefenderNeutral()
    {

    }

    public StandartDefenderNeutral(string name) : base(name)
    {
        m_cutterTransit = new FSMWaitState(GetName() + "_cutter_transit");
        m_cutterTransit.SetTime(-1.0f);
        AddState(m_cutterTransit);

        m_moveToDefendedCutterState = new FSMNavMeshMoveState(GetName() + "_move_to_defended_cutter_state");
        AddState(m_moveToDefendedCutterState);

        m_patrolState = new FSMDefenderPatrolState(GetName() + "_patrol_state");
        AddState(m_patrolState);

        m_patrolWaitState = new FSMWaitState(GetName() + "_patrol_wait_state");
        AddState(m_patrolWaitState);

        m_defendCutterExistRule = new FSMDefendedCutterExistRule(GetName() + "_defended_cutter_exist_rule");
        m_defendCutterExistRule.SetPriority(-1000);

        m_cutterDistanceRule = new FSMDistanceRule(GetName() + "_defended_cutter_distance_rule");
        m_cutterDistanceRule.SetPriority(-1000);
        // The same distance rule is used in both directions. When it is true, transit walks toward
        // the cutter; its inverted copy switches the approach over to patrolling.
        FSMInvertRule invertCutterDistanceRule = new FSMInvertRule(m_cutterDistanceRule);
        invertCutterDistanceRule.SetPriority(-1000);

        m_patrolWaitRule = new FSMMinMaxTimerRule(GetName() + "_stand_timer_rule");
        m_patrolWaitRule.SetPriority(-1000);

        // This is the only transition out of m_init registered in this file, so without a defended
        // cutter any exit from m_init comes from the base class.
        AddRuleToState(m_init, m_cutterTransit, m_defendCutterExistRule);

        AddRuleToState(m_cutterTransit, m_moveToDefendedCutterState, m_cutterDistanceRule);
        // If the distance rule is false, transit falls through to the patrol wait instead of
        // approaching.
        AddRuleToState(m_cutterTransit, m_patrolWaitState, m_trueRule);

        AddRuleToState(m_moveToDefendedCutterState, m_pressTrapButtonState, m_pressTrapButtonRule);
        AddRuleToState(m_moveToDefendedCutterState, m_takeWeaponState, m_takeWeaponRule);
        AddRuleToState(m_moveToDefendedCutterState, m_patrolState, invertCutterDistanceRule);
        AddRuleToState(m_moveToDefendedCutterState, m_moveToDefendedCutterState, m_trueRule);

        AddRuleToState(m_patrolState, m_moveToWeaponState, m_findWeaponRule);
        AddRuleToState(m_patrolState, m_moveToTrapButtonState, m_findTrapButtonRule);
        // Apart from the pickup transitions, patrol has only the true rule, which leads back to
        // waiting.
        AddRuleToState(m_patrolState, m_patrolWaitState, m_trueRule);

        AddRuleToState(m_patrolWaitState, m_moveToWeaponState, m_findWeaponRule);
        AddRuleToState(m_patrolWaitState, m_moveToTrapButtonState, m_findTrapButtonRule);
        // Only the min/max timer rule moves the wait back into patrol; otherwise the wait keeps
        // its own self-transition.
        AddRuleToState(m_patrolWaitState, m_patrolState, m_patrolWaitRule);
        AddRuleToState(m_patrolWaitState, m_patrolWaitState, m_trueRule);
    }

    /// <summary>
    /// The approach state and the distance rule share this one provider instance, so retargeting it
    /// updates both.
    /// </summary>
    public void SetDefendCutter(MoveTargetProvider target)
    {
        m_moveToDefendedCutterState.SetTarget(target);
        m_cutterDistanceRule.SetTo(target);
    }
}
