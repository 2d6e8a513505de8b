/*
 * Extends the base combat machine with a retreat path, camera-driven strafing and a switch to the
 * active group role. The constructor adds a move-back state, a camera strafe state and a
 * role-change state, then wires them into both the base states and its own. Several states jump to
 * the role change when the player-hit rule fires, and the role change returns to init through the
 * true rule, its only transition here. SetTarget widens the base version with the move-back state
 * and rule.
 */
using UnityEngine;

[System.Serializable]
public class AIFSMCombatPassive : AIFSMCombatBase
{
    // ------------------

    [SerializeField]
    protected FSMMoveState m_moveBackState;
    [SerializeField]
    protected FSMDistanceWeaponRule m_moveBackRule;

    [SerializeField]
    protected FSMSphereCastRule m_backRayCastRule;
    
    [SerializeField]
    protected FSMCameraStrafeRule m_cameraStrafeRule;
    [SerializeField]
    protected FSMCameraStrafeState m_cameraStrafeState;

    protected FSMChangeGroupRoleState m_changeRoleState;
    private FSMPlayerHitRule m_playerHitRule;

 
    // ---------------

    public AIFSMCombatPassive()
    {
    }

    public AIFSMCombatPassive(string name) : base(name)
    {
        // --------------

        // move back state
        {
            m_moveBackState = new FSMMoveState(name + "_move_back_state");
            m_moveBackState.SetMoveForward(-1.0f);
            AddState(m_moveBackState);
        }

        // strafe
        {
            m_cameraStrafeState = new FSMCameraStrafeState(name + "_camera_strafe_state");
            AddState(m_cameraStrafeState);
        }

        // action state
        {
            m_changeRoleState = new FSMChangeGroupRoleState(name + "_change_group_role_to_active");
            m_changeRoleState.SetRole(Distributor.Role.Active);
            AddState(m_changeRoleState);
        }

        {
            // Player-hit gets -1500, the same value as the base under-lion rule. It is added as a
            // transition from the init, move, move-back, strafe and camera-strafe states.
            m_playerHitRule = new FSMPlayerHitRule(name + "_player_hit_rule");
            m_playerHitRule.SetPriority(-1500);
        }

        // move back rule
        {
            m_moveBackRule = new FSMDistanceWeaponRule(name + "_move_back_distance_rule");
            m_moveBackRule.SetPriority(-300);

            FSMNotActivePlayerLockRule lockRule = new FSMNotActivePlayerLockRule(name + "_player_lock_rule");
            lockRule.SetPriority(-300);

            FSMInvertRule invLockRule = new FSMInvertRule(lockRule);
            invLockRule.SetPriority(-300);
 
            // For move back raycast
            m_backRayCastRule = new FSMSphereCastRule(name + "_back_raycast_rule");
            m_backRayCastRule.SetSide(FSMSphereCastRule.Side.Back);
            m_backRayCastRule.SetPriority(-300);

            FSMInvertRule invBackRule = new FSMInvertRule(m_backRayCastRule);
            invBackRule.SetPriority(-300);


            // Retreat combines five checks: can-do, the move-back distance, the inverted back
            // sphere cast, the inverted player-lock rule and the player-target rule. The same back
            // sphere cast, uninverted, returns move-back to init.
            FSMCompositeRule composite = new FSMCompositeRule();
            composite.AddRule(m_canDoRule);
            composite.AddRule(m_moveBackRule);
            composite.AddRule(invBackRule);
            composite.AddRule(invLockRule);
            composite.AddRule(m_playerTargetRule);
            composite.SetPriority(-300);


            FSMInvertRule invFrontRule = new FSMInvertRule(m_frontRayCastRule);
            invFrontRule.SetPriority(-200);

            {
                // my strafe rule
                {
                    m_cameraStrafeRule = new FSMCameraStrafeRule(name + "_camera_strafe_rule");
                    m_cameraStrafeRule.SetPriority(-200);

                    FSMInvertRule invCamStrafe = new FSMInvertRule(m_cameraStrafeRule);
                    invCamStrafe.SetPriority(-200);

                    FSMTargetFightRule targetFight = new FSMTargetFightRule(name + "_target_in_fight_rule");
                    targetFight.SetPriority(-200);

                    // strafe rule
                    FSMCompositeRule compositeStrafe = new FSMCompositeRule();
                    compositeStrafe.AddRule(m_canDoRule);
                    compositeStrafe.AddRule(m_cameraStrafeRule);
                    compositeStrafe.AddRule(m_playerTargetRule); 
                    compositeStrafe.AddRule(targetFight);
                    compositeStrafe.SetPriority(-200);

                    // Camera strafing falls back to init through the combination of the inverted
                    // camera strafe rule and the inverted front sphere cast.
                    FSMCompositeRule compositeInv = new FSMCompositeRule();
                    compositeInv.AddRule(invCamStrafe);
                    compositeInv.AddRule(invFrontRule);
                    compositeInv.SetPriority(-200);

                    AddRuleToState(m_init, m_cameraStrafeState, compositeStrafe);
                    AddRuleToState(m_moveBackState, m_init, m_avgDistanceRule);
                    AddRuleToState(m_moveBackState, m_init, m_backRayCastRule);
                    AddRuleToState(m_moveBackState, m_init, m_invCanDoRule);
                    AddRuleToState(m_moveBackState, m_init, m_trueRule);
                    AddRuleToState(m_strafeState, m_cameraStrafeState, compositeStrafe);
                    AddRuleToState(m_cameraStrafeState, m_changeRoleState, m_playerHitRule);
                    AddRuleToState(m_cameraStrafeState, m_moveBackState, composite);
                    AddRuleToState(m_cameraStrafeState, m_init, compositeInv);
                    AddRuleToState(m_cameraStrafeState, m_init, m_invCanDoRule);
                    AddRuleToState(m_cameraStrafeState, m_init, m_trueRule);
                }
            }

            AddRuleToState(m_init, m_moveBackState, composite);
            AddRuleToState(m_init, m_changeRoleState, m_playerHitRule);
            // These transitions from the base states m_moveState and m_strafeState are appended
            // after the ones the base constructor already gave them, including their true-rule
            // transitions.
            AddRuleToState(m_moveState, m_changeRoleState, m_playerHitRule);
            AddRuleToState(m_moveBackState, m_changeRoleState, m_playerHitRule);

            AddRuleToState(m_strafeState, m_moveBackState, composite);
            AddRuleToState(m_strafeState, m_changeRoleState, m_playerHitRule);
        }

        AddRuleToState(m_changeRoleState, m_init, m_trueRule);

    }

    // -------------------

    public override void OnStateStarted()
    {
        base.OnStateStarted();
        GetCallback().GetChar().ChangeColor(Color.yellow);
    }

    public override void SetTarget(MoveTargetProvider target)
    {
        base.SetTarget(target);

        // Both retreat parts follow the same provider that the base gives its move state.
        m_moveBackState.SetTarget(target);
        m_moveBackRule.SetTo(target);
    }
}
