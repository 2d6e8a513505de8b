/*
 * Builds the crowd's mood state machine. The constructor creates one FSMCrowdMoodState per mood
 * and one rule object per crowd event, each with a priority, and wires transitions with
 * AddRuleToState(from, to, rule). Rule instances are shared, so a single object guards transitions
 * out of many states. Init makes m_neutral the starting state, hands m_crowdObject to every state
 * and then copies m_up into the five *Up states, so m_crowdObject must be assigned before it runs.
 * ResetRules resets only the neutral and negative rules.
 */
using UnityEngine;
using System;

[Serializable]
public class FSMCrowd : FSM
{
  /// <summary>
  /// Scene object that Init passes to every state; it must be assigned before Init runs.
  /// </summary>
  public GameObject m_crowdObject;

  /// <summary>
  /// Every mood state is registered with AddState in the constructor except m_up, which only serves
  /// as the source of the copies in Init.
  /// </summary>
  public FSMCrowdMoodState m_neutral;
  public FSMCrowdMoodState m_negotive;
  public FSMCrowdMoodState m_knockdown;
  public FSMCrowdMoodState m_kill;
  public FSMCrowdMoodState m_trapKill;
  public FSMCrowdMoodState m_cruelkill;
  public FSMCrowdMoodState m_triumph;
  public FSMCrowdMoodState m_down;
  public FSMCrowdMoodState m_up;
  public FSMCrowdMoodState m_win;
  public FSMCrowdMoodState m_cutterPartBroken;
  public FSMCrowdMoodState m_cutterBroken;

  /// <summary>
  /// m_killUp, m_cruelkillUp, m_triumphUp and m_trapKillUp each have a single outgoing transition,
  /// under m_trueRule, into their matching main state.
  /// </summary>
  FSMCrowdMoodState m_knockdownUp;
  FSMCrowdMoodState m_killUp;
  FSMCrowdMoodState m_trapKillUp;
  FSMCrowdMoodState m_cruelkillUp;
  FSMCrowdMoodState m_triumphUp;

  /// <summary>
  /// Used for transitions such as m_kill to m_down, m_knockdown back to m_neutral and each *Up
  /// state into its main state.
  /// </summary>
  FSMTrueRule m_trueRule;
  /// <summary>
  /// Each rule instance is reused on every transition it guards, across many source states.
  /// </summary>
  public FSMCrowdNeutralRule m_neutralRule;
  public FSMCrowdNegotiveRule m_negotiveRule;
  public FSMCrowdKnockdownRule m_knockdownRule;
  public FSMCrowdKillRule m_killRule;
  public FSMCrowdKillInTrapRule m_trapKillRule;
  public FSMCrowdCruelKillRule m_cruelkillRule;
  public FSMCrowdMultiKillRule m_multikillRule;
  public FSMCrowdCutterBrokenRule m_cutterBrokenRule;
  public FSMCrowdCutterPartBrokenRule m_cutterPartBrokenRule;
  FSMCrowdTriumphRule m_triumphRule;
  FSMCrowdWinRule m_winRule;

  /// <summary>
  /// Two instances of one class, built with true and false; the true one leads to m_cruelkillUp and
  /// the false one to m_knockdown.
  /// </summary>
  public FSMCrowdKillWithMasterComboRule m_killWithMasterComboRule;
  public FSMCrowdKillWithMasterComboRule m_punchWithMasterComboRule;

