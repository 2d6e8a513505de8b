/*
 * Builds the druid's two-stage boss behaviour as one state machine. It has a neutral branch, a
 * transit state that picks combat stage one or two, and, in stage two, an attack-speed cast and a
 * healing run to a tagged circle. Stage one moves to stage two once m_stageRule is set, which in
 * this code happens only in the boss health controller's border-lock handler. OnStateStarted finds
 * the healing circle, feeds it to the healing move state and the circle trigger, and subscribes to
 * that event; OnStateFinished unsubscribes, so the two must stay paired.
 */
using UnityEngine;

//-----------------------

[System.Serializable]
public class Druid : Common
{
    /// <summary>
    /// Kept apart from the combat target: it holds the healing circle object and is given to the
    /// healing move state.
    /// </summary>
    protected MoveTargetProvider m_healingPointProvider;

    /// <summary>
    /// Latched to true by OnNewStage; it guards the transitions from the transit state and from
    /// stage one into stage two.
    /// </summary>
    private FSMSimpleRule m_stageRule;

    private FSMWaitState m_combat;

    [SerializeField]
    private DruidCombat m_combatStageOne;
    [SerializeField]
    private DruidCombat m_combatStageTwo;
 
    [SerializeField]
    private FSMDistanceRule m_castDistanceRule;

    [SerializeField]
    private FSMTimerRule m_attackSpeedCastTimerRule;

    [SerializeField]
    private FSMHealthRule m_healthRule;

    [SerializeField]
    private FSMNavMeshMoveState m_healingMove;
    private FSMTriggerRule m_healingCircleRule;

    private FSMDruidCastState m_castAttackSpeedState;
    private FSMDruidCastState m_castHealingState;

    // ------------------

