/*
 * Fires the cutter-broken transition once per broken cutter on the state's character. SetActive
 * registers the rule as that character's diverse listener and clears the flag, and OnCutterBroken
 * sets it. CheckTriggered clears the flag as it reports true, so the next check returns false.
 */
using System;

[Serializable]
public class FSMCrowdCutterBrokenRule : FSMRule, ICharacterDiverseListener
{
  bool m_triggered = false;

  public FSMCrowdCutterBrokenRule() : base("crowd_cutter_broken_rule")
  {
  }

  public override void SetActive(bool active, FSMState state)
  {
    base.SetActive(active, state);
    if( active )
    {
      state.GetCallback().GetChar().GetDiverseListeners().AddListener( this );
    }
    else
    {
      state.GetCallback().GetChar().GetDiverseListeners().RemoveListener( this );
    }
    m_triggered = false;
  }

  public void OnCutterBrokenPart(Character character, Cutter cutter) {}

  public void OnCutterBroken(Character character, Cutter cutter)
  {
    m_triggered = true;
  }

  public void OnPlayerNeutralStep() { }

  public void OnPlayerStaminaUse(float percent) { }

  protected override bool CheckTriggered(FSMState state)
  {
    if(m_triggered)
    {      
      m_triggered = false;
      return true;
    }
    return false;
  }
}
