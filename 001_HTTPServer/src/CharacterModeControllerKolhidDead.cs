/*
 * Dead mode: activation restarts the Dead task from time 0, unbreakable at Realtime priority, and
 * queues it; Tick does nothing, so the task plays until the mode changes.
 */
using UnityEngine;

[System.Serializable]
public class CharacterModeControllerKolhidDead : CharacterModeControllerKolhid
{
	public CharacterModeControllerKolhidDead() : base(Type.Dead)
	{
	}

	public override void Init(CharacterLocomotion locomotion)
	{
		base.Init(locomotion);
		
		m_idDead = GetTaskID("Dead");	
	}
		
	public override void OnActivate()
	{
		base.OnActivate();
		
		m_tasks[m_idDead].SetCurrentTime(0);
		m_tasks[m_idDead].SetCanBreak(false);
		m_tasks[m_idDead].SetPriority(CharacterTask.Priority.Realtime);		
		QueueTask(m_idDead, true);		
	}
	
	public override void Tick()
	{
	}	
}
