/*
 * Star goal for killing with m_weaponsNumber distinct weapons. Init subscribes OnCharacterPunch to
 * the player's punch event, and DeInit calls the base DeInit before unsubscribing. The punch
 * handler records weapons in m_currentlyKilled. Tick compares the list's size to the target and
 * completes the goal once they are equal.
 */
using UnityEngine;
using System.Collections.Generic;

public class KillByVariousWeaponsCondition : StarCondition
{

	[SerializeField]
	private int m_weaponsNumber;
	/// <summary>
	/// Holds weapon objects, not weapon types. Two separate weapons of the same type count twice.
	/// Entries are never removed.
	/// </summary>
	private List<Weapon> m_currentlyKilled = new List<Weapon>();
	
	public KillByVariousWeaponsCondition()
	{
	}
	
	public override void Init()
	{
		SingletonManual<CharacterManager>.Instance.GetPlayer().EventCharacterPunch +=OnCharacterPunch;
	}
	
	public override void DeInit()
	{
		base.DeInit();
		SingletonManual<CharacterManager>.Instance.GetPlayer().EventCharacterPunch -=OnCharacterPunch;
	}

	public override void Tick()
	{
		if (Check())
			return;
		
		// Equality is enough here because the list grows by one distinct weapon at a time.
		if (m_currentlyKilled.Count == m_weaponsNumber)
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
			return msg.Replace("{n}", m_weaponsNumber.ToString());
		}
	}
	
	public override string DescriptionEnd
	{
		get 
		{
			string msg = GetLocalizadeDescriptionEnd();
			return msg.Replace("{n}", m_currentlyKilled.Count.ToString() + "/" + m_weaponsNumber);
		}
	}

	#endregion

	public void OnCharacterPunch(Character current, Character target, Punchable.PunchInfo sendPunchInfo)
	{
		// The hit only counts if the target is dead after the punch.
		if (target.GetHealth().IsDead())
		{
			Weapon weapon = sendPunchInfo.m_weapon;
			Weapon.Type type = sendPunchInfo.m_weapon.GetWeaponType();
			
			// Bare-handed kills are excluded, and Contains stops the same weapon from being
			// recorded twice.
			if (type != Weapon.Type.Handfight && !m_currentlyKilled.Contains(weapon))
			{
				m_currentlyKilled.Add(sendPunchInfo.m_weapon);
			}
		}
	}

	public override void DrawGUI()
	{
	}
}
