/*
 * Sells a shield with a level, a weapon category, durability and power, saved to XML and binary on
 * top of the base shop item. With a buying character, Buy creates the shield as a weapon on that
 * character. When no character is given, Buy adds the item id to the profile inventory;
 * ShopItemSpecificPack uses this path for items bundled in a pack.
 */
using System.IO;
using System.Xml;

public class ShopItemShield : ShopItem
{
    public int m_level; // он же Id уровня
    public Weapon.Category m_category;
    public float m_durability = 0;
    public float m_power = 0;

    public ShopItemShield()
        : base(Group.Shield)
    {
    }

    public static string sm_paramLevel = "Level";
    public static string sm_paramCategory = "Category";
    public static string sm_paramDurability = "Durability";
    public static string sm_paramPower = "Power";
    public override void LoadFromNode(XmlNode node)
    {
        base.LoadFromNode(node);
        m_level = XmlUtils.GetIntParam(node, sm_paramLevel);
        // A missing or unparsable category falls back to Normal.
        if (!XmlUtils.GetEnumParam(node, sm_paramCategory, out m_category, true))
        {
            m_category = Weapon.Category.Normal;
        }
        m_durability = XmlUtils.GetFloatParam(node, sm_paramDurability);
        m_power = XmlUtils.GetFloatParam(node, sm_paramPower);
    }

    public override XmlNode GetXmlNode(XmlDocument doc)
    {
        XmlNode node = base.GetXmlNode(doc);
        XmlUtils.AppendChild(node, sm_paramLevel, m_level.ToString());
        XmlUtils.AppendChild(node, sm_paramCategory, m_category.ToString());
        XmlUtils.AppendChild(node, sm_paramDurability, m_durability.ToString());
        XmlUtils.AppendChild(node, sm_paramPower, m_power.ToString());
        return node;
    }

    public override void WriteToBin(BinaryWriter file)
    {
        base.WriteToBin(file);
        // Level and category are stored as single bytes, so a level of 300 is read back as 44.
        file.Write((byte)m_level);
        file.Write((byte)m_category);
        file.Write(m_durability);
        file.Write(m_power);
    }

    public override void ReadFromBin(BinaryReader file)
    {
        base.ReadFromBin(file);
        m_level = file.ReadByte();
        m_category = (Weapon.Category)file.ReadByte();
        m_durability = file.ReadSingle();
        m_power = file.ReadSingle();
    }

    public override void Buy(CharacterHuman owner)
    {
        if (owner)
        {
            string path = StringUtils.ToResourcePath(m_prefabName);
            Weapon weapon = SingletonManual<WeaponManager>.Instance.CreateWeapon(path, Weapon.SourceType.MaclerShop, owner);
            // In multiplayer real-time mode, the weapon's stats are overwritten from the
            // weapon-set entry that matches this item's id. The power and durability stored on
            // this item therefore do not apply there.
            if(SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
            {
                WeaponSet.WeaponConfig weaponConfig = Singleton<ShopManager>.Instance.GetWeaponSetConfigByWeaponIDFromWeaponSet(m_id);
                weapon.SetPower(weaponConfig.m_power);
                weapon.SetDurability(weaponConfig.m_durability);
                weapon.SetAbilityChance(weaponConfig.m_abilityChance);
                weapon.SetAbilityPower(weaponConfig.m_abilityPower);
                weapon.SetMinimalDamage(weaponConfig.m_minimalDamage);
            }
        }
        else
        {
            // Without an owner nothing is spawned; only the id is recorded.
            SingletonGameObject<Profile>.Instance.GetInventory().AddItem(m_id);
        }
    }
}
