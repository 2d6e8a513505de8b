/*
 * Tracks a star goal for reaching a combo chain of m_comboNumber hits. Init hooks OnAttackEnd to
 * the player's attack-end event and DeInit unhooks it, so the two calls must be paired. Tick does
 * nothing, so progress is read only when an attack ends.
 */
using UnityEngine;

public class ComboCondition : StarCondition
{
	[SerializeField]
	private int m_comboNumber;

	public ComboCondition()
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
		if (m_achieved)
			return;

		// The session's best combo chain is capped at the target so the equality test below works:
		// with a target of 10 and a best chain of 14, progress becomes 10 and the goal is met.
		m_curProgress    = Mathf.Min(SingletonGameObject<GameManager>.Instance.GetCurrentSession().GetStatistics()[StChain.Key.st_max_combo_chain], m_comboNumber);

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
