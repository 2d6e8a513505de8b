/*
 * Describes a shop offer of one or two weapons, each named by its shop item id, with a description
 * and a list of checkpoints. It serializes to XML and binary after the base ShopItem data. Buy
 * removes the owner's current hand weapons and buys each listed weapon item in turn. It also
 * records the set id in the time-shift settings when in that mode or the main menu.
 */
using System.Xml;
using System.IO;
using System;
using System.Linq;
using Rand = UnityEngine.Random;

public class ShopItemWeaponSet : ShopItem
{
    const string sm_paramDescription = "Description";
    const string sm_paramFirstWeaponID = "FirstWeaponId";
    const string sm_paramSecondWeaponID = "SecondWeaponId";
    const string sm_paramCheckPointID = "CheckPoint";

    /// <summary>
    /// Filled on the first GetWeaponSet call and reused after that.
    /// </summary>
    WeaponSet m_weaponSet = null;

    public ShopItemWeaponSet()
        : base(Group.WeaponSet)
    {
        Description = string.Empty;
        CheckPoint = string.Empty;
    }

    public override void LoadFromNode(XmlNode node)
    {
        base.LoadFromNode(node);
        Description = XmlUtils.GetStringParam(node, sm_paramDescription);
        FirstWeaponId = XmlUtils.GetIntParam(node, sm_paramFirstWeaponID);
        SecondWeaponId = XmlUtils.GetIntParam(node, sm_paramSecondWeaponID);
        CheckPoint = XmlUtils.GetStringParam(node, sm_paramCheckPointID);
    }

    public override XmlNode GetXmlNode(XmlDocument doc)
    {
        XmlNode node = base.GetXmlNode(doc);
        XmlUtils.AppendChild(node, sm_paramDescription, Description);
        XmlUtils.AppendChild(node, sm_paramFirstWeaponID, FirstWeaponId.ToString() );
        XmlUtils.AppendChild(node, sm_paramSecondWeaponID, SecondWeaponId.ToString());
        XmlUtils.AppendChild(node, sm_paramCheckPointID, CheckPoint);
        return node;
    }

    public override void WriteToBin(BinaryWriter file)
    {
        base.WriteToBin(file);
        file.Write(Description);
        // Ids are written as UInt16, so a SecondWeaponId of -1 becomes 65535. ReadFromBin maps
        // that value back to -1.
        file.Write((UInt16)FirstWeaponId);
        file.Write((UInt16)SecondWeaponId);
        file.Write(CheckPoint);
    }

    public override void ReadFromBin(BinaryReader file)
    {
        base.ReadFromBin(file);
        Description = file.ReadString();
        FirstWeaponId = file.ReadUInt16();
        if (FirstWeaponId == UInt16.MaxValue)
            FirstWeaponId = -1;
        SecondWeaponId = file.ReadUInt16();
        if (SecondWeaponId == UInt16.MaxValue)
            SecondWeaponId = -1;
        CheckPoint = file.ReadString();
    }

    public WeaponSet GetWeaponSet()
    {
	    // The resource is loaded only while the cache is null. Later calls return the same object.
	    if (m_weaponSet == null)
	    {
            m_weaponSet = (WeaponSet)ResourcesProvider.LoadSync(m_prefabName.ToResourcePath(), typeof(WeaponSet));
	    }
        return m_weaponSet;
    }

    public override void Buy(CharacterHuman owner)
    {
		// This check comes before the owner check, so the id is recorded even when no owner is
		// given.
		if ( GameManager.Instance.IsMPTimeShiftMode() || GameManager.Instance.IsMainMenu())
		{
			Profile.Instance.GetTimeShiftSettings().WeaponSetID = m_id;
		}

        if (owner)
        {
            // Both current hand weapons are force-destroyed before the new ones are bought, so the
            // set replaces them instead of adding to them.
            Weapon weaponLeft = owner.GetWeaponRight();
            Weapon weaponRight = owner.GetWeaponLeft();
            if (weaponLeft != null)
            {
                SingletonManual<WeaponManager>.Instance.DestroyWeapon(weaponLeft, force: true);
            }
            if (weaponRight != null)
            {
                SingletonManual<WeaponManager>.Instance.DestroyWeapon(weaponRight, force: true);
            }

            // The first id must resolve to a ShopItemWeapon. The second is fetched as a plain
            // ShopItem, and only when it is not -1.
            ShopItemWeapon firstWeapon = ShopManager.Instance.GetItemById<ShopItemWeapon>(FirstWeaponId);
            firstWeapon.Buy(owner);
            if (SecondWeaponId != -1)
            {
                ShopItem secondWeapon = ShopManager.Instance.GetItemById(SecondWeaponId);
                secondWeapon.Buy(owner);
            }
        }
    }

	public override string GetName(bool withUpperCase = false)
	{
		// For two weapons the names are joined, as in "A + B".
		string name = ShopManager.Instance.GetItemById<ShopItem>(FirstWeaponId).GetName(withUpperCase);
        if (SecondWeaponId != -1)
        {
            name += " + ";
            name += ShopManager.Instance.GetItemById<ShopItem>(SecondWeaponId).GetName(withUpperCase);
        }
		return name;
	}

    public bool IsAvailableForCheckpoint(int checkPoint)
    {
        // CheckPoint holds numbers separated by semicolons and is compared with checkPoint + 1. So
        // "1;3" matches checkpoints 0 and 2, and an empty string matches none.
        string[] checkPoints = CheckPoint.Split(';');
        return checkPoints.Any(c => c == (checkPoint + 1).ToString());
    }

    public bool IsAvailableForPVP(int checkPoint)
    {
        // This is a substring test on the prefab name. Checkpoint 2 looks for "PVP_02_WeaponSet_",
        // and checkpoint 12 looks for "PVP_012_WeaponSet_".
        return m_prefabName.Contains("PVP_0" + checkPoint + "_WeaponSet_");
    }

    public string Description { get; set; }
    public int FirstWeaponId { get; set; }
    public int SecondWeaponId { get; set; }
    public string CheckPoint { get; set; }
}
