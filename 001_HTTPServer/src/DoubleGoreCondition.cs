/*
 * Counts double and triple gores toward m_goreTimes, as reported by the player's multiple-event
 * controller. Init registers this object as a listener and DeInit removes it. Every other listener
 * callback is empty. A triple gore adds one, just as a double does.
 */
using UnityEngine;
using System.Collections.Generic;

public class DoubleGoreCondition : StarCondition, IMultipleEventListener
{
	[SerializeField]
	private int m_goreTimes;
	
	public DoubleGoreCondition()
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
			string msg = GetLocalizadeDescription();
			return msg.Replace("{n}", m_goreTimes.ToString());
		}
	}
	
	public override string DescriptionEnd
	{
		get 
		{
			string msg = GetLocalizadeDescriptionEnd();
			return msg.Replace("{n}", m_curProgress.ToString() + "/" + m_goreTimes);
		}
	}
	#endregion

	public void OnDoubleGore (Character current, List<Character> targets)
	{
		// The counter rises before Check() is consulted and is not capped, so it can go above
		// m_goreTimes after the goal is met.
		m_curProgress++;
		NeededGore ();
	}

	public void OnTripleGore (Character current, List<Character> targets)
	{
		m_curProgress++;
		NeededGore ();
	}

	private void NeededGore()
	{
		// Returns before the threshold test whenever Check() is true.
		if (Check())
			return;

		// The test is >= rather than ==. With a target of 2, the first double gore gives 1 and the
		// second gives 2, which posts the Description and marks the goal achieved.
		if (m_curProgress >= m_goreTimes)
		{
			SingletonGameObject<MessageManager>.Instance.AddMessage(true, Description);
			m_achieved = true;
		}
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

	public void OnDoubleStun(Character current, List<Character> targets)
	{
	}

	public void OnSingleStun(Character current, List<Character> targets)
	{
	}

	public void OnTripleStun(Character current, List<Character> targets)
	{
	}

	#endregion
}
