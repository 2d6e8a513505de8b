/*
 * Builds on the passive combat machine with a step-forward attack path. When the camera and
 * aggression rules hold, init moves to an optional player-only bubble state and then to a navmesh
 * step toward the target; with bubbles off, it goes straight to the step. Reaching attack distance
 * enters a unique state, from which a random rule may hand the character to the passive base's
 * change-to-active-role state.
 */
using UnityEngine;

[System.Serializable]
public class AIFSMCombatHalfActive : AIFSMCombatPassive
{
    // -------------------
 
    [SerializeField]
    private FSMNavMeshMoveState m_stepForwardState;
    [SerializeField]
    private FSMDistanceWeaponRule m_attackRule;

    [SerializeField]
    private FSMAggressionRule m_aggressionRule;

    [SerializeField]
    private FSMUniqueState m_uniqueState;

    [SerializeField]
    private FSMBubbleState m_bubbleUniqueState;

    [SerializeField]
    private FSMRandomRule m_becomeActiveRule;

    // --------------------

    public AIFSMCombatHalfActive()
    {
    }

    /// <summary>
    /// With useBubbles false the bubble state is never created and stays null, so every
    /// bubble-related call below is guarded by the same flag.
    /// </summary>
    public AIFSMCombatHalfActive(string name, bool useBubbles = true) : base(name)
    {
        // step forward state
        {
            m_stepForwardState = new FSMNavMeshMoveState(name + "_step_forward_state");
            AddState(m_stepForwardState);
        }

        // unique state
        {
            m_uniqueState = new FSMUniqueState(name + "_unique_state");
            AddState(m_uniqueState);
        }

        // unique state
        if(useBubbles)
        {
            m_bubbleUniqueState = new FSMBubbleState(name + "_bubble_unique_state");
            m_bubbleUniqueState.SetPlayerOnly(true);
            AddState(m_bubbleUniqueState);
        }

        // attack rule
        {
            m_attackRule = new FSMDistanceWeaponRule(name + "_attack_distance_rule");
            m_attackRule.SetPriority(-400);
        }

        // aggression rule
        {

            m_aggressionRule = new FSMAggressionRule(name + "_agression_rule");
            m_aggressionRule.SetPriority(-600);

            FSMCameraRule cameraRule = new FSMCameraRule(GetName() + "_inCamera_rule");
            cameraRule.SetPriority(-610);

            // The composite takes the camera rule's -610 priority, lower than the -600 of the
            // aggression rule it contains.
            FSMCompositeRule composite = new FSMCompositeRule(GetName());
            composite.AddRule(cameraRule);
            composite.AddRule(m_aggressionRule);
            composite.SetPriority(-610);

            m_becomeActiveRule = new FSMRandomRule(name + "_become_active_rule");
            m_becomeActiveRule.SetPriority(-600);

            // add composite rule
            if (useBubbles)
            {
                AddRuleToState(m_init, m_bubbleUniqueState, composite);
            }
            else
            {
                AddRuleToState(m_init, m_stepForwardState, composite);
            }
        }

        AddRuleToState(m_stepForwardState, m_uniqueState, m_attackRule);
        AddRuleToState(m_stepForwardState, m_init, m_invCanDoRule);

        // add bubble rules
        if(useBubbles)
        {
            AddRuleToState(m_bubbleUniqueState, m_stepForwardState, m_trueRule);
        }

        // m_changeRoleState comes from the passive base, where its role is set to Active and its
        // only transition leads back to init.
        AddRuleToState(m_uniqueState, m_changeRoleState, m_becomeActiveRule);
        AddRuleToState(m_uniqueState, m_init, m_invCanDoRule);
        AddRuleToState(m_uniqueState, m_init, m_trueRule);
    }

    // ------------------

    public override void OnStateStarted()
    {
        // The passive base sets the colour to yellow first, and this call then overrides it with
        // blue.
        base.OnStateStarted();
        GetCallback().GetChar().ChangeColor(Color.blue);
    }

    /// <summary>
    /// Adds the step-forward state and the attack-distance rule to the targets that the base chain
    /// already sets.
    /// </summary>
    public override void SetTarget(MoveTargetProvider target)
    {
        base.SetTarget(target);

        m_stepForwardState.SetTarget(target);
        m_attackRule.SetTo(target);
    }
}
