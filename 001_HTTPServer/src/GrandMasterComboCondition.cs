/*
 * Star goal for a grand-master combo chain of m_comboNumber. It is event-driven rather than
 * polled: Init subscribes OnAttackEnd to the player's attack-end event and DeInit unsubscribes it.
 * Tick is empty.
 */
using UnityEngine;

public class GrandMasterComboCondition : StarCondition
{
	[SerializeField]
	private int m_comboNumber;
	
	public GrandMasterComboCondition()
	{
	}
	
	public override void Tick()
	{
	}
	
	public override void Init()
	{
		SingletonManual<CharacterManager>.Instance.GetPlayer().EventAttackEnd += OnAttackEnd;
	}
	
	public override void DeInit()
	{
		SingletonManual<CharacterManager>.Instance.GetPlayer().EventAttackEnd -= OnAttackEnd;
	}
	
	public void OnAttackEnd(Character current)
	{
		// After success the handler returns at once, so later attacks neither change progress nor
		// post the message again.
		if (m_achieved)
			return;
		
		// Reads the session's best grand-master chain, not the current one. A chain that is
		// already broken still counts once an attack ends.
		m_curProgress    = Mathf.Min(SingletonGameObject<GameManager>.Instance.GetCurrentSession().GetStatistics()[StChain.Key.st_max_grand_master_combo_chain], m_comboNumber);
		
		if (m_curProgress == m_comboNumber)
		{
			m_achieved = true;
			SingletonGameObject<MessageManager>.Instance.AddMessage(true, Description);
		}
	}
	
	public override void DrawGUI()
	{
	}
	
	#region Properties
	
	public override string Description
	{
		get
		{
			string msg = GetLocalizadeDescription();
			return msg.Replace("{n}", m_comboNumber.ToString());
		}
	}
	
	public override string DescriptionEnd
	{
		get
		{
			string msg = GetLocalizadeDescriptionEnd();
			return msg.Replace("{n}", m_curProgress.ToString() + "/" + m_comboNumber);
		}
	}
	
	#endregion
}
