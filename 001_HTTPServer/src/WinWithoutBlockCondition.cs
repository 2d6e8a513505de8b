/*
 * Star goal for winning without a single shield block. Tick watches the session shield-block
 * statistic and, on the first block, posts a failure message and deactivates. The game-end handler
 * unsubscribes itself and marks the goal achieved only if it is still active.
 */
using UnityEngine;

public class WinWithoutBlockCondition : StarCondition
{
	/// <summary>
	/// Starts true and only ever goes false, so the failure message is posted at most once.
	/// </summary>
	private bool m_active = true;

	public WinWithoutBlockCondition()
	{
	}

	public override void Init()
	{
		SingletonGameObject<GameManager>.Instance.EventGameEnded += OnGameEnded;
	}

	public void OnGameEnded(GameEndOptions e)
	{
		SingletonGameObject<GameManager>.Instance.EventGameEnded -= OnGameEnded;

		if (m_active)
		{
			m_achieved = true;
			m_active = false;
			if (e.IsVictory())
			{
				SingletonGameObject<MessageManager>.Instance.AddMessage(true, Description);
			}
		}		
	}

	public override void Tick()
	{
		if (m_active && SingletonGameObject<GameManager>.Instance.GetCurrentSession().GetStatistics()[StGoodFighting.Key.st_shield_block] > 0)
		{
			SingletonGameObject<MessageManager>.Instance.AddMessage(false, Description);
			m_active = false;
		}
	}

	public override void DrawGUI()
	{
	}

	public override string Description
	{
		get
		{
			return GetLocalizadeDescription();
		}
	}

	public override string DescriptionEnd
	{
		get 
		{
			return GetLocalizadeDescriptionEnd();
		}
	}
}
