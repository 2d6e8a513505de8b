/*
 * Builds the shared combat state machine for AI characters. It has a waiting init state with
 * transitions to navmesh movement, strafing, weapon pickup and a target-under-lion state, each
 * guarded by a rule or by a composite of rules. The named constructor creates every state and rule
 * and wires them with AddRuleToState. Init then makes the init state the starting point, and
 * SetTarget hands one MoveTargetProvider to the move state and both distance rules. The subclasses
 * shown reuse the protected states and rules, notably m_canDoRule and m_trueRule, to add their own
 * transitions.
 */
using UnityEngine;

[System.Serializable]
public class AIFSMCombatBase : FSM
{
    // ---------------

    protected FSMWaitState m_init;
    protected FSMTrueRule m_trueRule;

    [SerializeField]
    protected FSMNavMeshMoveState m_moveState;
    [SerializeField]
    protected FSMDistanceWeaponRule m_moveRule;
    [SerializeField]
    protected FSMDistanceWeaponRule m_avgDistanceRule;
    protected FSMInvertRule m_invAvgDistanceRule;

    [SerializeField]
    protected FSMStrafeRule m_strafeRule;
    [SerializeField]
    protected FSMStrafeState m_strafeState;

    [SerializeField]
    protected FSMSphereCastRule m_frontRayCastRule;

    [SerializeField]
    protected FSMTakeWeaponState m_takeWeaponState;
    [SerializeField]
    protected FSMFindWeaponRule m_takeWeaponRule;

    protected FSMCanDoActionRule m_canDoRule;
    protected FSMInvertRule      m_invCanDoRule;

    protected FSMPlayerTargetRule m_playerTargetRule;

    // ---------------

    public AIFSMCombatBase()
    {
    }

