/*
 * Star goal for hitting a single enemy m_flight times with unblocked special punches. The punch
 * handler keeps a hit count per target instance ID and does all of the evaluation, so Tick is
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class OverthrowEnemyNTimesCondition : StarCondition
{
	[SerializeField]
	private int m_flight;

	private Dictionary<int, int> m_enemies = new Dictionary<int, int>();

	public OverthrowEnemyNTimesCondition()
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
			return text.Replace("{n}", m_curProgress + "/" + m_flight);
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
			int id = target.GetInstanceID();
			if (!m_enemies.ContainsKey(id))
			{
				m_enemies.Add(id, 0);
			}

			m_enemies[id]++;
			// Progress is the highest count among all targets. For example, with m_flight 3, hits
			// on A, A, B give progress 2, and a third hit on A reaches 3 and achieves the goal.
			m_curProgress = Mathf.Max(m_enemies[id], m_curProgress);

			if (m_enemies[id] >= m_flight)
			{
				m_achieved = true;
				SingletonGameObject<MessageManager>.Instance.AddMessage(true, Description);
			}
		}
	}
}
