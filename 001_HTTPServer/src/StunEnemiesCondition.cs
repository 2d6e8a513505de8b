/*
 * Star goal for stunning m_stun distinct enemies. The player's stun event drives everything. Each
 * new target instance ID is recorded and bumps m_curProgress, and success is announced when the
 * count equals the target. Tick is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StunEnemiesCondition : StarCondition
{
	[SerializeField]
	private int m_stun;
	

	/// <summary>
	/// Holds the IDs already counted. Repeated stuns of the same enemy add nothing, although they
	/// still re-run the completion test in the handler.
	/// </summary>
	private List<int> m_stunned = new List<int> ();

	public StunEnemiesCondition()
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
			return text.Replace("{n}", m_stun.ToString());
		}
	}

	public override string DescriptionEnd
	{
		get
		{
			string text = GetLocalizadeDescriptionEnd();
			return text.Replace("{n}", m_curProgress + "/" + m_stun);
		}
	}

	public void OnCharacterStun(Character current, Character target, Punchable.PunchInfo sendPunchInfo)
	{
		if (Check())
		{
			return;
		}

		int id = target.GetInstanceID();
		if (!m_stunned.Contains(id))
		{
			m_stunned.Add(id);
			++m_curProgress;
		}
		if (m_curProgress == m_stun)
		{
			m_achieved = true;
			SingletonGameObject<MessageManager>.Instance.AddMessage(true, Description);
		}
	}
}
