/*
 * Star goal for reaching a master combo 4 chain of m_comboNumber. Tick does nothing: Init hooks
 * the player's attack-end event instead. After each attack, the handler reads the session's
 * maximum chain statistic. DeInit must run against the same player object so the handler is
 * detached.
 */
using System;
using System.Linq;
using UnityEngine;

public class MasterCombo4Condition : StarCondition
{
	[SerializeField]
	private int m_comboNumber;
	
	public MasterCombo4Condition()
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

		// The value is capped at the target so the equality test below fires: a chain of 9 with
		// target 6 records 6.
		m_curProgress = Mathf.Min(SingletonGameObject<GameManager>.Instance.GetCurrentSession().GetStatistics()[StChain.Key.st_max_master_combo4_chain], m_comboNumber);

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
