/*
 * Star goal for reaching m_glory on one of two glory levels, selected by m_gloryLevel. Each Tick
 * re-reads the matching session statistic, capped at the target. The goal is marked achieved and
 * its Description posted once progress equals m_glory.
 */
using UnityEngine;

public class GloryLevelCondition : StarCondition
{
	public enum GloryLevel
	{
		/// <summary>
		/// The enum value plus one is the level number shown in the text, so First displays as 1
		/// and Second as 2.
		/// </summary>
		First	= 0,
		Second	= 1
	}
	
	[SerializeField]
	private int m_glory;
	[SerializeField]
	private GloryLevel m_gloryLevel;
	
	public GloryLevelCondition()
	{
	}

	public override void Tick()
	{
		m_curProgress = GetStarProgress();

		if (!m_achieved && m_curProgress == m_glory)
		{
			m_achieved = true;
			SingletonGameObject<MessageManager>.Instance.AddMessage(true, Description);
		}
	}

	public int GetStarProgress()
	{
		// Any value other than First reads the level-two statistic.
		if (m_gloryLevel == GloryLevel.First)
			return Mathf.Min(SingletonGameObject<GameManager>.Instance.GetCurrentSession().GetStatistics()[StCrowd.Key.st_glory_level1], m_glory);
		else
			return Mathf.Min(SingletonGameObject<GameManager>.Instance.GetCurrentSession().GetStatistics()[StCrowd.Key.st_glory_level2], m_glory);
	}

	#region Properties

	public override string Description
	{
		get 
		{
			string msg = GetLocalizadeDescription();
			msg = msg.Replace("{n}", m_glory.ToString());
			// Fills the {l} placeholder after {n}, so a template can use both.
			return msg.Replace ("{l}", ((int) m_gloryLevel + 1).ToString());
		}
	}
	
	public override string DescriptionEnd
	{
		get 
		{
			string msg = GetLocalizadeDescriptionEnd();
			msg = msg.Replace("{n}", m_curProgress.ToString() + "/" + m_glory.ToString());
			return msg.Replace ("{l}", ((int) m_gloryLevel + 1).ToString());
		}
	}
	#endregion

	public override void DrawGUI()
	{
	}

}
