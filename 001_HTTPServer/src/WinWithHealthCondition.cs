/*
 * Star goal for ending the game with at least m_healthPercent health. Tick samples the player's
 * health percentage each frame. The one-shot game-end handler then compares the last sample with
 * the threshold.
 */
using System;
using UnityEngine;

public class WinWithHealthCondition : StarCondition
{
	[SerializeField]
	private int m_healthPercent;

	public WinWithHealthCondition()
	{
	}

	public override void Init()
	{
		SingletonGameObject<GameManager>.Instance.EventGameEnded += OnGameEnded;
	}

	public void OnGameEnded(GameEndOptions e)
	{
		SingletonGameObject<GameManager>.Instance.EventGameEnded -= OnGameEnded;

		if (m_curProgress >= m_healthPercent)
		{
			// Set whenever the threshold holds, even on a defeat. Only the success message depends
			// on victory.
			m_achieved = true;
			
			if (e.IsVictory())
			{				
				SingletonGameObject<MessageManager>.Instance.AddMessage(true, Description);
			}
		}		
	}

	public override void Tick()
	{
		// The cast truncates, so 79.9 percent is stored as 79.
		m_curProgress = (int)CharacterManager.Instance.GetPlayer().GetHealth().GetCurrentHealthInPercent ();
	}

	public override void DrawGUI()
	{
	}

	public override string Description
	{
		get
		{
			string text = GetLocalizadeDescription();
			return text.Replace("{n}", m_healthPercent.ToString());
		}
	}

	public override string DescriptionEnd
	{
		get 
		{
			string text = GetLocalizadeDescriptionEnd();
			return text.Replace("{n}", m_healthPercent.ToString() + "%(" + m_curProgress + "%)");
		}
	}
}
