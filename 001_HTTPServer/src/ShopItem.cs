using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

/// <summary>
/// One entry of the shop catalogue: its group, id, names, prices and how it is bought. The
/// subclasses add the group's own fields; each reads and writes them after the base fields in
/// XML and in the binary catalogue, where the group byte comes first so CreateFromBin knows
/// which class to make.
/// </summary>
public abstract class ShopItem
{
    public enum Group
    {
        Unknown,
        Weapon,
        Shield,
        HandWeapon,
        Helmet,
        Armor,
        Potion,
        MoneyPackage,
        NoAds,
        NoAds2,
        RespawnPoints,
        WeaponSet,
        ArmorSet,
        Booster,
        BoosterPack,
        ModeUnlock,
        SpecificPack
    }

    /// <summary>
    /// Orders by gold price, then denarius price, then id.
    /// </summary>
    public class Comparer : IComparer<ShopItem>
    {
        public int Compare(ShopItem x, ShopItem y)
        {
            int result = x.DiscountedGoldPrice.CompareTo(y.DiscountedGoldPrice);
            if (result == 0)
            {
                result = x.DiscountedDenariusPrice.CompareTo(y.DiscountedDenariusPrice);
            }
            if (result == 0)
            {
                result = x.m_id.CompareTo(y.m_id);
            }
            return result;
        }
    }

    public static string sm_nodeName = "ShopItem";
    public static string sm_paramGroup = "Group";
    public static string sm_paramId = "Id";
    public static string sm_paramName = "Name";
    public static string sm_paramPrefabName = "PrefabName";
    public static string sm_paramIcon = "Icon";
    public static string sm_paramGoldPrice = "GoldPrice";
    public static string sm_paramDenariusPrice = "DenariusPrice";

    public Group m_group = Group.Unknown;
    public int m_id = -1;
    /// <summary>
    /// A text key; GetName translates it.
    /// </summary>
    public string m_name = string.Empty;
    public string m_prefabName = string.Empty;
    public string m_icon = string.Empty;
    protected int m_goldPrice = 0;
    protected int m_denariusPrice = 0;

    private PromotionDiscountDesc m_promotionDiscount;

    protected ShopItem(Group group)
    {
        m_group = group;
    }

    public static ShopItem CreateForGroup(Group group)
    {
        switch (group)
        {
            case Group.Weapon: return new ShopItemWeapon();
            case Group.Shield: return new ShopItemShield();
            case Group.Helmet: return new ShopItemHelmet();
            case Group.Armor: return new ShopItemArmor();
            case Group.Potion: return new ShopItemPotion();
            case Group.MoneyPackage: return new ShopItemMoney();
            case Group.NoAds: return new ShopItemNoAds();
            case Group.NoAds2: return new ShopItemNoAds2();
            case Group.WeaponSet: return new ShopItemWeaponSet();
            case Group.ArmorSet: return new ShopItemArmorSet();
            case Group.Booster: return new ShopItemBooster();
            case Group.BoosterPack: return new ShopItemBoosterPack();
            case Group.ModeUnlock: return new ShopItemModeUnlock();
            case Group.SpecificPack: return new ShopItemSpecificPack();
        }
        throw new ArgumentException("ShopItem: no item class for group " + group);
    }

    /// <summary>
    /// Reads one record that WriteToBin wrote: the group byte, then the item's fields.
    /// </summary>
    public static ShopItem CreateFromBin(BinaryReader file)
    {
        Group group = (Group)file.ReadByte();
        ShopItem item = CreateForGroup(group);
        item.ReadFromBin(file);
        return item;
    }

    public int GoldPrice
    {
        get { return m_goldPrice; }
        set { m_goldPrice = value; }
    }

    public int DenariusPrice
    {
        get { return m_denariusPrice; }
        set { m_denariusPrice = value; }
    }

    /// <summary>
    /// The price after a running discount promotion for this item; the plain price otherwise.
    /// </summary>
    public virtual int DiscountedGoldPrice
    {
        get { return IsPromotionDiscount() ? m_promotionDiscount.DiscountedGoldPrice : m_goldPrice; }
        set { m_goldPrice = value; }
    }

    public virtual int DiscountedDenariusPrice
    {
        get { return IsPromotionDiscount() ? m_promotionDiscount.DiscountedDenariusPrice : m_denariusPrice; }
        set { m_denariusPrice = value; }
    }

    public virtual bool IsPromotionDiscount()
    {
        return m_promotionDiscount != null;
    }

    /// <summary>
    /// Null ends the promotion.
    /// </summary>
    public virtual void SetPromotionDiscount(PromotionDiscountDesc value)
    {
        m_promotionDiscount = value;
    }

    public int GetID()
    {
        return m_id;
    }

    public virtual string GetName(bool withUpperCase = false)
    {
        string name = m_name.Translate();
        return withUpperCase ? name.ToUpper() : name;
    }

    public virtual void LoadFromNode(XmlNode node)
    {
        m_id = XmlUtils.GetIntParam(node, sm_paramId);
        m_name = XmlUtils.GetStringParam(node, sm_paramName);
        m_prefabName = XmlUtils.GetStringParam(node, sm_paramPrefabName);
        m_icon = XmlUtils.GetStringParam(node, sm_paramIcon);
        m_goldPrice = XmlUtils.GetIntParam(node, sm_paramGoldPrice);
        m_denariusPrice = XmlUtils.GetIntParam(node, sm_paramDenariusPrice);
    }

    public virtual XmlNode GetXmlNode(XmlDocument doc)
    {
        XmlNode node = doc.CreateElement(sm_nodeName);
        XmlUtils.AppendChild(node, sm_paramGroup, m_group.ToString());
        XmlUtils.AppendChild(node, sm_paramId, m_id.ToString());
        XmlUtils.AppendChild(node, sm_paramName, m_name);
        XmlUtils.AppendChild(node, sm_paramPrefabName, m_prefabName);
        XmlUtils.AppendChild(node, sm_paramIcon, m_icon);
        XmlUtils.AppendChild(node, sm_paramGoldPrice, m_goldPrice.ToString());
        XmlUtils.AppendChild(node, sm_paramDenariusPrice, m_denariusPrice.ToString());
        return node;
    }

    /// <summary>
    /// The group byte first (CreateFromBin reads it), then the base fields; subclasses append theirs.
    /// </summary>
    public virtual void WriteToBin(BinaryWriter file)
    {
        file.Write((byte)m_group);
        file.Write(m_id);
        file.Write(m_name ?? string.Empty);
        file.Write(m_prefabName ?? string.Empty);
        file.Write(m_icon ?? string.Empty);
        file.Write(m_goldPrice);
        file.Write(m_denariusPrice);
    }

    /// <summary>
    /// Reads what WriteToBin wrote after the group byte.
    /// </summary>
    public virtual void ReadFromBin(BinaryReader file)
    {
        m_id = file.ReadInt32();
        m_name = file.ReadString();
        m_prefabName = file.ReadString();
        m_icon = file.ReadString();
        m_goldPrice = file.ReadInt32();
        m_denariusPrice = file.ReadInt32();
    }

    /// <summary>
    /// Hands the bought item over: to owner when one is given, else to the profile.
    /// </summary>
    public abstract void Buy(CharacterHuman owner = null);

    public override string ToString()
    {
        return m_group + " " + m_id + " " + m_name;
    }
}
