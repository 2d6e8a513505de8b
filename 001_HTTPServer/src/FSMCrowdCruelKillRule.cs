/*
 * Flags a cruel kill when the state's character lands a super punch that leaves the target dead.
 * SetActive subscribes to that character's punch event and clears the flag.
 */
using UnityEngine;
using System;

[Serializable]
public class FSMCrowdCruelKillRule : FSMRule
{
  //flags
  bool m_triggered = false;

  public FSMCrowdCruelKillRule() : base("crowd_cruel_kill_rule")
  {
    SetOnFinish( false );
  }

  public override void SetActive(bool active, FSMState state)
  {
    base.SetActive( active, state );
    if( active )
    {
      state.GetCallback().GetChar().EventCharacterPunch += OnCharacterPunch;
    }
    else
    {
      state.GetCallback().GetChar().EventCharacterPunch -= OnCharacterPunch;
    }
    m_triggered = false;
  }

  //events
  public void OnCharacterPunch(Character current, Character target, Punchable.PunchInfo sendPunchInfo)
  {
    if(!sendPunchInfo.IsSuper())
    {
      return;
    }

    // Once set, the flag stays true through later punches and checks until SetActive runs again.
    if(!m_triggered)
    {
      m_triggered = target.GetHealth().IsDead();
    }
  }

  protected override bool CheckTriggered(FSMState state)
  {
    if(m_triggered)
    {      
      return true;
    }
    return false;
  }
}
