/*
 * Neutral behaviour for the fighter: when a target exists, m_init moves into a navmesh walk toward
 * it. Trap-button, weapon and funny transitions from NeutralCommon can interrupt the walk;
 * otherwise it repeats through its self-transition. SetTarget provides the walk's target, and
 * StandartFighter calls it in its constructor.
 */
using UnityEngine;

[System.Serializable]
public class StandartFighterNeutral : NeutralCommon
{
    [SerializeField]
    private FSMTargetExistRule m_targetExistRule;

    [SerializeField]
    private FSMNavMeshMoveState m_moveToTargetState;

    public StandartFighterNeutral(string name) : base(name)
    {
        m_moveToTargetState = new FSMNavMeshMoveState(GetName() + "_move_to_target_state");
        AddState(m_moveToTargetState);

        m_targetExistRule = new FSMTargetExistRule(GetName() + "_has_target_rule");
        m_targetExistRule.SetPriority(-100);

        AddRuleToState(m_init, m_moveToTargetState, m_targetExistRule);

        AddRuleToState(m_moveToTargetState, m_pressTrapButtonState, m_pressTrapButtonRule);
        AddRuleToState(m_moveToTargetState, m_takeWeaponState, m_takeWeaponRule);
        AddRuleToState(m_moveToTargetState, m_neutralFunnyState, m_neutralFunnyRule);
        AddRuleToState(m_moveToTargetState, m_combatFunnyState, m_combatFunnyRule);
        AddRuleToState(m_moveToTargetState, m_moveToTargetState, m_trueRule);
    }

    /// <summary>
    /// Forwards the provider to the base and to the walk state, so both follow the same provider.
    /// </summary>
    public override void SetTarget(MoveTargetProvider target)
    {
        base.SetTarget(target);

        m_moveToTargetState.SetTarget(target);
    }
}
