/*
 * Tracks a star goal of killing m_kill enemies with one configured trap type. Tick reads the
 * session kill statistic for that trap through GetStarProgress and stores the capped value in
 * m_curProgress. It announces success once, when the value reaches the target. The description
 * properties fill the localized text with the target and the translated trap name.
 */
using System;
using System.Linq;
using UnityEngine;

public class KillWithTrapCondition : StarCondition
{
	[SerializeField]
	private Trap.Type m_trapType;
	[SerializeField]
	private int m_kill;

	
	public KillWithTrapCondition()
	{
	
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

	public int GetStarProgress()
	{
		Statistics stats = SingletonGameObject<GameManager>.Instance.GetCurrentSession().GetStatistics();

		int progress = 0;
		// A trap type with no case here reaches Assert.Throw, and progress is left at 0.
		switch (m_trapType)
		{
			case Trap.Type.Fireflame:
				progress = stats[StTraps.Key.st_kill_trap_fire_flame];
				break;
			case Trap.Type.Foothold:
				progress = stats[StTraps.Key.st_kill_trap_foothold];
				break;
			case Trap.Type.HandsOfFate:
				progress = stats[StTraps.Key.st_kill_trap_hands_of_fate];
				break;
			case Trap.Type.StakeOfVengence:
				progress = stats[StTraps.Key.st_kill_trap_stake_of_vengence];
				break;
			case Trap.Type.Vortex:
				progress = stats[StTraps.Key.st_kill_trap_vortex];
				break;
			default:
				Assert.Throw("unknown trap type");
				break;
		};

		// Capping at m_kill lets the equality test in Tick fire even when kills overshoot: 7 kills
		// with m_kill 5 yields 5.
		return Mathf.Min(progress, m_kill);
	}
	
	public override void DrawGUI()
	{
	}

	public override string Description
	{
		get
		{
			string text = GetLocalizadeDescription();
			// {t} becomes the translation of "tt_" plus the enum name, for example tt_Vortex.
			return text.Replace("{n}", m_kill.ToString()).Replace("{t}", ("tt_" + m_trapType.ToString()).Translate());
		}
	}

	public override string DescriptionEnd
	{
		get
		{
			string text = GetLocalizadeDescriptionEnd();
			return text.Replace("{n}", m_curProgress + "/" + m_kill).Replace("{t}", ("tt_" + m_trapType.ToString()).Translate());
		}
	}
}
