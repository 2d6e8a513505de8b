/*
 * Polls the session's evasion count on every Tick and caps it at m_dodge. When progress reaches
 * the target it marks the star goal achieved and posts its Description. The m_achieved test stops
 * that message from being posted again on later ticks.
 */
using UnityEngine;

public class DodgeCondition : StarCondition
{

	[SerializeField]
	private int m_dodge;
	

	

	public DodgeCondition()
	{
	}

	public override void Tick()
	{
		m_curProgress = Mathf.Min(SingletonGameObject<GameManager>.Instance.GetCurrentSession().GetStatistics()[StGoodFighting.Key.st_evasion], m_dodge);
		if (!m_achieved && m_curProgress == m_dodge)
		{
			m_achieved = true;
			SingletonGameObject<MessageManager>.Instance.AddMessage(true, Description);
		}
	}

	#region Properties
	
	public override string Description
	{
		get 
		{
			string msg = GetLocalizadeDescription();
			return msg.Replace("{n}", m_dodge.ToString());
		}
	}
	
	public override string DescriptionEnd
	{
		get 
		{
			string msg = GetLocalizadeDescriptionEnd();
			// Progress is shown as "current/target", for example "3/5".
			return msg.Replace("{n}", m_curProgress.ToString() + "/" + m_dodge);
		}
	}

	#endregion

	public override void DrawGUI()
	{
	}
}
