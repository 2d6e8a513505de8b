/*
 * Star goal met by a single double or triple stun from the player. There is no counter or target
 * field. The first qualifying event posts the Description and sets m_achieved, unless Check()
 * returns true first. Init and DeInit add and remove this object on the player's multiple-event
 * controller. The descriptions are returned unchanged because they have no placeholder to fill.
 */
using UnityEngine;
using System.Collections.Generic;

public class DoubleStunCondition : StarCondition, IMultipleEventListener
{
	public DoubleStunCondition()
	{
	}

	#region Overriden Functions
	public override void	Init()
	{
		SingletonManual<CharacterManager>.Instance.GetPlayer().GetMultipleEventController().AddListener(this);
	}
	
	public override void	DeInit()
	{
		SingletonManual<CharacterManager>.Instance.GetPlayer().GetMultipleEventController().RemoveListener(this);
	}

	public override void DrawGUI()
	{
	}

	#endregion
	
	public override void Tick()
	{

	}
	
	#region Properties

	public override string Description
	{
		get 
		{
			return GetLocalizadeDescription();
		}
	}
	
	public override string DescriptionEnd
	{
		get 
		{
			return GetLocalizadeDescriptionEnd();
		}
	}

	#endregion

	#region IMultipleEventListener implementation

	public void OnDoubleStun (Character current, List<Character> targets)
	{
		// Double and triple stuns are handled the same way.
		NeededStun ();
	}

	public void OnTripleStun (Character current, List<Character> targets)
	{
		NeededStun ();
	}

	private void NeededStun()
	{
		if (Check())
			return;

		// The message is posted before m_achieved is set, matching the other event-driven
		// conditions.
		SingletonGameObject<MessageManager>.Instance.AddMessage(true, Description);
		m_achieved = true;
	}

	#region Unused Functions
	public void OnSingleKill(Character current, List<Character> targets)
	{
	}
	
	public void OnDoubleKill(Character current, List<Character> targets)
	{
	}
	
	public void OnTripleKill(Character current, List<Character> targets)
	{
	}
	
	public void OnSingleGore(Character current, List<Character> targets)
	{
	}
	
	public void OnDoubleGore(Character current, List<Character> targets)
	{
	}
	
	public void OnTripleGore(Character current, List<Character> targets)
	{
	}

	public void OnSingleStun(Character current, List<Character> targets)
	{
	}
	#endregion
	#endregion
}
