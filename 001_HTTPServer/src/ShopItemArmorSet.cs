using System;
using System.IO;
using System.Xml;

/// <summary>
/// Shop entry for an armor with its helmet, both referenced by shop item id.
/// </summary>
public class ShopItemArmorSet : ShopItem
{
    const string sm_paramDescription = "Description";
    const string sm_paramArmorItemID = "ArmorItemId";
    const string sm_paramHelmetItemID = "HelmetItemId";

    public ShopItemArmorSet()
        : base(Group.ArmorSet)
    {
        Description = string.Empty;
        ArmorItemID = -1;
        HelmetItemID = -1;
    }

    public string Description { get; set; }
    public int ArmorItemID { get; set; }
    public int HelmetItemID { get; set; }

    public override void LoadFromNode(XmlNode node)
    {
        base.LoadFromNode(node);
        Description = XmlUtils.GetStringParam(node, sm_paramDescription);
        ArmorItemID = XmlUtils.GetIntParam(node, sm_paramArmorItemID);
        HelmetItemID = XmlUtils.GetIntParam(node, sm_paramHelmetItemID);
    }

    public override XmlNode GetXmlNode(XmlDocument doc)
    {
        XmlNode node = base.GetXmlNode(doc);
        XmlUtils.AppendChild(node, sm_paramDescription, Description);
        XmlUtils.AppendChild(node, sm_paramArmorItemID, ArmorItemID.ToString());
        XmlUtils.AppendChild(node, sm_paramHelmetItemID, HelmetItemID.ToString());
        return node;
    }

    /// <summary>
    /// Ids are 16 bits; -1 is kept as 65535.
    /// </summary>
    public override void WriteToBin(BinaryWriter file)
    {
        base.WriteToBin(file);
        file.Write(Description);
        file.Write((UInt16)ArmorItemID);
        file.Write((UInt16)HelmetItemID);
    }

    public override void ReadFromBin(BinaryReader file)
    {
        base.ReadFromBin(file);
        Description = file.ReadString();
        ArmorItemID = file.ReadUInt16();
        if (ArmorItemID == UInt16.MaxValue)
            ArmorItemID = -1;
        HelmetItemID = file.ReadUInt16();
        if (HelmetItemID == UInt16.MaxValue)
            HelmetItemID = -1;
    }

    /// <summary>
    /// In time-shift mode or the main menu the set is remembered as the chosen one; an owner puts
    /// on both parts at once.
    /// </summary>
    public override void Buy(CharacterHuman owner)
    {
        if (GameManager.Instance.IsMPTimeShiftMode() || GameManager.Instance.IsMainMenu())
        {
            Profile.Instance.GetTimeShiftSettings().ArmorSetID = m_id;
        }
        if (owner)
        {
            if (ArmorItemID != -1)
            {
                ShopManager.Instance.GetItemById(ArmorItemID).Buy(owner);
            }
            if (HelmetItemID != -1)
            {
                ShopManager.Instance.GetItemById(HelmetItemID).Buy(owner);
            }
        }
    }

    public override string GetName(bool withUpperCase = false)
    {
        string name = ShopManager.Instance.GetItemById<ShopItem>(ArmorItemID).GetName(withUpperCase);
        if (HelmetItemID != -1)
        {
            name += " + " + ShopManager.Instance.GetItemById<ShopItem>(HelmetItemID).GetName(withUpperCase);
        }
        return name;
    }
}
