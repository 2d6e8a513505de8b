/*
 * A step that never completes from player input: it hides messages on activation and ends only
 * when m_forceDone is set, then shows messages again.
 */
using UnityEngine;
using System;

[Serializable]
public class TutorialTaskGoToMacler : TutorialTask
{
	public override void Init(TutorialManager.TutorialHands hands, Atlas joystickAtlas, Atlas keyboardAtlas)
	{
		Init(hands, TaskName.TN_goToMacler, joystickAtlas, keyboardAtlas);
	}

	protected override void Init(TutorialManager.TutorialHands hands, TaskName name, Atlas joystickAtlas, Atlas keyboardAtlas)
	{
		base.Init(hands, name, joystickAtlas, keyboardAtlas);
	}

	protected override bool IsDone()
	{
		// Always false; the task waits for m_forceDone alone.
		return false;
	}

	public override void Tick()
	{
		if (m_active == true)
		{
			if (m_forceDone)
			{
				m_active = false;
				m_done = true;
				SingletonGameObject<MessageManager>.Instance.SetActive(true);

				return;
			}
		}
	}

	public override void SetActive(CursorController.InputType lastInputType)
	{
		SingletonGameObject<MessageManager>.Instance.SetActive(false);
		m_active = true;
		// This activation skips the base SetActive and turns off m_needDrawAlpha.
		m_needDrawAlpha = false;
	}
}
