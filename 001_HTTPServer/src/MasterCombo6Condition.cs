/*
 * Star goal for reaching a master combo 6 chain of m_comboNumber. Evaluation is event-driven
 * rather than polled. The handler attached in Init re-reads the session's best chain after every
 * player attack and stops working once the goal is achieved.
 */
using System;
using System.Linq;
using UnityEngine;

public class MasterCombo6Condition : StarCondition
{
	[SerializeField]
	private int m_comboNumber;
	
	public MasterCombo6Condition()
	{
	
	}
	
	public override void Tick()
	{
		
	}

	public override void Init()
	{
		CharacterManager.Instance.GetPlayer().EventAttackEnd += OnAttackEnd;
	}
	public override void DeInit()
	{
		CharacterManager.Instance.GetPlayer().EventAttackEnd -= OnAttackEnd;
	}
	public void OnAttackEnd(Character current)
	{
		if (m_achieved)
		{
			return;
		}

		// Reads the best chain so far, not the current one, so progress never drops. The cap keeps
		// the equality check exact, e.g. 8 against a target of 6 gives 6.
		m_curProgress = Mathf.Min(SingletonGameObject<GameManager>.Instance.GetCurrentSession().GetStatistics()[StChain.Key.st_max_master_combo6_chain], m_comboNumber);

		if (m_curProgress == m_comboNumber)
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
			return text.Replace("{n}", m_comboNumber.ToString());
		}
	}

	public override string DescriptionEnd
	{
		get
		{
			string text = GetLocalizadeDescriptionEnd();
			return text.Replace("{n}", m_curProgress + "/" + m_comboNumber);
		}
	}
}
