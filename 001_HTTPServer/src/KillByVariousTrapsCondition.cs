/*
 * Star goal for killing with m_trapsNumber different kinds of trap. GetStarProgress counts how
 * many of five per-trap kill statistics are non-zero. Tick stores that count, capped at the
 * target, and completes the goal when it is reached.
 */
using UnityEngine;

public class KillByVariousTrapsCondition : StarCondition
{

	[SerializeField]
	private int m_trapsNumber;
	

	

	public KillByVariousTrapsCondition()
	{
	}

	public int GetStarProgress()
	{
		Statistics statistics = SingletonGameObject<GameManager>.Instance.GetCurrentSession().GetStatistics();
		// Each trap kind adds at most one, however many kills it made. So progress ranges from 0
		// to 5 before the cap.
		int trapKindsUsed = (statistics[StTraps.Key.st_kill_trap_foothold] != 0) ? 1 : 0;
		trapKindsUsed += ((statistics[StTraps.Key.st_kill_trap_fire_flame] != 0) ? 1 : 0);
		trapKindsUsed += ((statistics[StTraps.Key.st_kill_trap_hands_of_fate] != 0) ? 1 : 0);
		trapKindsUsed += ((statistics[StTraps.Key.st_kill_trap_stake_of_vengence] != 0) ? 1 : 0);
		trapKindsUsed += ((statistics[StTraps.Key.st_kill_trap_vortex] != 0) ? 1 : 0);
		// For example, kills with a foothold and a vortex only give 2. A target of 3 then stays
		// unmet, even if the vortex killed ten enemies.
		return Mathf.Min(trapKindsUsed, m_trapsNumber);
	}

	public override void Tick()
	{
		m_curProgress = GetStarProgress();
		if (!m_achieved && m_curProgress == m_trapsNumber)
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
			return msg.Replace("{n}", m_trapsNumber.ToString());
		}
	}
	
	public override string DescriptionEnd
	{
		get 
		{
			string msg = GetLocalizadeDescriptionEnd();
			return msg.Replace("{n}", m_curProgress.ToString() + "/" + m_trapsNumber);
		}
	}

	#endregion

	public override void DrawGUI()
	{
	}
}
