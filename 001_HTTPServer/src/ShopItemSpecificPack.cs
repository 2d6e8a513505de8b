/*
 * Sells a bundle whose contents are other shop items, listed by id in a comma-separated parameter
 * string. StartBuying hands the pack to the store manager. Buy buys each listed item with no
 * owner, marks the pack type as accrued in the profile settings, removes the pack from the
 * workshop screen when a frontend exists, and saves. The type, the parameter string and the
 * description id are added to the in-app fields in XML and binary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;

public class ShopItemSpecificPack : ShopItemInApp
{
    public enum SpecifikPackType
    {
        ThumzapAdvirtesmentWorkshop = 0,//"Unlock Weapons" позволяет разблокировать Гардианов и купить Клеопатру
        UnicPackOfGold = 1,//"Unic pack of Gold"(Ulma Orgun и Xanatos и Gold pack M)
        UnicPackGoldAndKolhidSword = 2,//"Unic Pack of Gold & Kolhid Sword" (Gold pack XL и Kolhid Sword)
    };

    private SpecifikPackType m_type;
    private const string ParamTypeKey = "SpecifikPackType";

    private string m_specificParameter = string.Empty;
    private const string ParamParameterKey = "Paramter";
    private const string DescriptionIdKey = "DescriptionId";

    static Action<ShopItem> s_OnBuySpecialPack = null;

    public string DescriptionId { get; private set; }

    public ShopItemSpecificPack()
        : base(Group.SpecificPack)
    {
    }


    public override void LoadFromNode(XmlNode node)
    {
        base.LoadFromNode(node);
        // A missing or unparsable pack type falls back to ThumzapAdvirtesmentWorkshop.
        if(!XmlUtils.GetEnumParam<SpecifikPackType>(node, ParamTypeKey, out m_type, true))
        {
            m_type = SpecifikPackType.ThumzapAdvirtesmentWorkshop;
        }
        m_specificParameter = XmlUtils.GetStringParam(node, ParamParameterKey);
        DescriptionId = XmlUtils.GetStringParam(node, DescriptionIdKey);
    }

    public override XmlNode GetXmlNode(XmlDocument doc)
    {
        XmlNode node = base.GetXmlNode(doc);
        XmlUtils.AppendChild(node, ParamTypeKey, m_type.ToString());
        XmlUtils.AppendChild(node, ParamParameterKey, m_specificParameter);
        XmlUtils.AppendChild(node, DescriptionIdKey, DescriptionId);
        return node;
    }

    public override void WriteToBin(BinaryWriter file)
    {
        base.WriteToBin(file);
        file.Write((byte)m_type);
        file.Write(m_specificParameter);
        file.Write(DescriptionId);
    }

    public override void ReadFromBin(BinaryReader file)
    {
        base.ReadFromBin(file);
        m_type = (SpecifikPackType)file.ReadByte();
        m_specificParameter = file.ReadString();
        DescriptionId = file.ReadString();
    }

    public void StartBuying()
    {
        // Every known type goes to BuyProduct with the same arguments; an unknown value does
        // nothing.
        switch (m_type)
        {
            case SpecifikPackType.ThumzapAdvirtesmentWorkshop:
                Singleton<StoreManager>.Instance.BuyProduct(this, true);
                break;
            case SpecifikPackType.UnicPackOfGold:
            case SpecifikPackType.UnicPackGoldAndKolhidSword:
                Singleton<StoreManager>.Instance.BuyProduct(this, true);
                break;
            default:
                break;
        }
    }

    public override void Buy(CharacterHuman owner)
    {
        // Split does not trim, so "3, 7" yields " 7", which matches no id.
        List<string> allBuyings = m_specificParameter.Split(new char[] { ',' }).ToList();
        switch (m_type)
        {
            case SpecifikPackType.ThumzapAdvirtesmentWorkshop:
                // This type uses only the second entry: for "5,12" only the item with id 12 is
                // bought. The parameter therefore needs at least two entries.
                ShopItem shopItem = ShopManager.ShopItemsList.Find(i => allBuyings[1] == i.m_id.ToString());
                shopItem.Buy(null);
                break;
            case SpecifikPackType.UnicPackOfGold:
            case SpecifikPackType.UnicPackGoldAndKolhidSword:
                // Every shop item whose id string appears in the list is bought once, so "3,7"
                // buys items 3 and 7, and repeating an id in the string does not buy it twice.
                List<ShopItem> allBuyShopItems = ShopManager.ShopItemsList.FindAll(i => allBuyings.Contains(i.m_id.ToString()));
                allBuyShopItems.ForEach(i => i.Buy(null));
                break;
            default:
                break;
        }
        // The check keeps each pack type in the accrued list at most once.
        if (!SingletonGameObject<Profile>.Instance.GetCurrentSettings().SpecificPackAccrued.Contains((int)m_type))
        {
            SingletonGameObject<Profile>.Instance.GetCurrentSettings().SpecificPackAccrued.Add((int)m_type);
        }
        // The screen update is skipped when no frontend instance exists, but the profile is still
        // saved below.
        if (FrontendManager.TryInstance() != null)
        {
            int indexInWorkShopItems = Singleton<ShopManager>.Instance.GetWorkshopItems().IndexOf(this);
            // The restore message is shown for the gold packs but not for the workshop unlock.
            bool bShowRestoreMessage = m_type != SpecifikPackType.ThumzapAdvirtesmentWorkshop;
            WorkshopScreen screen = FrontendManager.Instance().GetWorkshopScreen();
            screen.DeleteSpecialPack(indexInWorkShopItems, bShowRestoreMessage);
        }
        SingletonGameObject<Profile>.Instance.SaveAll();
    }

    /// <summary>
    /// Returns false for every pack type.
    /// </summary>
    public bool IsNeedShowInWorkShop
    {
        get
        {
            CurrentSettings settings = SingletonGameObject<Profile>.Instance.GetCurrentSettings();
            switch (m_type)
            {
                case SpecifikPackType.ThumzapAdvirtesmentWorkshop:
                case SpecifikPackType.UnicPackOfGold:
                case SpecifikPackType.UnicPackGoldAndKolhidSword:
                    return false;
                default:
                    return false;
            }
        }
    }

    public SpecifikPackType PackType { get { return m_type; } }

}
