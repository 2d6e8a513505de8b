/*
 * Handles the druid's dead mode: on activation it restarts the Dead task at time zero, makes it
 * unbreakable and queues it at Realtime priority, and its Tick does nothing.
 */
using UnityEngine;

[System.Serializable]
public class CharacterModeControllerDruidDead : CharacterModeControllerDruid
{
  public CharacterModeControllerDruidDead() : base(CharacterModeControllerDruid.Type.Dead) { }

  public override void Init(CharacterLocomotion locomotion)
  {
    base.Init(locomotion);
		m_idDead = GetTaskID("Dead");
  }

  public override void OnActivate()
  {
    base.OnActivate();

    m_tasks[m_idDead].SetCurrentTime(0f);
    m_tasks[m_idDead].SetCanBreak(false);
		m_tasks[m_idDead].SetPriority(CharacterTask.Priority.Realtime);
    QueueTask(m_idDead, true);
  }

  public override void Tick()
  {
  }
}
