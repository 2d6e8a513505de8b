/*
 * Waits a fixed three seconds of game time with messages hidden, then marks itself done and shows
 * messages again; m_forceDone can end it earlier.
 */
using UnityEngine;
using System;

[Serializable]
public class TutorialTaskEmpty : TutorialTask
{
	float m_finishTime;
	float m_timer = 3.0f;

	public override void Init(TutorialManager.TutorialHands hands, Atlas joystickAtlas, Atlas keyboardAtlas)
	{
		Init(hands, TaskName.TN_empty, joystickAtlas, keyboardAtlas);
	}

	protected override void Init(TutorialManager.TutorialHands hands, TaskName name, Atlas joystickAtlas, Atlas keyboardAtlas)
	{
		base.Init(hands, name, joystickAtlas, keyboardAtlas);
	}

	protected override bool IsDone()
	{
		// Compares against Time.time, so it follows game time; activation at 10.0 s finishes at
		// 13.0 s.
		if(Time.time >= m_finishTime)
			return true;

		return false;
	}

	public override void Tick()
	{
		if (m_active == true)
		{
			if (IsDone() || m_forceDone)
			{
				m_active = false;
				m_done = true;
				SingletonGameObject<MessageManager>.Instance.SetActive(true);
			}
		}
	}

	public override void SetActive(CursorController.InputType lastInputType)
	{
		SingletonGameObject<MessageManager>.Instance.SetActive(false);
		m_active = true;
		// SetActive replaces the base activation entirely; it only hides messages and starts the
		// timer.
		m_finishTime = Time.time + m_timer;
	}
}
