/*
 * Flags a trap kill by the state's character. While active, the rule listens to every death
 * through CharacterManager and sets the flag when the death info credits that character with
 * killing an enemy by trap. The flag stays set until SetActive runs again.
 */
using UnityEngine;
using System;

[Serializable]
public class FSMCrowdKillInTrapRule : FSMRule
{
  //flags
  bool m_triggered = false;

    public FSMCrowdKillInTrapRule() : base("crowd_killtrap_rule")
  {
    SetOnFinish( false );
  }

  public override void SetActive(bool active, FSMState state)
  {
    base.SetActive(active, state);
    if( active )
    {
      SingletonManual<CharacterManager>.Instance.EventCharacterDeath += OnCharacterDead;
    }
    else
    {
      SingletonManual<CharacterManager>.Instance.EventCharacterDeath -= OnCharacterDead;
    }
    m_triggered = false;
  }

  //events
  public void OnCharacterDead(Character victim, CharacterDeadInfo deadInfo)
  {
    if(!deadInfo.IsCharKillEnemyByTrap(GetState().GetCallback().GetChar()))
    {
      return;
    }

    m_triggered = true;
  }

  protected override bool CheckTriggered(FSMState state)
  {
    return m_triggered;
  }
}