    /// <summary>
    /// Rule instances are shared: m_canDoRule sits inside two composites and behind its own
    /// inverse, so one rule object feeds several transitions. Each inverted or composite rule is
    /// given the same priority as a rule it wraps; for example, the can-do rule and its inverse
    /// both get -2000.
    /// </summary>
    public AIFSMCombatBase(string name) : base(name)
    {
        // init stat
        m_init = new FSMWaitState(name + "_init_state");
        AddState(m_init);

        // move state
        {
            m_moveState = new FSMNavMeshMoveState(name + "_move_state");
            AddState(m_moveState);
        }

        // nav mesh strafe state
        {
            m_strafeState = new FSMStrafeState(name + "_simple_strafe_state");
            AddState(m_strafeState);
        }

        // find and gun
        {
            m_takeWeaponState = new FSMTakeWeaponState(GetName() + "_take_weapon_state");
            AddState(m_takeWeaponState);
        }
        // go under lion
            FSMTargetUnderLionState underLion = new FSMTargetUnderLionState(GetName() + "_target_under_lion_state");
            AddState(underLion);
        
        m_trueRule = new FSMTrueRule(name + "_true_rule");
        m_trueRule.SetPriority(0);
        {

            // can do
            m_canDoRule = new FSMCanDoActionRule(name + "_can_do_rule");
            m_canDoRule.SetPriority(-2000);
            m_invCanDoRule = new FSMInvertRule(m_canDoRule);
            m_invCanDoRule.SetPriority(-2000);

            // move rule
            m_moveRule = new FSMDistanceWeaponRule(name + "_move_distance_rule");
            m_moveRule.SetPriority(-1000);

            // Moving toward the target combines the can-do check with the move-distance rule, at
            // the same -1000 priority as the distance rule.
            FSMCompositeRule moveRule = new FSMCompositeRule(name + "_composite_move_distance_rule");
            moveRule.AddRule(m_canDoRule);
            moveRule.AddRule(m_moveRule);
            moveRule.SetPriority(-1000);

            // take rule
            m_takeWeaponRule = new FSMFindWeaponRule(GetName() + "_take_weapon_rule");
            m_takeWeaponRule.SetPriority(-800);

            // for move back
            m_avgDistanceRule = new FSMDistanceWeaponRule(name + "_avg_distance_rule");
            m_avgDistanceRule.SetPriority(-300);
            // Wrapping the average-distance rule lets the move state fall back to init on the
            // opposite result; both rules carry -300.
            m_invAvgDistanceRule = new FSMInvertRule(m_avgDistanceRule);
            m_invAvgDistanceRule.SetPriority(-300);

            // front raycast rule
            m_frontRayCastRule = new FSMSphereCastRule(name + "_front_ray_cast_rule");
            m_frontRayCastRule.SetPriority(-1100);

            // -------------------
            
            m_playerTargetRule = new FSMPlayerTargetRule(name + "_player_target_rule");
            m_playerTargetRule.SetPriority(-200);

            FSMInvertRule playerTargetRule = new FSMInvertRule(m_playerTargetRule);
            playerTargetRule.SetPriority(-200);

            // Strafing while something is in front combines the inverted player-target rule with
            // the front sphere cast. The composite takes the sphere cast's -1100, not the -200 of
            // its other member.
            FSMCompositeRule moveWhileFront = new FSMCompositeRule(name);
            moveWhileFront.AddRule(playerTargetRule);
            moveWhileFront.AddRule(m_frontRayCastRule);
            moveWhileFront.SetPriority(-1100);

            // strafe nav mesh rule
            m_strafeRule = new FSMStrafeRule(name + "_simple_strafe_rule");
            m_strafeRule.SetPriority(-100);

            FSMCompositeRule simpleStrafe = new FSMCompositeRule(name + "_composite_simple_strafe_rule");
            simpleStrafe.AddRule(m_canDoRule);
            simpleStrafe.AddRule(m_strafeRule);
            simpleStrafe.SetPriority(-100);

            // --------------

            FSMTargetUnderLionRule underLionRule = new FSMTargetUnderLionRule(GetName() + "_target_under_rule");
            underLionRule.SetPriority(-1500);

            // Each state here is handed m_trueRule, priority 0, as its last transition. For the
            // init state that transition loops back to itself.
            AddRuleToState(m_init, m_moveState,   moveRule);
            AddRuleToState(m_init, m_strafeState, moveWhileFront);
            AddRuleToState(m_init, m_strafeState, simpleStrafe);
            AddRuleToState(m_init, m_takeWeaponState, m_takeWeaponRule);
            AddRuleToState(m_init, underLion, underLionRule);
            AddRuleToState(m_init, m_init,        m_trueRule);

            AddRuleToState(m_moveState, m_strafeState, moveWhileFront);
            AddRuleToState(m_moveState, m_takeWeaponState, m_takeWeaponRule);
            AddRuleToState(m_moveState, m_init, m_invAvgDistanceRule);
            AddRuleToState(m_moveState, m_init, m_invCanDoRule);
            AddRuleToState(m_moveState, underLion, underLionRule);
            AddRuleToState(m_moveState, m_init, m_trueRule);

            AddRuleToState(m_strafeState, m_init, m_invCanDoRule);
            AddRuleToState(m_strafeState, underLion, underLionRule);
            AddRuleToState(m_strafeState, m_init, m_trueRule);

            AddRuleToState(m_takeWeaponState, m_init, m_trueRule);

            AddRuleToState(underLion, m_init, m_trueRule);
        }
    }

    /// <summary>
    /// Relies on the named constructor having run, since the parameterless one leaves m_init null.
    /// </summary>
    protected override bool Init()
    {
        SetInitial(m_init);
        return true;
    }

    public override void OnStateStarted()
    {
        base.OnStateStarted();
    }

    /// <summary>
    /// Points the move state and both distance rules at one provider, so the move-distance and
    /// average-distance checks measure to the same target that is being chased. The subclasses
    /// shown extend this and call the base first.
    /// </summary>
    public virtual void SetTarget(MoveTargetProvider target)
    {
        m_moveState.SetTarget(target);
        m_moveRule.SetTo(target);
        m_avgDistanceRule.SetTo(target);
    }
}
