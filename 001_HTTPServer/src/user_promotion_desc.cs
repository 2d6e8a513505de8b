/*
 * Describes server promotions as a small class hierarchy built from parsed dictionaries.
 * CreateFromDictionaryBase reads the shared id, end time and type, hands the same dictionary to
 * the factory of the matching subclass, and then sets the shared fields on the result. Each
 * subclass factory catches parse exceptions, reports them through Assert.Throw and returns null,
 * which the base factory turns into a null result. IsValid compares the end time with the local
 * clock, so a descriptor expires on its own without being removed from any list.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class PromotionArenaExperienceDesc : PromotionDesc
{
	public PromotionArenaExperienceDesc() : base(Type.ArenaExperience){}

	public float BonusCoeficient{ get; set; }

	public static PromotionArenaExperienceDesc CreateFromDictionary(IDictionary parames)
	{
		PromotionArenaExperienceDesc tmpDesc = new PromotionArenaExperienceDesc();
		try
		{
			// InvariantCulture makes a value such as 1.5 parse the same way whatever the device's
			// locale.
			tmpDesc.BonusCoeficient		= float.Parse(parames.GetString("bonus_coeficient"), CultureInfo.InvariantCulture);
		}
		catch (Exception e)
		{
			Assert.Throw("PromotionArenaExperienceDesc error. Exception: " + e);
			// A null result makes CreateFromDictionaryBase report it again and return null.
			tmpDesc							= null;
		}
		return tmpDesc;
	}

	public override string ToString()
	{
		return base.ToString() + "\n" +
		"   Bonus coefficient: " + BonusCoeficient;
	}
}

public class PromotionArenaMoneyDesc : PromotionDesc
{
	public PromotionArenaMoneyDesc() : base(Type.ArenaMoney){}

	public float BonusCoeficient{ get; set; }

	public static PromotionArenaMoneyDesc CreateFromDictionary(IDictionary parames)
	{
		PromotionArenaMoneyDesc tmpDesc = new PromotionArenaMoneyDesc();
		try
		{
			tmpDesc.BonusCoeficient		= float.Parse(parames.GetString("bonus_coeficient"), CultureInfo.InvariantCulture);
		}
		catch (Exception e)
		{
			Assert.Throw("PromotionArenaMoneyDesc error. Exception: " + e);
			tmpDesc							= null;
		}
		return tmpDesc;
	}

	public override string ToString()
	{
		return base.ToString() + "\n" +
		"   Bonus coefficient: " + BonusCoeficient;
	}
}

public abstract class PromotionDesc
{
	/// <summary>
	/// Number is the last member and has no descriptor class; a value parsed as Number falls into
	/// the default branch of the factory.
	/// </summary>
	public enum Type
	{
		Discount,
		ArenaExperience,
		ArenaMoney,
		MoneyBonus,
		MoneyCashe,
		
		Number
	}
	protected Type									m_type;
	protected int									m_id;
	protected DateTime								m_endTime;

	protected PromotionDesc(Type type)
	{
		m_type										= type;
	}

	/// <summary>
	/// Returns null if promotion_id, end_time or type is missing or unreadable, or if the subclass
	/// factory fails.
	/// </summary>
	public static PromotionDesc CreateFromDictionaryBase(IDictionary promotion)
	{
		IDictionary tmpPromotion = promotion;
		int tmpId;
		if (!promotion.GetInt("promotion_id", out tmpId))
		{
			return null;
		}
		DateTime tmpEndTime;
		if (!promotion.GetDateTime("end_time", out tmpEndTime))
		{
			return null;
		}
		Type tmpType;
		if(!promotion.GetEnum<Type>("type", out tmpType))
		{
			return null;
		}

		PromotionDesc newDesc						= null;
		switch(tmpType)
		{
			case Type.Discount:
				newDesc								= PromotionDiscountDesc.CreateFromDictionary(tmpPromotion);
				break;
			case Type.ArenaExperience:
				newDesc								= PromotionArenaExperienceDesc.CreateFromDictionary(tmpPromotion);
				break;
			case Type.ArenaMoney:
				newDesc								= PromotionArenaMoneyDesc.CreateFromDictionary(tmpPromotion);
				break;
			case Type.MoneyBonus:
				newDesc								= PromotionMoneyBonusDesc.CreateFromDictionary(tmpPromotion);
				break;
			case Type.MoneyCashe:
				// No MoneyCashe descriptor is created, so newDesc stays null on this path and the
				// check below returns null.
				Assert.Throw("not allow yet MoneyCashe!");
				break;
			default:
				Assert.Throw("Wrong promotion type!");
				break;
		}
		if(newDesc == null)
		{
			Assert.Throw("New promotion not created!");
			return null;
		}

		// The shared fields are set after the subclass factory, which reads only its own keys.
		newDesc.PromotionId							= tmpId;
		newDesc.SetEndTime(tmpEndTime);

		return newDesc;
	}

	public Type GetPromotionType()
	{
		return m_type;
	}

	public bool IsArenaExperiencePromotion()
	{
		return m_type == Type.ArenaExperience;
	}

	public bool IsArenaMoneyPromotion()
	{
		return m_type == Type.ArenaMoney;
	}

	/// <summary>
	/// Groups three types as discounts; Promotions puts each of them into its discount sublist.
	/// </summary>
	public bool IsDicountPromotion()
	{
		return m_type ==	Type.Discount		||
							m_type ==	Type.MoneyBonus		||
							m_type ==	Type.MoneyCashe;
	}

	public bool IsMoneyBonusPromotion()
	{
		return m_type == Type.MoneyBonus;
	}

	public bool IsMoneyCashePromotion()
	{
		return m_type == Type.MoneyCashe;
	}

	/// <summary>
	/// Valid until the local clock passes m_endTime; an end time equal to now still counts as
	/// valid.
	/// </summary>
	public bool IsValid()
	{
		if(m_endTime < DateTime.Now)
		{
			return false;
		}
		return true;
	}

	public int PromotionId
	{
		get
		{
			return m_id;
		}
		set
		{
			m_id									= value;
		}
	}

	public DateTime GetEndTime()
	{
		return m_endTime;
	}

	public void SetEndTime(DateTime value)
	{
		m_endTime									= value;
	}

	public override string ToString()
	{
		return	"Promotion:" + "\n" +
				"   Type: " + m_type.ToString() + "\n" +
				"   ID: " + m_id + "\n" +
				"   EndTime: " + m_endTime.ToString("u") + " (" + IsValid() + ")";
	}

}

public class PromotionDiscountDesc : PromotionDesc
{
	public PromotionDiscountDesc()					: base(Type.Discount)
	{
	}

	public PromotionDiscountDesc(Type type)			: base(type)
	{
	}

	public int DiscountedDenariusPrice{ get; set; }
	public int DiscountedGoldPrice{ get; set; }
	public int ShopItemId{ get; set; }

	public static PromotionDiscountDesc CreateFromDictionary(IDictionary parames)
	{
		PromotionDiscountDesc tmpDesc = new PromotionDiscountDesc();
		try
		{
			tmpDesc.DiscountedDenariusPrice			= parames.GetInt("discounted_denarius_price");
			tmpDesc.DiscountedGoldPrice				= parames.GetInt("discounted_gold_price");
			tmpDesc.ShopItemId						= parames.GetInt("shop_item_id");
		}
		catch (Exception e)
		{
			Assert.Throw("PromotionDiscountDesc error. Exception: " + e);
			tmpDesc									= null;
		}
		return tmpDesc;
	}

	public override string ToString()
	{
		// The null-conditional lookup prints an empty name when the shop has no item with this id.
		return base.ToString() + "\n" +
		"   ShopItem: " + ShopItemId + " (" + Singleton <ShopManager>.Instance.GetItemById(ShopItemId)?.m_name + ")" + "\n" +
		"   Discount Denarius: " + DiscountedDenariusPrice + "\n" +
		"   Discount Gold: " + DiscountedGoldPrice;
	}
}

public class PromotionMoneyBonusDesc : PromotionDiscountDesc
{
	public PromotionMoneyBonusDesc() : base(Type.MoneyBonus) {}

	public int DenariusBonus{ get; set; }
	public int GoldBonus{ get; set; }

	/// <summary>
	/// Reads the bonus amounts and the shop item, but not the discounted prices, which keep their
	/// default value of 0.
	/// </summary>
	public static PromotionMoneyBonusDesc CreateFromDictionary(IDictionary parames)
	{
		PromotionMoneyBonusDesc tmpDesc = new PromotionMoneyBonusDesc();
		try
		{
			tmpDesc.DenariusBonus					= parames.GetInt("denarius_bonus");
			tmpDesc.GoldBonus						= parames.GetInt("gold_bonus");
			tmpDesc.ShopItemId						= parames.GetInt("shop_item_id");
		}
		catch (Exception e)
		{
			Assert.Throw("PromotionMoneyBonusDesc error. Exception: " + e);
			tmpDesc									= null;
		}
		return tmpDesc;
	}

	public override string ToString()
	{
		return base.ToString() + "\n" +
		"   Bonus Denarius: " + DenariusBonus + "\n" +
		"   Bonus Gold: " + GoldBonus;
	}
}

/// <summary>
/// Has no factory, and CreateFromDictionaryBase never constructs it.
/// </summary>
public class PromotionMoneyCasheDesc : PromotionDiscountDesc
{
	public PromotionMoneyCasheDesc() : base(Type.MoneyCashe) {}
}
