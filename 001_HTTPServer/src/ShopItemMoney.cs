/*
 * Sells a pack of gold or denarius for real money. The inherited price fields hold the amount
 * granted, and Buy adds that amount to the profile's money and then saves. A money-bonus promotion
 * set through SetPromotionDiscount raises the granted amount through the Discounted*Price getters.
 * The serialized form adds a stable shop item id and the currency type after the in-app fields.
 */
using System.IO;
using System.Xml;
using UnityEngine;

public class ShopItemMoney : ShopItemInApp
{
    public MoneyPack.MoneyType m_type;

    protected int m_bonusPrice; // минимальный размер бонуса в баунти покупки
    private PromotionMoneyBonusDesc m_promotionMoneyBonus;

    public int m_shopItemId = -1; // для меню можно использовать стабильный Id

    public ShopItemMoney()
        : base(Group.MoneyPackage)
    {
    }

    public MoneyPack.MoneyType GetMoneyPackType()
    {
        return m_type;
    }

    public static string sm_paramShopItemId = "ShopItemId";
    public static string sm_paramType = "MoneyType";
    public override void LoadFromNode(XmlNode node)
    {
        base.LoadFromNode(node);
        m_shopItemId = XmlUtils.GetIntParam(node, sm_paramShopItemId);
        // When GetEnumParam reports failure, the currency type defaults to denarius.
        if (!XmlUtils.GetEnumParam(node, sm_paramType, out m_type, true))
        {
            m_type = MoneyPack.MoneyType.Denarius;
        }
    }

    public override XmlNode GetXmlNode(XmlDocument doc)
    {
        XmlNode node = base.GetXmlNode(doc);
        XmlUtils.AppendChild(node, sm_paramShopItemId, m_shopItemId.ToString());
        XmlUtils.AppendChild(node, sm_paramType, m_type.ToString());
        return node;
    }

    public override void WriteToBin(BinaryWriter file)
    {
        base.WriteToBin(file);
        // The id is stored as an unsigned 16-bit value, so the default -1 is read back as 65535,
        // and ids above 65535 wrap.
        file.Write((ushort)m_shopItemId);
        file.Write((byte)m_type);
    }

    public override void ReadFromBin(BinaryReader file)
    {
        base.ReadFromBin(file);
        m_shopItemId = file.ReadUInt16();
        m_type = (MoneyPack.MoneyType)file.ReadByte();
    }

    public override void Buy(CharacterHuman owner)
    {
        // The grant goes through the discounted getters, so an active bonus is included: a gold
        // price of 100 with a gold bonus of 20 adds 120 gold.
        switch (m_type)
        {
            case MoneyPack.MoneyType.Gold:
                SingletonGameObject<Profile>.Instance.GetMoney().AddGold(DiscountedGoldPrice);
                break;
            case MoneyPack.MoneyType.Denarius:
                SingletonGameObject<Profile>.Instance.GetMoney().AddDenarius(DiscountedDenariusPrice);
                break;
            default:
                Assert.Throw("unknown type of Money");
                break;
        }
        SingletonGameObject<Profile>.Instance.SaveAll();
    }

    public override int DiscountedDenariusPrice
    {
        get
        {
            if(m_promotionMoneyBonus!=null)
            {
                return m_denariusPrice + m_promotionMoneyBonus.DenariusBonus;
            }
            return m_denariusPrice;
        }
        set { m_denariusPrice = value; }
    }

    /// <summary>
    /// Counts as discounted only while a money bonus is set.
    /// </summary>
    public override bool IsPromotionDiscount()
    {
        return m_promotionMoneyBonus != null;
    }

    public int GoldBonusPrice
    {
        get
        {
            return m_promotionMoneyBonus!=null?m_promotionMoneyBonus.GoldBonus:0;
        }
    }

    public int DenariusBonusPrice
    {
        get
        {
            return m_promotionMoneyBonus!=null?m_promotionMoneyBonus.DenariusBonus:0;
        }
    }

    public override int DiscountedGoldPrice
    {
        get
        {
            if (m_promotionMoneyBonus != null)
            {
                return m_goldPrice + m_promotionMoneyBonus.GoldBonus;
            }
            return m_goldPrice;
        }
        set { m_goldPrice = value; }
    }

	/// <summary>
	/// Only a money-bonus promotion or null is accepted. Any other kind is reported through
	/// Assert.Throw, and if execution continues, the previous bonus stays in place.
	/// </summary>
	public override void SetPromotionDiscount(PromotionDiscountDesc value)
	{
		base.SetPromotionDiscount(value);
		if (value == null)
		{
			m_promotionMoneyBonus = null;
		}
		else if (value.IsMoneyBonusPromotion())
		{
			m_promotionMoneyBonus = value as PromotionMoneyBonusDesc;
		}
		else
		{
            Assert.Throw("unsupported type of Promotion " + value);
		}
	}
}