    public Druid() : base("Druid")
    {
        m_healingPointProvider = new MoveTargetProvider();

        // -------------------- neutral

        {

            FSMWaitState neutral = new FSMWaitState(GetName() + "_neutral_state");
            AddState(neutral);

            // The transit state only dispatches: its two transitions lead to stage two under the
            // stage rule and to stage one under the true rule.
            m_combat = new FSMWaitState(GetName() + "_combat_transit_state");
            m_combat.SetTime(-1.0f);
            AddState(m_combat);

            // ----------------- stage one

            m_combatStageOne = new DruidCombat(GetName() + "_combat_stage_one");
            m_combatStageOne.SetTarget(m_targetProvider);
            AddState(m_combatStageOne);

            // ----------------- stage two

            m_combatStageTwo = new DruidCombat(GetName() + "_combat_stage_two");
            m_combatStageTwo.SetTarget(m_targetProvider);
            AddState(m_combatStageTwo);


            m_castAttackSpeedState = new FSMDruidCastState(GetName() + "_cast_attack_speed_state");
            m_castAttackSpeedState.SetCastType(FSMDruidCastState.CastType.AttackSpeed);
            AddState(m_castAttackSpeedState);


            m_healingMove = new FSMNavMeshMoveState(GetName() + "_healing_move");
            m_healingMove.SetTarget(m_healingPointProvider);
            AddState(m_healingMove);

            m_castHealingState = new FSMDruidCastState(GetName() + "_cast_healing_state");
            m_castHealingState.SetCastType(FSMDruidCastState.CastType.Healing);
            AddState(m_castHealingState);

            FSMPlayerUnlockState unlock = new FSMPlayerUnlockState(GetName() + "_player_unlock");
            AddState(unlock);


            // ---------------------- run rules

            FSMTargetExistRule targetRule = new FSMTargetExistRule(GetName() + "_has_target_rule");
            targetRule.SetPriority(-600);

            // Losing the target sends either combat stage back to init, from which the target rule
            // re-enters combat through the transit state.
            FSMInvertRule noTargetRule = new FSMInvertRule(targetRule);
            noTargetRule.SetPriority(-600);

            // stage two
            m_stageRule = new FSMSimpleRule(GetName() + "_stage_2_rule");
            m_stageRule.SetOnFinish(false);
            m_stageRule.SetPriority(-9000);


            // ------------------------ cut cast rules

            FSMTargetFallDownRule targetFallDown = new FSMTargetFallDownRule(GetName() + "_player_fall_down_rule");
            targetFallDown.SetPriority(-8700);

            m_castDistanceRule = new FSMDistanceRule(GetName() + "_attack_speed_cast_distance_rule");
            m_castDistanceRule.SetTo(m_targetProvider);
            m_castDistanceRule.SetPriority(-8600);

            m_attackSpeedCastTimerRule = new FSMTimerRule(GetName() + "_attack_speed_timer_rule");
            m_attackSpeedCastTimerRule.SetPriority(-8500);

            // Used both ways: inverted, it gates starting a heal; uninverted, it pulls the healing
            // move and the healing cast back to stage two.
            FSMDruidCutterBrokenRule castControllRule = new FSMDruidCutterBrokenRule(GetName() + "_cutter_broken_rule");
            castControllRule.SetPriority(-9000);

            FSMInvertRule invCastControllRule = new FSMInvertRule(castControllRule);
            invCastControllRule.SetPriority(-9000);

            // OR composite: casting is allowed when the target has fallen down or the distance
            // rule holds. Both cast composites reuse this one instance.
            FSMCompositeRule castCompRule = new FSMCompositeRule(GetName());
            castCompRule.SetOperation(FSMCompositeRule.Operation.Operation_OR);
            castCompRule.AddRule(targetFallDown);
            castCompRule.AddRule(m_castDistanceRule);
            castCompRule.SetPriority(-8800);

            // cast attack speed
            {
                FSMCompositeRule attackSpeedCastRule = new FSMCompositeRule(GetName() + "_cast_attack_speed_rule");
                attackSpeedCastRule.AddRule(castCompRule);
                attackSpeedCastRule.AddRule(m_attackSpeedCastTimerRule);
                attackSpeedCastRule.SetPriority(-8800);
                

                m_healthRule = new FSMHealthRule(GetName() + "_health_rule");
                m_healthRule.SetPriority(-8800);

                // Healing combines the shared cast condition, the health rule and the inverted
                // cutter-broken rule. It is entered through the player-unlock state, which leads
                // on to the run to the circle.
                FSMCompositeRule healingRule = new FSMCompositeRule(GetName() + "_cast_healing_rule");
                healingRule.AddRule(castCompRule);  // повтор attack speed не избыточен, нужен только для проигрывания анимации анимации
                healingRule.AddRule(m_healthRule);
                healingRule.AddRule(invCastControllRule);
                healingRule.SetPriority(-8900);


                // trigger rule -----
                m_healingCircleRule = new FSMTriggerRule(GetName() + "_in_circle_rule");
                m_healingCircleRule.SetPriority(-1000);
  
                // ------------------

                AddRuleToState(m_init, m_combat, targetRule);
                AddRuleToState(m_init, neutral, m_trueRule);

                // The same dead, idle and move-to-point transitions are added to neutral, both
                // stages, the attack-speed cast, the healing move and the healing cast.
                AddRuleToState(neutral, m_idleState, m_idleRule);
                AddRuleToState(neutral, m_moveToPointState, m_moveToPointRule);
                AddRuleToState(neutral, m_deadState, m_deadRule);
                AddRuleToState(neutral, m_combat, targetRule);
                AddRuleToState(neutral, neutral, m_trueRule);

                AddRuleToState(m_combat, m_combatStageTwo, m_stageRule);
                AddRuleToState(m_combat, m_combatStageOne, m_trueRule);

                // combat stage one
                {
                    AddRuleToState(m_combatStageOne, m_deadState, m_deadRule);
                    AddRuleToState(m_combatStageOne, m_idleState, m_idleRule);
                    AddRuleToState(m_combatStageOne, m_moveToPointState, m_moveToPointRule);
                    AddRuleToState(m_combatStageOne, m_init, noTargetRule);
                    AddRuleToState(m_combatStageOne, m_combatStageTwo, m_stageRule);
                    AddRuleToState(m_combatStageOne, m_combatStageOne, m_trueRule);
                }

                // combat stage two

                {
                    AddRuleToState(m_combatStageTwo, m_deadState, m_deadRule);
                    AddRuleToState(m_combatStageTwo, m_idleState, m_idleRule);
                    AddRuleToState(m_combatStageTwo, m_moveToPointState, m_moveToPointRule);
                    AddRuleToState(m_combatStageTwo, m_init, noTargetRule);
                    AddRuleToState(m_combatStageTwo, unlock, healingRule);
                    AddRuleToState(m_combatStageTwo, m_castAttackSpeedState, attackSpeedCastRule);
                    AddRuleToState(m_combatStageTwo, m_combatStageTwo, m_trueRule);
                }

                // cast attack speed

                {
                    AddRuleToState(m_castAttackSpeedState, m_deadState, m_deadRule);
                    AddRuleToState(m_castAttackSpeedState, m_idleState, m_idleRule);
                    AddRuleToState(m_castAttackSpeedState, m_moveToPointState, m_moveToPointRule);
                    // After an attack-speed cast the machine returns to stage two. No transition
                    // shown leads back to stage one, so the stage switch is one way.
                    AddRuleToState(m_castAttackSpeedState, m_combatStageTwo, m_trueRule);
                }

                // healing

                {

                    AddRuleToState(unlock, m_healingMove, m_trueRule);

                    AddRuleToState(m_healingMove, m_deadState, m_deadRule);
                    AddRuleToState(m_healingMove, m_idleState, m_idleRule);
                    AddRuleToState(m_healingMove, m_moveToPointState, m_moveToPointRule);
                    AddRuleToState(m_healingMove, m_castHealingState, m_healingCircleRule);
                    AddRuleToState(m_healingMove, m_combatStageTwo, castControllRule);
                    AddRuleToState(m_healingMove, m_healingMove, m_trueRule);

                    AddRuleToState(m_castHealingState, m_deadState, m_deadRule);
                    AddRuleToState(m_castHealingState, m_idleState, m_idleRule);
                    AddRuleToState(m_castHealingState, m_moveToPointState, m_moveToPointRule);
                    AddRuleToState(m_castHealingState, m_combatStageTwo, castControllRule);
                    AddRuleToState(m_castHealingState, m_combatStageTwo, m_trueRule);

                }
            }
        }
    }

