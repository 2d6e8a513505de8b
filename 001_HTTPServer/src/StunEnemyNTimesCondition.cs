/*
 * Star goal for stunning one enemy m_count times. Stun events from the player increment a
 * per-target counter keyed by instance ID, and m_curProgress tracks the highest counter. The goal
 * completes when any single target reaches m_count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StunEnemyNTimesCondition : StarCondition
{
	[SerializeField]
	private int m_count;
	

	private Dictionary<int, int> m_stunned = new Dictionary<int, int> ();

	public StunEnemyNTimesCondition()
	{

	}

	public override void Init()
	{
		Character player = CharacterManager.Instance.GetPlayer();
		player.EventCharacterStun += OnCharacterStun;
	}
	public override void DeInit()
	{
		Character player = CharacterManager.Instance.GetPlayer();
		player.EventCharacterStun -= OnCharacterStun;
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
			return text.Replace("{n}", m_count.ToString());
		}
	}

	public override string DescriptionEnd
	{
		get
		{
			string text = GetLocalizadeDescriptionEnd();
			return text.Replace("{n}", m_curProgress + "/" + m_count);
		}
	}

	public void OnCharacterStun(Character current, Character target, Punchable.PunchInfo sendPunchInfo)
	{
		if (Check())
		{
			return;
		}

		int id = target.GetInstanceID();
		if (!m_stunned.ContainsKey(id))
		{
			m_stunned.Add(id, 0);
		}

		m_stunned[id]++;
		// For example, with m_count 3, stuns on A, B, A leave counts of 2 and 1 and progress 2.
		// The next stun on A reaches 3.
		m_curProgress = Mathf.Max(m_stunned[id], m_curProgress);
		if (m_stunned[id] >= m_count)
		{
			m_achieved = true;
			SingletonGameObject<MessageManager>.Instance.AddMessage(true, Description);
		}
	}
}
