/*
 * Star goal met by making a kill within m_time seconds of Init. The session notifies OnKill
 * through the listener added in Init and removed in DeInit. Tick watches the clock. When time runs
 * out first, it posts the Description with false instead of true and stops the condition through
 * m_isActive.
 */
using UnityEngine;

public class FirstKillCondition : StarCondition, IKillSessionListener
{
	[SerializeField]
	private int m_time;
	private float m_startTime;
	/// <summary>
	/// Cleared either by a successful kill or by the timeout, so at most one of the two outcomes is
	/// ever posted.
	/// </summary>
	private bool m_isActive = true;

	public FirstKillCondition()
	{
	}

	public override void	Init()
	{
		SingletonGameObject<GameManager>.Instance.GetCurrentSession().AddListener(this);
		// The time window starts when Init runs, not when the object is constructed.
		m_startTime = Time.time;
	}
	
	public override void	DeInit()
	{
		SingletonGameObject<GameManager>.Instance.GetCurrentSession().RemoveListener(this);
	}
	
	public override void Tick()
	{
		if (!m_isActive)
			return;

		// The elapsed time is truncated to whole seconds. With m_time of 30, 29.9 s counts as 29,
		// and the timeout fires once 30.0 s have passed.
		if ((int)(Time.time - m_startTime) >= m_time)
		{
			m_isActive = false;
			SingletonGameObject<MessageManager>.Instance.AddMessage(false, Description);
		}
	}

	public override void DrawGUI()
	{
	}

	#region Properties

	public override string Description
	{
		get 
		{
			string msg = GetLocalizadeDescription();
			return msg.Replace("{n}", m_time.ToString());
		}
	}
	
	public override string DescriptionEnd
	{
		get 
		{
			string msg = GetLocalizadeDescriptionEnd();
			return msg.Replace("{n}", m_time.ToString());
		}
	}

	#endregion

	public void OnKill(KillDesc killTotal)
	{
		if (Check())
			return;

		if (!m_isActive)
			return;

		// Any report with a positive kill total completes the goal, as long as the window is still
		// open.
		if (killTotal.m_killTotal > 0)
		{
			SingletonGameObject<MessageManager>.Instance.AddMessage(true, Description);
			m_achieved = true;
			m_isActive = false;
		}
	}

	#region Unused Functions
	public void OnGore(GoreDesc goreDesc)
	{
	}

	public void OnKillBoss (KillBossDesc killDesc)
	{
	}

	public void OnKillLion (int killTotal)
	{
	}
	#endregion
}
