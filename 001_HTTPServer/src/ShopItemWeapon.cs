/*
 * Describes one weapon sold in the shop. It holds the weapon's type, category, level and stats,
 * and reads and writes them as XML or binary on top of the base ShopItem fields. Buy either
 * creates the weapon for a character or adds the item's id to the profile inventory.
 */
using System.Xml;
using System.IO;
using System;
using Random = UnityEngine.Random;

public class ShopItemWeapon : ShopItem
{
	public Weapon.Type m_subType;
	public Weapon.Category m_category;
	public int m_level;
	public float m_durability;
	public float m_power;
	public float m_abilityChance;
	public float m_abilityPower;
	
	public ShopItemWeapon(): base(Group.Weapon)
	{

	}

	public static string sm_paramSubType = "SubType";
	public static string sm_paramLevel = "Level";
    public static string sm_paramCategory = "Category";
    public static string sm_paramDurability = "Durability";
    public static string sm_paramPower = "Power";
    public static string sm_paramAbilityChance = "AbilityChance";
    public static string sm_paramAbilityPower = "AbilityPower";

	public override void LoadFromNode(XmlNode node)
	{
		base.LoadFromNode(node);

		// If GetEnumParam reports failure, the subtype falls back to Weapon.Type.Number. The
		// category below falls back to Normal the same way. The numeric fields have no fallback.
		if (!XmlUtils.GetEnumParam(node, sm_paramSubType, out m_subType, true))
		{
			m_subType = Weapon.Type.Number;
		}

		if (!XmlUtils.GetEnumParam(node, sm_paramCategory, out m_category, true))
		{
			m_category = Weapon.Category.Normal;
		}

		m_level = XmlUtils.GetIntParam(node, sm_paramLevel);		
		
		m_durability = XmlUtils.GetFloatParam(node, sm_paramDurability);
		
		m_power = XmlUtils.GetFloatParam(node, sm_paramPower);
		
		m_abilityChance = XmlUtils.GetFloatParam(node, sm_paramAbilityChance);
		
		m_abilityPower = XmlUtils.GetFloatParam(node, sm_paramAbilityPower);
	}

	public override XmlNode GetXmlNode(XmlDocument doc)
	{
		// Each child is written under the same key LoadFromNode reads, so a node written here can
		// be loaded back.
		XmlNode nodeWeapon = base.GetXmlNode(doc);		
		XmlUtils.AppendChild(nodeWeapon, sm_paramSubType, m_subType.ToString());

		XmlUtils.AppendChild(nodeWeapon, sm_paramLevel, m_level.ToString());
		XmlUtils.AppendChild(nodeWeapon, sm_paramCategory, m_category.ToString());
		XmlUtils.AppendChild(nodeWeapon, sm_paramDurability, m_durability.ToString());

		XmlUtils.AppendChild(nodeWeapon, sm_paramPower, m_power.ToString());

        XmlUtils.AppendChild(nodeWeapon, sm_paramAbilityChance, m_abilityChance.ToString());

        XmlUtils.AppendChild(nodeWeapon, sm_paramAbilityPower, m_abilityPower.ToString());
			return nodeWeapon;
	}

	public override void WriteToBin(BinaryWriter file)
	{
		base.WriteToBin(file);

		// The field order must match ReadFromBin exactly. Subtype, level and category are each
		// cast to one byte, so only the low 8 bits survive: a level of 300 reads back as 44.
		file.Write((byte)m_subType);
		file.Write((byte)m_level);
		file.Write((byte)m_category);

		file.Write(m_durability);
		file.Write(m_power);


		file.Write(m_abilityChance);
		file.Write(m_abilityPower);		
	}

	public override void ReadFromBin(BinaryReader file)
	{
		base.ReadFromBin(file);

		// The fields are read in the order WriteToBin wrote them, after the base fields.
		m_subType = (Weapon.Type)file.ReadByte();

		m_level = file.ReadByte();

		m_category = (Weapon.Category)file.ReadByte();

		m_durability = file.ReadSingle();

		m_power = file.ReadSingle();

		m_abilityChance = file.ReadSingle();

		m_abilityPower = file.ReadSingle();
	}

	public override void Buy(CharacterHuman owner)
	{
	    // With an owner, the weapon is created on that character. Without one, only the item id is
	    // stored in the inventory.
	    if (owner)
	    {
	        string path = m_prefabName.ToResourcePath();
	        Weapon weapon = SingletonManual<WeaponManager>.Instance.CreateWeapon(path, Weapon.SourceType.MaclerShop, owner);

            // In real-time multiplayer, the stats come from the weapon-set config found by this
            // item's id, not from this item's own fields.
            if (GameManager.Instance.IsMPRealTimeMode())
            {
                WeaponSet.WeaponConfig config =
                    ShopManager.Instance.GetWeaponSetConfigByWeaponIDFromWeaponSet(m_id);

                weapon.SetPower(config.m_power);
                weapon.SetDurability(config.m_durability);
                weapon.SetAbilityChance(config.m_abilityChance);
                weapon.SetAbilityPower(config.m_abilityPower);
                weapon.SetMinimalDamage(config.m_minimalDamage);
            }
	    }
	    else
	    {
            Profile.Instance.GetInventory().AddItem(m_id);
	    }
	}
}
