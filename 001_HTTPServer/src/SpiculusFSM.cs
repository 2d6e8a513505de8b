/*
 * Builds the top-level Spiculus state machine, which waits in a neutral state until a target
 * exists and then runs the three combat stages and the QTE states. A transit state enters the
 * highest stage whose flag is set, and each stage moves on when its flag rule fires. Those flags
 * are FSMSimpleRule instances set by OnNewStage, which handles the boss health controller's
 * border-lock event while this machine is active. Tick clears the fifth flag after each base tick,
 * so that flag holds only briefly after an event.
 */
using UnityEngine;
using System;

[Serializable]
public class SpiculusFSM : Common  
{
	private FSMWaitState m_combat;

    [SerializeField]
    private SpiculusCombat m_combatStageOne;
    [SerializeField]
    private SpiculusCombat2 m_combatStageTwo;
    [SerializeField]
    private SpiculusCombat3 m_combatStageThree;

    private FSMSimpleRule m_stage2Rule;
    private FSMSimpleRule m_stage3Rule;
    private FSMSimpleRule m_stage4Rule;
    private FSMSimpleRule m_stage5Rule;

	/// <summary>
	/// Every stage receives m_targetProvider before AddState, so all three combat stages and their
	/// distance rules follow the same target.
	/// </summary>
	public SpiculusFSM() : base("Spiculus")
	{
        var neutralState = new FSMWaitState(GetName() + "_neutral_state");
        AddState(neutralState);
		m_combat = new FSMWaitState(GetName() + "_combat_transit_state");
		m_combat.SetTime(-1F);
        AddState(m_combat);

        m_combatStageOne = new SpiculusCombat(GetName() + "_combat_stage_one");
        m_combatStageOne.SetTarget(m_targetProvider);
        AddState(m_combatStageOne);
        m_combatStageTwo = new SpiculusCombat2(GetName() + "_combat_stage_two");
        m_combatStageTwo.SetTarget(m_targetProvider);
        AddState(m_combatStageTwo);
        m_combatStageThree = new SpiculusCombat3(GetName() + "_combat_stage_three");
        m_combatStageThree.SetTarget(m_targetProvider);
        AddState(m_combatStageThree);
        var finalQTE = new FSMWaitState(GetName() + "_final_QTE_state");
        AddState(finalQTE);
        var startQTEState = new FSMSpiculusStartQTEState(GetName() + "_start_QTE_state");
        AddState(startQTEState);

        // initRule is the inversion of the target-exist rule; the combat and QTE states use it to
        // return to m_init when the target is gone.
        var targetAppearRule = new FSMTargetExistRule(GetName() + "_has_target_rule");
        targetAppearRule.SetPriority(-600);
        var initRule= new FSMInvertRule(targetAppearRule);
        initRule.SetPriority(-600);
        // The stage flags get priorities from -8000 down to -8300 and SetOnFinish(false); only
        // m_stage5Rule is ever cleared in this class.
        m_stage2Rule = new FSMSimpleRule(GetName() + "_stage_2_rule");
        m_stage2Rule.SetOnFinish(false);
        m_stage2Rule.SetPriority(-8000);
        m_stage3Rule = new FSMSimpleRule(GetName() + "_stage_3_rule");
        m_stage3Rule.SetOnFinish(false);
        m_stage3Rule.SetPriority(-8100);
        m_stage4Rule = new FSMSimpleRule(GetName() + "_stage_4_rule");
        m_stage4Rule.SetOnFinish(false);
        m_stage4Rule.SetPriority(-8200);
        m_stage5Rule = new FSMSimpleRule(GetName() + "_stage_5_rule");
        m_stage5Rule.SetOnFinish(false);
        m_stage5Rule.SetPriority(-8300);
        // qteRule and its inversion share -8500, so finalQTE is entered and left by the same
        // dagger QTE check.
        var qteRule = new FSMSpiculusDaggerQTERule(GetName() + "_dagger_QTE_rule");
        qteRule.SetPriority(-8500);
        var notQteRule = new FSMInvertRule(qteRule);
        notQteRule.SetPriority(-8500);
        

        AddRuleToState(m_init, m_combat, targetAppearRule);
        AddRuleToState(m_init, neutralState, m_trueRule);

        AddRuleToState(neutralState, m_idleState, m_idleRule);
        AddRuleToState(neutralState, m_moveToPointState, m_moveToPointRule);
        AddRuleToState(neutralState, m_deadState, m_deadRule);
        AddRuleToState(neutralState, m_combat, targetAppearRule);
        AddRuleToState(neutralState, neutralState, m_trueRule);


        // The stage-three edge is listed before stage two, and neither flag is cleared, so after
        // losing and regaining the target, combat resumes at the highest stage reached.
        AddRuleToState(m_combat, m_combatStageThree, m_stage3Rule);
        AddRuleToState(m_combat, m_combatStageTwo, m_stage2Rule);
        AddRuleToState(m_combat, m_combatStageOne, m_trueRule);

        AddRuleToState(m_combatStageOne, m_deadState, m_deadRule);
        AddRuleToState(m_combatStageOne, m_idleState, m_idleRule);
        AddRuleToState(m_combatStageOne, m_moveToPointState, m_moveToPointRule);
        AddRuleToState(m_combatStageOne, m_init, initRule);
        AddRuleToState(m_combatStageOne, m_combatStageTwo, m_stage2Rule);
        AddRuleToState(m_combatStageOne, m_combatStageOne, m_trueRule);

        AddRuleToState(m_combatStageTwo, m_deadState, m_deadRule);
        AddRuleToState(m_combatStageTwo, m_idleState, m_idleRule);
        AddRuleToState(m_combatStageTwo, m_moveToPointState, m_moveToPointRule);
        AddRuleToState(m_combatStageTwo, m_init, initRule);
        AddRuleToState(m_combatStageTwo, m_combatStageThree, m_stage3Rule);
        AddRuleToState(m_combatStageTwo, m_combatStageTwo, m_trueRule);

        AddRuleToState(m_combatStageThree, m_deadState, m_deadRule);
        AddRuleToState(m_combatStageThree, m_idleState, m_idleRule);
        AddRuleToState(m_combatStageThree, m_moveToPointState, m_moveToPointRule);
        AddRuleToState(m_combatStageThree, m_init, initRule);
        AddRuleToState(m_combatStageThree, finalQTE, qteRule);
        // Stage three leaves for startQTEState only while m_stage5Rule is set, which stays true
        // only until the next Tick has run base.Tick.
        AddRuleToState(m_combatStageThree, startQTEState, m_stage5Rule);
        AddRuleToState(m_combatStageThree, m_combatStageThree, m_trueRule);

        AddRuleToState(finalQTE, m_deadState, m_deadRule);
        AddRuleToState(finalQTE, m_idleState, m_idleRule);
        AddRuleToState(finalQTE, m_moveToPointState, m_moveToPointRule);
        AddRuleToState(finalQTE, m_init, initRule);
        // finalQTE returns to stage three once qteRule no longer holds.
        AddRuleToState(finalQTE, m_combatStageThree, notQteRule);
        AddRuleToState(finalQTE, finalQTE, m_trueRule);

        AddRuleToState(startQTEState, m_deadState, m_deadRule);
        AddRuleToState(startQTEState, m_idleState, m_idleRule);
        AddRuleToState(startQTEState, m_moveToPointState, m_moveToPointRule);
        AddRuleToState(startQTEState, m_init, initRule);
        AddRuleToState(startQTEState, finalQTE, qteRule);
        AddRuleToState(startQTEState, startQTEState, m_trueRule);
	}