  public FSMCrowd() : base("fsm_crowd")
  {
    ////////////////states//////////////////
    m_up = new FSMCrowdMoodState("up_state");

    m_neutral = new FSMCrowdMoodState("neutral_state");
    AddState(m_neutral);

    m_negotive = new FSMCrowdMoodState("negotive_state");
    // Only m_negotive gets a state type set here; the other states keep the class default.
    m_negotive.SetStateType(FSMCrowdMoodState.StateType.Negotive);
    AddState(m_negotive);

    m_knockdown = new FSMCrowdMoodState("knockdown_state");
    AddState(m_knockdown);
    m_cutterPartBroken = new FSMCrowdMoodState("cutter_part_broken_state");
    AddState(m_cutterPartBroken);
    m_cutterBroken = new FSMCrowdMoodState("cutter_broken_state");
    AddState(m_cutterBroken);

    m_knockdownUp = new FSMCrowdMoodState("knockdownUp_state");
    AddState(m_knockdownUp);

    m_kill = new FSMCrowdMoodState("kill_state");
    AddState(m_kill);

    m_killUp = new FSMCrowdMoodState("killUp_state");
    AddState(m_killUp);

    m_cruelkill = new FSMCrowdMoodState("cruelkill_state");
    AddState(m_cruelkill);

    m_cruelkillUp = new FSMCrowdMoodState("cruelkillUp_state");
    AddState(m_cruelkillUp);

    m_triumph = new FSMCrowdMoodState("triumph_state");
    AddState(m_triumph);

    m_triumphUp = new FSMCrowdMoodState("triumphUp_state");
    AddState(m_triumphUp);

    m_down = new FSMCrowdMoodState("down_state");
    AddState(m_down);

    m_win = new FSMCrowdMoodState("win_state");
    AddState(m_win);

    m_trapKill = new FSMCrowdMoodState("trap_kill_state");
    AddState(m_trapKill);

    m_trapKillUp = new FSMCrowdMoodState("trap_killUp_state");
    AddState(m_trapKillUp);
    //////////////////////////////////////

    ////////////rules/////////////////////
    m_trueRule = new FSMTrueRule("true_rule");
    // Priority values set here run from 0 for the multi-kill rule to 100 for m_trueRule; several
    // rules share 5, 10 or 20.
    m_trueRule.SetPriority(100);

    m_neutralRule = new FSMCrowdNeutralRule();
    m_neutralRule.SetPriority(10);

    m_negotiveRule = new FSMCrowdNegotiveRule();
    m_negotiveRule.SetPriority(10);

    m_knockdownRule = new FSMCrowdKnockdownRule();
    m_knockdownRule.SetPriority(20);

    m_triumphRule = new FSMCrowdTriumphRule();
    m_triumphRule.SetPriority(10);

    m_winRule = new FSMCrowdWinRule();
    m_winRule.SetPriority(10);

    m_killRule = new FSMCrowdKillRule();
    m_killRule.SetPriority(5);

    m_trapKillRule = new FSMCrowdKillInTrapRule();
    m_trapKillRule.SetPriority(3);

    m_cruelkillRule = new FSMCrowdCruelKillRule();
    m_cruelkillRule.SetPriority(2);

    m_multikillRule = new FSMCrowdMultiKillRule();
    m_multikillRule.SetPriority(0);

    m_cutterBrokenRule = new FSMCrowdCutterBrokenRule();
    m_cutterBrokenRule.SetPriority(5);

    m_cutterPartBrokenRule = new FSMCrowdCutterPartBrokenRule();
    m_cutterPartBrokenRule.SetPriority(20);

    m_killWithMasterComboRule = new FSMCrowdKillWithMasterComboRule(true);
    m_killWithMasterComboRule.SetPriority(5);

    m_punchWithMasterComboRule = new FSMCrowdKillWithMasterComboRule(false);
    m_punchWithMasterComboRule.SetPriority(6);
    ////////////////////////////////////////

    ///////////////transitions///////////////
    AddRuleToState(m_neutral, m_negotive, m_negotiveRule);
    // From neutral, each event rule leads to its mood: a knockdown or master-combo punch to
    // m_knockdown, a kill to m_killUp, and a cruel kill, multi-kill or master-combo kill to
    // m_cruelkillUp.
    AddRuleToState(m_neutral, m_knockdown, m_knockdownRule);
    AddRuleToState(m_neutral, m_knockdown, m_punchWithMasterComboRule);
    AddRuleToState(m_neutral, m_cutterPartBroken, m_cutterPartBrokenRule);
    AddRuleToState(m_neutral, m_cutterBroken, m_cutterBrokenRule);
    AddRuleToState(m_neutral, m_killUp, m_killRule);
    AddRuleToState(m_neutral, m_trapKillUp, m_trapKillRule);
    AddRuleToState(m_neutral, m_cruelkillUp, m_cruelkillRule);
    AddRuleToState(m_neutral, m_cruelkillUp, m_multikillRule);
    AddRuleToState(m_neutral, m_cruelkillUp, m_killWithMasterComboRule);
    AddRuleToState(m_neutral, m_triumphUp, m_triumphRule);
    // m_neutral loops onto itself under either the neutral rule or m_trueRule; only the negative
    // rule leads to m_negotive.
    AddRuleToState(m_neutral, m_neutral, m_neutralRule);
    AddRuleToState(m_neutral, m_neutral, m_trueRule);
    AddRuleToState(m_neutral, m_win, m_winRule);

    // m_negotive has the same event transitions as m_neutral but no way back to m_neutral: it
    // loops on m_trueRule and leaves only on an event rule.
    AddRuleToState(m_negotive, m_knockdown, m_knockdownRule);
    AddRuleToState(m_negotive, m_knockdown, m_punchWithMasterComboRule);
    AddRuleToState(m_negotive, m_cutterPartBroken, m_cutterPartBrokenRule);
    AddRuleToState(m_negotive, m_cutterBroken, m_cutterBrokenRule);
    AddRuleToState(m_negotive, m_killUp, m_killRule);
    AddRuleToState(m_negotive, m_trapKillUp, m_trapKillRule);
    AddRuleToState(m_negotive, m_cruelkillUp, m_cruelkillRule);
    AddRuleToState(m_negotive, m_cruelkillUp, m_multikillRule);
    AddRuleToState(m_negotive, m_cruelkillUp, m_killWithMasterComboRule);
    AddRuleToState(m_negotive, m_triumphUp, m_triumphRule);
    AddRuleToState(m_negotive, m_negotive, m_trueRule);
    AddRuleToState(m_negotive, m_win, m_winRule);

    // m_knockdown returns to m_neutral under m_trueRule and re-enters itself on a further
    // knockdown or master-combo punch.
    AddRuleToState(m_knockdown, m_neutral, m_trueRule);
    AddRuleToState(m_knockdown, m_knockdown, m_knockdownRule);
    AddRuleToState(m_knockdown, m_knockdown, m_punchWithMasterComboRule);
    AddRuleToState(m_knockdown, m_cutterPartBroken, m_cutterPartBrokenRule);
    AddRuleToState(m_knockdown, m_cutterBroken, m_cutterBrokenRule);
    AddRuleToState(m_knockdown, m_killUp, m_killRule);
    AddRuleToState(m_knockdown, m_trapKillUp, m_trapKillRule);
    AddRuleToState(m_knockdown, m_cruelkillUp, m_cruelkillRule);
    AddRuleToState(m_knockdown, m_cruelkillUp, m_multikillRule);
    AddRuleToState(m_knockdown, m_cruelkillUp, m_killWithMasterComboRule);
    AddRuleToState(m_knockdown, m_triumphUp, m_triumphRule);
    AddRuleToState(m_knockdown, m_win, m_winRule);

    // The cutter states return to m_neutral under m_trueRule and re-enter themselves when their
    // own rule fires again; they have no other exits.
    AddRuleToState(m_cutterPartBroken, m_neutral, m_trueRule);
    AddRuleToState(m_cutterPartBroken, m_cutterPartBroken, m_cutterPartBrokenRule);
    AddRuleToState(m_cutterBroken, m_neutral, m_trueRule);
    AddRuleToState(m_cutterBroken, m_cutterBroken, m_cutterBrokenRule);

    AddRuleToState(m_killUp, m_kill, m_trueRule);

    // In m_kill, and likewise in m_cruelkill, m_triumph and m_trapKill below, each knockdown,
    // cutter, kill, triumph and master-combo rule loops back into the same state, m_winRule goes
    // to m_win and m_trueRule goes to m_down.
    AddRuleToState(m_kill, m_down, m_trueRule);
    AddRuleToState(m_kill, m_kill, m_knockdownRule);
    AddRuleToState(m_kill, m_kill, m_cutterPartBrokenRule);
    AddRuleToState(m_kill, m_kill, m_cutterBrokenRule);
    AddRuleToState(m_kill, m_kill, m_killRule);
    AddRuleToState(m_kill, m_kill, m_cruelkillRule);
    AddRuleToState(m_kill, m_kill, m_multikillRule);
    AddRuleToState(m_kill, m_kill, m_triumphRule);
    AddRuleToState(m_kill, m_kill, m_trapKillRule);
    AddRuleToState(m_kill, m_kill, m_killWithMasterComboRule);
    AddRuleToState(m_kill, m_kill, m_punchWithMasterComboRule);
    AddRuleToState(m_kill, m_win, m_winRule);

    AddRuleToState(m_cruelkillUp, m_cruelkill, m_trueRule);

    AddRuleToState(m_cruelkill, m_down, m_trueRule);
    AddRuleToState(m_cruelkill, m_cruelkill, m_knockdownRule);
    AddRuleToState(m_cruelkill, m_cruelkill, m_cutterPartBrokenRule);
    AddRuleToState(m_cruelkill, m_cruelkill, m_cutterBrokenRule);
    AddRuleToState(m_cruelkill, m_cruelkill, m_killRule);
    AddRuleToState(m_cruelkill, m_cruelkill, m_cruelkillRule);
    AddRuleToState(m_cruelkill, m_cruelkill, m_multikillRule);
    AddRuleToState(m_cruelkill, m_cruelkill, m_triumphRule);
    AddRuleToState(m_cruelkill, m_cruelkill, m_trapKillRule);
    AddRuleToState(m_cruelkill, m_cruelkill, m_killWithMasterComboRule);
    AddRuleToState(m_cruelkill, m_cruelkill, m_punchWithMasterComboRule);
    AddRuleToState(m_cruelkill, m_win, m_winRule);

    AddRuleToState(m_triumphUp, m_triumph, m_trueRule);

    AddRuleToState(m_triumph, m_down, m_trueRule);
    AddRuleToState(m_triumph, m_triumph, m_knockdownRule);
    AddRuleToState(m_triumph, m_triumph, m_cutterPartBrokenRule);
    AddRuleToState(m_triumph, m_triumph, m_cutterBrokenRule);
    AddRuleToState(m_triumph, m_triumph, m_killRule);
    AddRuleToState(m_triumph, m_triumph, m_cruelkillRule);
    AddRuleToState(m_triumph, m_triumph, m_multikillRule);
    AddRuleToState(m_triumph, m_triumph, m_triumphRule);
    AddRuleToState(m_triumph, m_triumph, m_trapKillRule);
    AddRuleToState(m_triumph, m_triumph, m_killWithMasterComboRule);
    AddRuleToState(m_triumph, m_triumph, m_punchWithMasterComboRule);
    AddRuleToState(m_triumph, m_win, m_winRule);

    AddRuleToState(m_trapKillUp, m_trapKill, m_trueRule);

    AddRuleToState(m_trapKill, m_down, m_trueRule);
    AddRuleToState(m_trapKill, m_trapKill, m_knockdownRule);
    AddRuleToState(m_trapKill, m_trapKill, m_cutterPartBrokenRule);
    AddRuleToState(m_trapKill, m_trapKill, m_cutterBrokenRule);
    AddRuleToState(m_trapKill, m_trapKill, m_killRule);
    AddRuleToState(m_trapKill, m_trapKill, m_cruelkillRule);
    AddRuleToState(m_trapKill, m_trapKill, m_multikillRule);
    AddRuleToState(m_trapKill, m_trapKill, m_triumphRule);
    AddRuleToState(m_trapKill, m_trapKill, m_trapKillRule);
    AddRuleToState(m_trapKill, m_trapKill, m_killWithMasterComboRule);
    AddRuleToState(m_trapKill, m_trapKill, m_punchWithMasterComboRule);
    AddRuleToState(m_trapKill, m_win, m_winRule);

    // m_win leaves only to m_down, under m_trueRule.
    AddRuleToState(m_win, m_down, m_trueRule);

    // m_down has the same event transitions as m_neutral and returns to m_neutral under the
    // neutral rule or m_trueRule, or to m_negotive under the negative rule.
    AddRuleToState(m_down, m_negotive, m_negotiveRule);
    AddRuleToState(m_down, m_knockdown, m_knockdownRule);
    AddRuleToState(m_down, m_knockdown, m_punchWithMasterComboRule);
    AddRuleToState(m_down, m_cutterPartBroken, m_cutterPartBrokenRule);
    AddRuleToState(m_down, m_cutterBroken, m_cutterBrokenRule);
    AddRuleToState(m_down, m_killUp, m_killRule);
    AddRuleToState(m_down, m_trapKillUp, m_trapKillRule);
    AddRuleToState(m_down, m_cruelkillUp, m_cruelkillRule);
    AddRuleToState(m_down, m_cruelkillUp, m_multikillRule);
    AddRuleToState(m_down, m_cruelkillUp, m_killWithMasterComboRule);
    AddRuleToState(m_down, m_triumphUp, m_triumphRule);
    AddRuleToState(m_down, m_neutral, m_neutralRule);
    AddRuleToState(m_down, m_neutral, m_trueRule);
    AddRuleToState(m_down, m_win, m_winRule);
    /////////////////////////////////////////
  }

