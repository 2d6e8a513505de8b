/*
 * Star goal for m_kill kills made with picked-up weapons. GetStarProgress adds two session
 * statistics, kills with an enemy weapon and kills with a crowd weapon. Tick stores that sum,
 * capped at the target, and completes the goal on the first tick it equals m_kill.
 */
using UnityEngine;

public class KillByDroppedWeaponCondition : StarCondition
{

	[SerializeField]
	private int m_kill;
	

	

	public KillByDroppedWeaponCondition()
	{
	}

	public int GetStarProgress()
	{
		int progress = SingletonGameObject<GameManager>.Instance.GetCurrentSession().GetStatistics()[StGoodFighting.Key.st_kill_with_enemy_weapon];
		// The two sources are added before capping. For example, 2 enemy-weapon kills and 3
		// crowd-weapon kills against a target of 4 give 5, which is capped to 4.
		progress += SingletonGameObject<GameManager>.Instance.GetCurrentSession().GetStatistics()[StGoodFighting.Key.st_kill_with_crowd_weapon];
		
		return Mathf.Min(progress, m_kill);
	}
	
	public override void Tick()
	{
		m_curProgress = GetStarProgress();
		
		if (!m_achieved && m_curProgress == m_kill)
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
			return msg.Replace("{n}", m_kill.ToString());
		}
	}
	
	public override string DescriptionEnd
	{
		get 
		{
			string msg = GetLocalizadeDescriptionEnd();
			return msg.Replace("{n}", m_curProgress.ToString() + "/" + m_kill);
		}
	}

	#endregion

	public override void DrawGUI()
	{
	}
}