    // ------------------

    public override void OnStateStarted()
    {
        base.OnStateStarted();
        {
            // GameObject.FindWithTag returns null when no object has the tag, so the scene needs a
            // DRUID_CIRCLE object with a collider before this state starts.
            GameObject point = GameObject.FindWithTag("DRUID_CIRCLE");
            m_healingPointProvider.SetTarget(point);
            m_healingCircleRule.SetCollider(point.collider);
        }

        // The as cast gives null for any other health controller type, so this requires a
        // HealthControllerBoss.
        HealthControllerBoss h = GetCallback().GetChar().GetHealth() as HealthControllerBoss;
        h.EventBorderLock += OnNewStage;
    }

    public override void OnStateFinished()
    {
        base.OnStateFinished();

        HealthControllerBoss h = GetCallback().GetChar().GetHealth() as HealthControllerBoss;
        // Removes the handler added in OnStateStarted, so a restart does not subscribe OnNewStage
        // twice.
        h.EventBorderLock -= OnNewStage;
    }

    void OnNewStage(HealthControllerBoss hc, int stage, float health)
    {
        // The controller, stage and health arguments are not read. The first event latches the
        // rule, and later events return early.
        if (m_stageRule.GetResult() == true)
            return;
        m_stageRule.SetResult(true);
    }

}
