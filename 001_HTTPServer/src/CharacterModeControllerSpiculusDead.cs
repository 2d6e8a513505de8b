/*
 * Dead mode restarts the Dead task at time 0 when activated, unbreakable and at Realtime priority,
 * and its empty Tick leaves that task to play out.
 */
using System;
using UnityEngine;

[Serializable]
public class CharacterModeControllerSpiculusDead : CharacterModeControllerSpiculus
{
	public CharacterModeControllerSpiculusDead(): base(Type.Dead) {}

	/// <summary>
	/// Инициалиазция контроллера.
	/// </summary>
	public override void Init(CharacterLocomotion locomotion)
	{
		base.Init(locomotion);

		m_idDead = GetTaskID("Dead");
	}

	public override void OnActivate()
	{
		base.OnActivate();

		m_tasks[m_idDead].SetCurrentTime(0.0f);
		m_tasks[m_idDead].SetCanBreak(false);
		m_tasks[m_idDead].SetPriority(CharacterTask.Priority.Realtime);
		QueueTask(m_idDead, true);
	}

	public override void Tick()
	{
	}
}
