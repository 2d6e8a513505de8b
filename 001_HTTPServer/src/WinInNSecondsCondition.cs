/*
 * Star goal for winning within m_maxSeconds. Init records the start time and subscribes to game
 * end. Tick posts a failure message once elapsed time passes the limit. OnGameEnded awards the
 * goal only if the limit was never passed.
 */
using System;
using UnityEngine;

public class WinInNSecondsCondition : StarCondition
{
	[SerializeField]
	private int m_maxSeconds;

	private float m_startTime;
	/// <summary>
	/// Cleared either on timeout or at game end, so the failure message and the award each happen
	/// at most once.
	/// </summary>
	private bool m_active = true;

	public WinInNSecondsCondition()
	{
	
	}
	
	public override void Init()
	{
		SingletonGameObject<GameManager>.Instance.EventGameEnded += OnGameEnded;
		m_startTime = Time.time;
	}

	public override void Tick()
	{
		if (SingletonManual<GameOverManager>.Instance.IsGameOver())
		{
			return;
		}

		if (m_active)
		{
			float current = Time.time - m_startTime;
			// The comparison is strict: with m_maxSeconds 60, an elapsed time of exactly 60 still
			// counts as within the limit.
			if (current > m_maxSeconds)
			{
				m_active = false;
				SingletonGameObject<MessageManager>.Instance.AddMessage(false, Description);
			}
		}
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

	public override string Description
	{
		get 
		{
			string text = GetLocalizadeDescription();
			return text.Replace("{n}", m_maxSeconds.ToString());
		}
	}

	public override string DescriptionEnd
	{
		get 
		{
			string text = GetLocalizadeDescriptionEnd();
			return text.Replace("{n}", m_maxSeconds.ToString());
		}
	}

	public override void DrawGUI()
	{
	}
}
