/*
 * Fires once each time a cutter part breaks on the state's character. SetActive registers the rule
 * as a diverse listener and clears the flag, and OnCutterBrokenPart sets it. CheckTriggered
 * consumes the flag as it reports true, and the other listener callbacks do nothing.
 */
using System;

[Serializable]
public class FSMCrowdCutterPartBrokenRule : FSMRule, ICharacterDiverseListener
{
  bool m_triggered = false;

  public FSMCrowdCutterPartBrokenRule() : base("crowd_cutter_part_broken_rule")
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

  public void OnCutterBrokenPart(Character character, Cutter cutter) 
  {
    m_triggered = true;
  }

  public void OnCutterBroken(Character character, Cutter cutter){}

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
