/*
 * Keeps the current list of server promotions, with a sublist of the discount-type entries, and
 * applies the arena promotions as multipliers to experience and money rewards. Each server reply
 * schedules the next request after m_timeForUpdateFromServer, and every change to the list raises
 * EventOnPromotionListChange.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Promotions
{
	public System.Action EventOnPromotionListChange;
	[SerializeField]
	private float m_timeForUpdateFromServer = 60 * 60;
	private List<PromotionDesc> m_promotions = new List<PromotionDesc>();
	private List<PromotionDiscountDesc> m_promotionsDiscount = new List<PromotionDiscountDesc>();

	public void UpdateFromServer()
	{
		HTTPServer.Promotions.GetPromotions(OnPromotionsListLoaded);
	}

	void OnPromotionsListLoaded(HTTPServer.Error errorType, List<PromotionDesc> newPromotions)
	{
		// The next refresh is scheduled before the error check, so polling continues even after a
		// failed request; on error the current list is kept.
		SingletonGameObject <SceneHelper>.Instance.ScheduleNotRepeatedAction(UpdateFromServer, m_timeForUpdateFromServer, SceneHelper.ActionType.Simple);
		if (errorType != HTTPServer.Error.None)
		{
			return;
		}
		PromotionsList = newPromotions;
	}

	public void ResetPromotions()
	{
		m_promotions.Clear();
		m_promotionsDiscount.Clear();
		if (EventOnPromotionListChange != null)
		{
			EventOnPromotionListChange();
		}
	}

	public List<PromotionDiscountDesc> GetDiscountPromotions()
	{
		return m_promotionsDiscount;
	}

	/// <summary>
	/// Multiplies by every valid arena experience coefficient; for example, 100 with valid
	/// coefficients 1.5 and 2 gives 300.
	/// </summary>
	public float GetExpWithPromotions(float exp)
	{
		foreach (PromotionDesc desc in m_promotions)
		{
			if (desc.IsArenaExperiencePromotion() && desc.IsValid())
			{
				exp *= (desc as PromotionArenaExperienceDesc).BonusCoeficient;
			}
		}
		return exp;
	}

	/// <summary>
	/// The product is truncated to int; for example, 100 with two valid coefficients of 1.25 gives
	/// 156.25, which becomes 156.
	/// </summary>
	public int GetMoneyWithPromotions(float money)
	{
		foreach (PromotionDesc desc in m_promotions)
		{
			if (desc.IsArenaMoneyPromotion() && desc.IsValid())
			{
				money *= (desc as PromotionArenaMoneyDesc).BonusCoeficient;
			}
		}
		return (int)money;
	}

	public List<PromotionDesc> GetPromotions()
	{
		return m_promotions;
	}

	public List<PromotionDesc> PromotionsList
	{
		set
		{
			// Both lists are rebuilt from the new value; the elements are copied into
			// m_promotions, so later changes to the caller's list do not affect it.
			m_promotions.Clear();
			m_promotionsDiscount.Clear();

			m_promotions.AddRange(value);

			foreach (PromotionDesc desc in m_promotions)
			{
				// MoneyBonus and MoneyCashe entries count as discounts too, and their classes
				// derive from PromotionDiscountDesc, so the cast succeeds for them.
				if (desc.IsDicountPromotion())
				{
					m_promotionsDiscount.Add(desc as PromotionDiscountDesc);
				}
			}
			if (EventOnPromotionListChange != null)
			{
				EventOnPromotionListChange();
			}
		}
	}
}
