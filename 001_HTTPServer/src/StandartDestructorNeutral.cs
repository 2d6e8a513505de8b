/*
 * Neutral behaviour for the destructor. With a cutter target, a transit state chooses between
 * walking to the target while the cutter is up or moving up, or walking to a cutter button found
 * by the target-cutter-button rule. When the press rule holds during the button walk, the press
 * state runs and then control returns to m_init, where the checks start again. Trap-button, weapon
 * and funny transitions from NeutralCommon can interrupt either walk. SetTarget feeds the target
 * walk and SetMovePoint feeds the button walk; StandartDestructor calls both in its constructor.
 */
using UnityEngine;

[System.Serializable]
public class StandartDestructorNeutral : NeutralCommon
{
	private FSMWaitState m_cutterTransit;

    [SerializeField]
    private FSMNavMeshMoveState m_moveToTargetState;

    [SerializeField]
    private FSMTargetCutterExistRule m_targetExistRule;

    [SerializeField]
    private FSMNavMeshMoveState m_moveToCutterButtonState;
    [SerializeField]
    private FSMPressCutterButtonState m_pressCutterButtonState;
    
    [SerializeField]
    private FSMFindCutterButtonRule m_pressCutterButtonRule;

    /// <summary>
    /// Leaves every field at its default; only the named constructor builds states and rules.
    /// </summary>
    public StandartDestructorNeutral()
    {

    }

    public StandartDestructorNeutral(string name) : base(name)
    {
        m_cutterTransit = new FSMWaitState(GetName() + "_cutter_transit");
        m_cutterTransit.SetTime(-1.0f);
        AddState(m_cutterTransit);

        m_moveToTargetState = new FSMNavMeshMoveState(GetName() + "_move_to_target_state");
        AddState(m_moveToTargetState);

        m_moveToCutterButtonState = new FSMNavMeshMoveState(GetName() + "_move_to_press_cutter_button_state");
        AddState(m_moveToCutterButtonState);

        m_pressCutterButtonState = new FSMPressCutterButtonState(GetName() + "_press_cutter_button_state");
        AddState(m_pressCutterButtonState);

        m_targetExistRule = new FSMTargetCutterExistRule(GetName() + "_has_cutter_target_rule");
        m_targetExistRule.SetPriority(-500);

        // Unlike the top-level destructor's enabled check, this one leaves out StatueMoveDown, so
        // a cutter that is moving down does not count as enabled here.
        FSMCutterStateRule cutterActiveRule = new FSMCutterStateRule(GetName() + "_cutter_active_rule", Cutter.StatueStates.StatueUp);
        cutterActiveRule.SetPriority(-500);
        FSMCutterStateRule cutterOnRule = new FSMCutterStateRule(GetName() + "_cutter_move_up_rule", Cutter.StatueStates.StatueMoveUp);
        cutterOnRule.SetPriority(-500);

        FSMCompositeRule cutterEnabledRule = new FSMCompositeRule(GetName() + "_cutter_enabled");
        cutterEnabledRule.SetOperation(FSMCompositeRule.Operation.Operation_OR);
        cutterEnabledRule.AddRule(cutterActiveRule);
        cutterEnabledRule.AddRule(cutterOnRule);
        cutterEnabledRule.SetPriority(-500);

        // At -450 this is the least negative priority in this constructor, next to -500 for the
        // rules above and -900 for the press rule.
        FSMFindTargetCutterButtonRule findTargetCutterButtonRule = new FSMFindTargetCutterButtonRule(GetName() + "_find_target_cutter_button_rule");
        findTargetCutterButtonRule.SetPriority(-450);

        m_pressCutterButtonRule = new FSMFindCutterButtonRule(GetName() + "_press_cutter_button_rule");
        m_pressCutterButtonRule.SetPriority(-900);

        AddRuleToState(m_init, m_cutterTransit, m_targetExistRule);

        AddRuleToState(m_cutterTransit, m_moveToTargetState, cutterEnabledRule);
        AddRuleToState(m_cutterTransit, m_moveToCutterButtonState, findTargetCutterButtonRule);
        // If the cutter is not enabled and no button is found, transit goes back to m_init, which
        // checks the target again.
        AddRuleToState(m_cutterTransit, m_init, m_trueRule);

        AddRuleToState(m_moveToTargetState, m_pressTrapButtonState, m_pressTrapButtonRule);
        AddRuleToState(m_moveToTargetState, m_takeWeaponState, m_takeWeaponRule);
        AddRuleToState(m_moveToTargetState, m_neutralFunnyState, m_neutralFunnyRule);
        AddRuleToState(m_moveToTargetState, m_combatFunnyState, m_combatFunnyRule);
        AddRuleToState(m_moveToTargetState, m_moveToTargetState, m_trueRule);

        AddRuleToState(m_moveToCutterButtonState, m_takeWeaponState, m_takeWeaponRule);
        AddRuleToState(m_moveToCutterButtonState, m_pressCutterButtonState, m_pressCutterButtonRule);
        AddRuleToState(m_moveToCutterButtonState, m_pressTrapButtonState, m_pressTrapButtonRule);
        // If the cutter becomes enabled during the button walk, the walk is dropped and m_init
        // re-evaluates, so transit can pick the target walk instead.
        AddRuleToState(m_moveToCutterButtonState, m_init, cutterEnabledRule);
        AddRuleToState(m_moveToCutterButtonState, m_neutralFunnyState, m_neutralFunnyRule);
        AddRuleToState(m_moveToCutterButtonState, m_moveToCutterButtonState, m_trueRule);

        // After a press the machine always restarts from m_init.
        AddRuleToState(m_pressCutterButtonState, m_init, m_trueRule);
    }

    public override void SetTarget(MoveTargetProvider target)
    {
        base.SetTarget(target);

        m_moveToTargetState.SetTarget(target);
    }

    /// <summary>
    /// The move-point provider becomes the destination of the button walk. Among the states created
    /// in this file, only the button walk receives it.
    /// </summary>
    public override void SetMovePoint(MoveTargetProvider point)
    {
        base.SetMovePoint(point);
        m_moveToCutterButtonState.SetTarget(point);
    }
}
