/*
 * Counts double and triple kills toward m_killTimes through the player's multiple-event
 * controller. Init must add this listener and DeInit must remove it. Only the double and triple
 * kill callbacks do anything, and each adds exactly one.
 */
using UnityEngine;
using System.Collections.Generic;

public class DoubleKillCondition : StarCondition, IMultipleEventListener
{
	[SerializeField]
	private int m_killTimes;

	public DoubleKillCondition()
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
			return msg.Replace("{n}", m_killTimes.ToString());
		}
	}
	
	public override string DescriptionEnd
	{
		get 
		{
			string msg = GetLocalizadeDescriptionEnd();
			return msg.Replace("{n}", m_curProgress.ToString() + "/" + m_killTimes);
		}
	}
	#endregion

	#region IMultipleEventListener implementation

	public void OnDoubleKill (Character current, List<Character> targets)
	{
		// The increment happens before any check and has no cap, so DescriptionEnd keeps counting
		// after the goal is met.
		m_curProgress++;
		NeededKill ();
	}

	public void OnTripleKill (Character current, List<Character> targets)
	{
		m_curProgress++;
		NeededKill ();
	}



	private void NeededKill()
	{
		// Nothing further is done when Check() is true.
		if (Check())
			return;


		// With m_killTimes of 3, three double kills, or two doubles and one triple, reach 3 and
		// complete the goal.
		if (m_curProgress >= m_killTimes)
		{
			SingletonGameObject<MessageManager>.Instance.AddMessage(true, Description);
			m_achieved = true;
		}
	}
	#region Unused Functions
	public void OnSingleKill(Character current, List<Character> targets)
	{
	}

	public void OnDoubleStun(Character current, List<Character> targets)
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

	public void OnTripleStun(Character current, List<Character> targets)
	{
	}
	#endregion

	#endregion



}
