/*
 * Star goal for a gore chain of m_gore. Each Tick pulls the session's gore-chain statistic through
 * GetStarProgress, capped at the target. The goal is marked achieved and announced the first tick
 * the cap is reached.
 */
using UnityEngine;

public class GoreChainCondition : StarCondition
{
	[SerializeField]
	private int m_gore;
	
	public GoreChainCondition()
	{
	}

	public int GetStarProgress()
	{
		// The cap means progress never exceeds m_gore. For example, a chain of 7 against a target
		// of 5 reports 5.
		return Mathf.Min(SingletonGameObject<GameManager>.Instance.GetCurrentSession().GetStatistics()[StChain.Key.st_gore_chain], m_gore);
	}

	public override void Tick()
	{
		m_curProgress = GetStarProgress();
		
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
			return msg.Replace("{n}", m_curProgress.ToString() + "/" + m_gore.ToString());
		}
	}

	#endregion

	public override void DrawGUI()
	{
	}
}
