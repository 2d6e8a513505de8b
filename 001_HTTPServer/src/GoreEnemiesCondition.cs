/*
 * Polls the session's total gore count every Tick, capped at m_gore. The first time progress
 * equals the target, the goal is marked achieved and its Description is posted. The m_achieved
 * flag prevents repeats.
 */
using UnityEngine;

public class GoreEnemiesCondition : StarCondition
{

	[SerializeField]
	private int m_gore;
	

	

	public GoreEnemiesCondition()
	{
	}

	public override void Tick()
	{
		m_curProgress = Mathf.Min(SingletonGameObject<GameManager>.Instance.GetCurrentSession().GetStatistics()[StGoodFighting.Key.st_gore_all], m_gore);
		if (!m_achieved && m_curProgress == m_gore)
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
			return msg.Replace("{n}", m_gore.ToString());
		}
	}
	
	public override string DescriptionEnd
	{
		get 
		{
			string msg = GetLocalizadeDescriptionEnd();
			// The progress text uses the capped value, so it never reads higher than
			// "m_gore/m_gore".
			return msg.Replace("{n}", m_curProgress.ToString() + "/" + m_gore);
		}
	}

	#endregion

	public override void DrawGUI()
	{
	}
}