  /// <summary>
  /// Sets m_neutral as the starting state and gives every state, m_up included, the crowd object
  /// before the copies below; it returns true unconditionally.
  /// </summary>
  protected override bool Init()
  {
    SetInitial(m_neutral);

    m_neutral.SetControlledObject(m_crowdObject);

    m_negotive.SetControlledObject(m_crowdObject);

    m_knockdown.SetControlledObject(m_crowdObject);

    m_kill.SetControlledObject(m_crowdObject);

    m_cruelkill.SetControlledObject(m_crowdObject);

    m_triumph.SetControlledObject(m_crowdObject);

    m_knockdownUp.SetControlledObject(m_crowdObject);
    m_killUp.SetControlledObject(m_crowdObject);
    m_cruelkillUp.SetControlledObject(m_crowdObject);
    m_triumphUp.SetControlledObject(m_crowdObject);

    m_down.SetControlledObject(m_crowdObject);
    m_up.SetControlledObject(m_crowdObject);

    m_win.SetControlledObject(m_crowdObject);

    m_trapKill.SetControlledObject(m_crowdObject);
    m_trapKillUp.SetControlledObject(m_crowdObject);

    m_cutterPartBroken.SetControlledObject(m_crowdObject);
    m_cutterBroken.SetControlledObject(m_crowdObject);

    // Copy runs after each state has its controlled object, so the object held by m_up carries
    // into these copies.
    m_knockdownUp.Copy(ref m_up);
    m_killUp.Copy(ref m_up);
    m_cruelkillUp.Copy(ref m_up);
    m_triumphUp.Copy(ref m_up);
    m_trapKillUp.Copy(ref m_up);

    return true;
  }

  /// <summary>
  /// The kill, trap kill, cruel kill and cutter rules shown here clear their flags in SetActive
  /// instead.
  /// </summary>
  public void ResetRules()
  {
    m_negotiveRule.ResetRule();
    m_neutralRule.ResetRule();
  }
}