	/// <summary>
	/// Subscribes OnNewStage after the base start; the as-cast assumes the character's health is a
	/// HealthControllerBoss, since hscb is used unchecked.
	/// </summary>
	public override void OnStateStarted()
	{
		base.OnStateStarted();
		HealthControllerBoss hscb = GetCallback().GetChar().GetHealth() as HealthControllerBoss;
		hscb.EventBorderLock += OnNewStage;
	}

	public override void OnStateFinished()
	{
		base.OnStateFinished();
		HealthControllerBoss hscb = GetCallback().GetChar().GetHealth() as HealthControllerBoss;
		hscb.EventBorderLock -= OnNewStage;
	}

    /// <summary>
    /// Ignores its arguments and sets the first unset flag in order, so progress follows the count
    /// of events: the first sets stage 2, the second stage 3, the third stage 4, the fourth stage
    /// 5. Because Tick clears stage 5, each later event sets it again.
    /// </summary>
    private void OnNewStage(HealthControllerBoss hc, int stage, float health)
	{
        if (!m_stage2Rule.GetResult())
        {
            m_stage2Rule.SetResult(true);
        }
        else if (!m_stage3Rule.GetResult())
        {
            m_stage3Rule.SetResult(true);
        }
        else if (!m_stage4Rule.GetResult())
        {
            m_stage4Rule.SetResult(true);
        }
        else if (!m_stage5Rule.GetResult())
        {
            m_stage5Rule.SetResult(true);
        }
	}

    /// <summary>
    /// Clears m_stage5Rule after base.Tick, so a set from OnNewStage lasts until the end of the
    /// next tick.
    /// </summary>
    public override void Tick(float delta)
    {
        base.Tick(delta);
        m_stage5Rule.SetResult(false);
    }
}
