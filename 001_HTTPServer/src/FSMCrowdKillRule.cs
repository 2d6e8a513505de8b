/*
 * Flags any enemy kill by the state's character, heard through CharacterManager's death event
 * while the rule is active. The OR keeps the flag true through later deaths until SetActive clears
 * it.
 */
using System;

[Serializable]
public class FSMCrowdKillRule : FSMRule
{ 
  private bool m_triggered = false;

  public FSMCrowdKillRule() : base("crowd_kill_rule")
  { 
    SetOnFinish(false);
  }

  public override void SetActive(bool active, FSMState state)
  {
    base.SetActive(active, state);

    if(active)
    {
      SingletonManual<CharacterManager>.Instance.EventCharacterDeath += OnCharacterDeath;
    }
    else
    {
      SingletonManual<CharacterManager>.Instance.EventCharacterDeath -= OnCharacterDeath;
    }

    m_triggered = false;
  }

  protected override bool CheckTriggered(FSMState state)
  {
    if (m_triggered)
    {       
      return true;
    }

    return false;
  }

  private void OnCharacterDeath(Character target, CharacterDeadInfo deadInfo)
  {
    m_triggered |= deadInfo.IsCharKillEnemy(GetState().GetCallback().GetChar());
  }
}
