/*
 * Star goal that is met when the session statistic for kills taken without damage reaches m_kill.
 * Tick polls that statistic, caps it at the target and announces success only once.
 */
using System;
using System.Linq;
using UnityEngine;

public class KillWithoutDamageCondition : StarCondition
{
	[SerializeField]
	private int m_kill;

	
	public KillWithoutDamageCondition()
	{
	
	}
	
	public override void Tick()
	{
		m_curProgress = Mathf.Min(SingletonGameObject<GameManager>.Instance.GetCurrentSession().GetStatistics()[StGoodFighting.Key.st_kill_with_no_damage], m_kill);
		
		if (!m_achieved && m_curProgress == m_kill)
		{
			m_achieved = true;
			SingletonGameObject<MessageManager>.Instance.AddMessage(true, Description);
		}
	}
	
	public override void DrawGUI()
	{
	}

	public override string Description
	{
		get
		{
			string text = GetLocalizadeDescription();
			return text.Replace("{n}", m_kill.ToString());
		}
	}

	public override string DescriptionEnd
	{
		get
		{
			string text = GetLocalizadeDescriptionEnd();
			// The end text shows progress as current/target, for example 2/3.
			return text.Replace("{n}", m_curProgress + "/" + m_kill);
		}
	}
}
