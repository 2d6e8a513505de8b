using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// Shop entry for a body armor: its defence and the weapon effects it is immune to.
/// </summary>
public class ShopItemArmor : ShopItem
{
    public float m_defence;
    public ArmsImmune m_immune;

    public static string sm_paramDefence = "Defence";
    public static string sm_paramImmune = "Immune";

    public ShopItemArmor()
        : base(Group.Armor)
    {
    }

    public override void LoadFromNode(XmlNode node)
    {
        base.LoadFromNode(node);
        m_defence = XmlUtils.GetFloatParam(node, sm_paramDefence);
        if (!XmlUtils.GetEnumParam(node, sm_paramImmune, out m_immune, true))
        {
            m_immune = ArmsImmune.None;
        }
    }

    public override XmlNode GetXmlNode(XmlDocument doc)
    {
        XmlNode node = base.GetXmlNode(doc);
        XmlUtils.AppendChild(node, sm_paramDefence, m_defence.ToString());
        XmlUtils.AppendChild(node, sm_paramImmune, m_immune.ToString());
        return node;
    }

    public override void WriteToBin(BinaryWriter file)
    {
        base.WriteToBin(file);
        file.Write(m_defence);
        file.Write((byte)m_immune);
    }

    public override void ReadFromBin(BinaryReader file)
    {
        base.ReadFromBin(file);
        m_defence = file.ReadSingle();
        m_immune = (ArmsImmune)file.ReadByte();
    }

    /// <summary>
    /// With an owner the armor is put on at once with the shop's defence; without one it goes
    /// into the inventory.
    /// </summary>
    public override void Buy(CharacterHuman owner)
    {
        if (owner)
        {
            GameObject item = (GameObject)ResourcesProvider.LoadSync(m_prefabName.ToResourcePath());
            Armor armor = item.GetComponent<Armor>();
            armor.Defence = m_defence;
            owner.GetMeshController().ApplyArmor(armor);
        }
        else
        {
            Profile.Instance.GetInventory().AddItem(m_id);
        }
    }
}
