/*
 * Describes an armor set by the shop ids of its armor and helmet, plus a description and a list of
 * checkpoints where it is offered. XML and binary reading and writing add these fields after the
 * base ones, in the same order both ways. Buying records the set as the chosen time-shift set
 * where that applies, then hands each part to its own shop item's Buy. The set's prefab asset is
 * loaded on the first GetArmorSet call and kept.
 */
using System;
using System.IO;
using System.Xml;
using System.Linq;

/// <summary>
/// Shop entry for an armor with its helmet, both referenced by shop item id.
/// </summary>
public class ShopItemArmorSet : ShopItem
{
    const string sm_paramDescription = "Description";
    const string sm_paramArmorItemID = "ArmorItemId";
    const string sm_paramHelmetItemID = "HelmetItemId";
    const string sm_paramCheckPointID = "CheckPoint";

    /// <summary>
    /// Filled by the first GetArmorSet call and reused after that.
    /// </summary>
    ArmorSet m_armorSet = null;

    public ShopItemArmorSet()
        : base(Group.ArmorSet)
    {
        // -1 means the part is absent, so Buy and GetName skip it.
        Description = string.Empty;
        ArmorItemID = -1;
        HelmetItemID = -1;
        CheckPoint = string.Empty;
    }

    public string Description { get; set; }
    public int ArmorItemID { get; set; }
    public int HelmetItemID { get; set; }
    public string CheckPoint { get; set; }

    public override void LoadFromNode(XmlNode node)
    {
        base.LoadFromNode(node);
        Description = XmlUtils.GetStringParam(node, sm_paramDescription);
        ArmorItemID = XmlUtils.GetIntParam(node, sm_paramArmorItemID);
        HelmetItemID = XmlUtils.GetIntParam(node, sm_paramHelmetItemID);
        CheckPoint = XmlUtils.GetStringParam(node, sm_paramCheckPointID);
    }

    public override XmlNode GetXmlNode(XmlDocument doc)
    {
        XmlNode node = base.GetXmlNode(doc);
        XmlUtils.AppendChild(node, sm_paramDescription, Description);
        XmlUtils.AppendChild(node, sm_paramArmorItemID, ArmorItemID.ToString());
        XmlUtils.AppendChild(node, sm_paramHelmetItemID, HelmetItemID.ToString());
        XmlUtils.AppendChild(node, sm_paramCheckPointID, CheckPoint);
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
        file.Write(CheckPoint);
    }

    public override void ReadFromBin(BinaryReader file)
    {
        base.ReadFromBin(file);
        Description = file.ReadString();
        // 65535 is turned back into -1, so a part written as absent reads back as absent.
        ArmorItemID = file.ReadUInt16();
        if (ArmorItemID == UInt16.MaxValue)
            ArmorItemID = -1;
        HelmetItemID = file.ReadUInt16();
        if (HelmetItemID == UInt16.MaxValue)
            HelmetItemID = -1;
        CheckPoint = file.ReadString();
    }

    public ArmorSet GetArmorSet()
    {
        if (m_armorSet == null)
        {
            // Loaded synchronously from the prefab name's resource path as an ArmorSet asset.
            m_armorSet = (ArmorSet)ResourcesProvider.LoadSync(m_prefabName.ToResourcePath(), typeof(ArmorSet));
        }
        return m_armorSet;
    }

    /// <summary>
    /// CheckPoint is a semicolon-separated list of 1-based numbers, the argument 0-based, as for
    /// the weapon sets.
    /// </summary>
    public bool IsAvailableForCheckpoint(int checkPoint)
    {
        string[] checkPoints = CheckPoint.Split(';');
        // With CheckPoint "1;3" and checkPoint 2, the item "3" matches and the result is true.
        // Entries must match exactly, so padded entries like " 3" never match, and an empty list
        // matches nothing.
        return checkPoints.Any(c => c == (checkPoint + 1).ToString());
    }

    public bool IsAvailableForPVP(int checkPoint)
    {
        // Matched by prefab name: 3 looks for "PVP_03_ArmorSet_".
        return m_prefabName.Contains("PVP_0" + checkPoint + "_ArmorSet_");
    }

    /// <summary>
    /// In time-shift mode or the main menu the set is remembered as the chosen one; an owner puts
    /// on both parts at once.
    /// </summary>
    public override void Buy(CharacterHuman owner)
    {
        // The id is stored even when there is no owner.
        if (GameManager.Instance.IsMPTimeShiftMode() || GameManager.Instance.IsMainMenu())
        {
            Profile.Instance.GetTimeShiftSettings().ArmorSetID = m_id;
        }
        // Without an owner, nothing is added to the inventory here.
        if (owner)
        {
            if (ArmorItemID != -1)
            {
                // The armor item's own Buy puts it on the owner with the defence its shop entry
                // gives.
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
        // Gives "Armor + Helmet", or only the armor name when there is no helmet; withUpperCase is
        // passed to both parts.
        string name = ShopManager.Instance.GetItemById<ShopItem>(ArmorItemID).GetName(withUpperCase);
        if (HelmetItemID != -1)
        {
            name += " + " + ShopManager.Instance.GetItemById<ShopItem>(HelmetItemID).GetName(withUpperCase);
        }
        return name;
    }
}
