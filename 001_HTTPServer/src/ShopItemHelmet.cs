/*
 * Describes a shop helmet, adding a defence value, category and immunity to the base item data,
 * with matching XML and binary forms. Buying either equips the helmet prefab on the given
 * character or, with no character, records the item in the profile inventory.
 */
using System.IO;
using System.Xml;
using UnityEngine;

public class ShopItemHelmet : ShopItem
{
	public float m_defence;
	public Helmet.Category m_category;
	public ArmsImmune m_immune;

	public ShopItemHelmet()
		: base(Group.Helmet)
	{
	}

	public static string sm_paramDefence = "Defence";
	public static string sm_paramCategory = "Category";
	public static string sm_paramImmune = "Immune";

	public override void LoadFromNode(XmlNode node)
	{
		base.LoadFromNode(node);
		m_defence = XmlUtils.GetFloatParam(node, sm_paramDefence);
		
		Helmet.Category cat;
		// When GetEnumParam reports failure, the category falls back to Normal. The immunity below
		// falls back to None the same way.
		if (XmlUtils.GetEnumParam<Helmet.Category>(node, sm_paramCategory, out cat, true))
			m_category = cat;
		else
			m_category = Helmet.Category.Normal;

		ArmsImmune immune;
		if (XmlUtils.GetEnumParam<ArmsImmune>(node, sm_paramImmune, out immune, true))
			m_immune = immune;
		else
			m_immune = ArmsImmune.None;
	}

	public override XmlNode GetXmlNode(XmlDocument doc)
	{
		XmlNode node = base.GetXmlNode(doc);
		XmlUtils.AppendChild(node, sm_paramDefence, m_defence.ToString());
		XmlUtils.AppendChild(node, sm_paramCategory, m_category.ToString());
		XmlUtils.AppendChild(node, sm_paramImmune, m_immune.ToString());
		return node;
	}


	public override void Buy(CharacterHuman owner)
	{
		if (owner)
		{
			string path = StringUtils.ToResourcePath(m_prefabName);
			var item = (GameObject)ResourcesProvider.LoadSync(path);
			var helmet = item.GetComponent<Helmet>();
			// The shop's defence value replaces the one on the loaded prefab's Helmet component
			// before the helmet is applied.
			helmet.Defence = m_defence;
			owner.GetMeshController().ApplyHelmet(helmet);
		}
		else
		{
			Profile.Instance.GetInventory().AddItem(m_id);
		}
	}

	public override void WriteToBin(BinaryWriter file)
	{
		base.WriteToBin(file);
		file.Write(m_defence);
		// Category and immunity are stored as one byte each, so they round-trip only for enum
		// values 0–255.
		file.Write((byte)m_category);
		file.Write((byte)m_immune);
	}

	public override void ReadFromBin(BinaryReader file)
	{
		base.ReadFromBin(file);
		m_defence = file.ReadSingle();
		m_category = (Helmet.Category)file.ReadByte();
		m_immune = (ArmsImmune)file.ReadByte();
	}
}
