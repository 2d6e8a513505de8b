/*
 * Star goal for landing unblocked special punches on m_flight different enemies. The player's
 * punch event adds each such target's instance ID to a set. Tick marks the goal achieved once the
 * set is large enough. Both steps are skipped while the base Check() returns true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OverthrowEnemyCondition : StarCondition
{
	[SerializeField]
	private int m_flight;

	/// <summary>
	/// Because this is a set, repeated hits on the same enemy count once. DescriptionEnd reports
	/// the size of this set rather than m_curProgress.
	/// </summary>
	private HashSet<int> m_enemies = new HashSet<int>();

	public OverthrowEnemyCondition()
	{
	}		

	public override void Init()
	{
		CharacterManager.Instance.GetPlayer().EventCharacterPunch += OnCharacterPunch;
	}
	public override void DeInit()
	{
		CharacterManager.Instance.GetPlayer().EventCharacterPunch -= OnCharacterPunch;
	}
	public override void Tick()
	{
		if (Check())
		{
			return;
		}

		if (m_enemies.Count >= m_flight)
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
			return text.Replace("{n}", m_flight.ToString());
		}
	}

	public override string DescriptionEnd
	{
		get
		{
			string text = GetLocalizadeDescriptionEnd();
			return text.Replace("{n}", m_enemies.Count + "/" + m_flight);
		}
	}

	public void OnCharacterPunch(Character current, Character target, Punchable.PunchInfo sendPunchInfo)
	{
		if (Check())
		{
			return;
		}

		if (sendPunchInfo.IsSpecial() && !sendPunchInfo.m_beBlocked)
		{
			m_enemies.Add(target.GetInstanceID());
		}
	}
}
