/*
 * Describes a shop booster: its text, icon, the number of boosters it grants, and availability
 * flags for two single-player and three multiplayer game modes. The same fields move through XML
 * (LoadFromNode/GetXmlNode) and a binary form (WriteToBin/ReadFromBin), each handling the base
 * item's data first. Buying adds boosters of this item's id to the profile inventory. GetBooster
 * loads the booster prefab on first use and caches it.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

public class ShopItemBooster : ShopItemInApp
{
	public string Description { get; private set; }
	public string FrontendIcon { get; private set; }
	public int Count { get; private set; }
	public Dictionary<TimeShiftManager.GameMode, bool> Modes { get; private set; }
	public Dictionary<MultiPlayerManager.GameMode, bool> MultiplayerModes { get; private set; }

	private const string sm_paramDescription = "Description";
	private const string sm_paramCount = "Count";
	private const string sm_paramFrontendIcon = "FrontendIcon";
	private const string sm_paramAvailability = "AvailableIn";
	private const string sm_paramMultiplayerAvailability = "MultiplayerAvailableIn";

	private Booster m_booster;

	public ShopItemBooster()
		: base(Group.Booster)
	{
		Description = string.Empty;
		FrontendIcon = string.Empty;
		Modes = new Dictionary<TimeShiftManager.GameMode, bool>();
		// Every mode starts available, so each dictionary already holds a key for every mode index
		// before loading, and the serializers can index it directly.
		for (int i = 0; i < 2; i++)
		{
			Modes.Add((TimeShiftManager.GameMode) i, true);
		}
		MultiplayerModes = new Dictionary<MultiPlayerManager.GameMode, bool>();
		for (int i = 0; i < 3; i++)
		{
			MultiplayerModes.Add((MultiPlayerManager.GameMode) i, true);
		}
	}

	public override void LoadFromNode(XmlNode node)
	{
		base.LoadFromNode(node);
		Description = XmlUtils.GetStringParam(node, sm_paramDescription);
		FrontendIcon = XmlUtils.GetStringParam(node, sm_paramFrontendIcon);
		Count = XmlUtils.GetIntParam(node, sm_paramCount);
		for (int i = 0; i < 2; i++)
		{
			TimeShiftManager.GameMode gameMode = (TimeShiftManager.GameMode) i;
			// The key is the prefix followed by the enum member's name. Only a value of exactly 1
			// marks the mode available; any other value clears it.
			int res = XmlUtils.GetIntParam(node, sm_paramAvailability + gameMode);
			Modes[gameMode] = res == 1;
		}
		for (int i = 0; i < 3; i++)
		{
			MultiPlayerManager.GameMode gameMode = (MultiPlayerManager.GameMode) i;
			int res = XmlUtils.GetIntParam(node, sm_paramMultiplayerAvailability + gameMode);
			MultiplayerModes[gameMode] = res == 1;
		}
	}

	public override XmlNode GetXmlNode(XmlDocument doc)
	{
		XmlNode node = base.GetXmlNode(doc);
		XmlUtils.AppendChild(node, sm_paramDescription, Description);
		XmlUtils.AppendChild(node, sm_paramCount, Count.ToString());
		XmlUtils.AppendChild(node, sm_paramFrontendIcon, FrontendIcon);
		for (int i = 0; i < 2; i++)
		{
			TimeShiftManager.GameMode gameMode = (TimeShiftManager.GameMode) i;
			XmlUtils.AppendChild(node, sm_paramAvailability + gameMode, (Modes[gameMode] ? 1 : 0).ToString());
		}
		for (int i = 0; i < 3; i++)
		{
			MultiPlayerManager.GameMode gameMode = (MultiPlayerManager.GameMode) i;
			XmlUtils.AppendChild(node, sm_paramMultiplayerAvailability + gameMode, (MultiplayerModes[gameMode] ? 1 : 0).ToString());
		}
		return node;
	}

	public override void WriteToBin(BinaryWriter file)
	{
		base.WriteToBin(file);
		file.Write(Description);
		// Count takes two bytes. These fields must stay in the order ReadFromBin reads them.
		file.Write((ushort)Count);
		file.Write(FrontendIcon);
		// Each flag list is prefixed with its length in one byte, so the reader knows how many
		// booleans follow.
		int cnt = 2;
		file.Write((byte)cnt);
		for (int i = 0; i < cnt; i++)
		{
			TimeShiftManager.GameMode gameMode = (TimeShiftManager.GameMode)i;
			file.Write(Modes[gameMode]);
		}
		cnt = 3;
		file.Write((byte)cnt);
		for (int i = 0; i < cnt; i++)
		{
			MultiPlayerManager.GameMode gameMode = (MultiPlayerManager.GameMode)i;
			file.Write(MultiplayerModes[gameMode]);
		}
	}

	public override void ReadFromBin(BinaryReader file)
	{
		base.ReadFromBin(file);
		Description = file.ReadString();
		Count = file.ReadInt16();
		FrontendIcon = file.ReadString();
		int cnt = file.ReadByte();
		for (int i = 0; i < cnt; i++)
		{
			TimeShiftManager.GameMode gameMode = (TimeShiftManager.GameMode)i;
			Modes[gameMode] = file.ReadBoolean();
		}
		cnt = file.ReadByte();
		for (int i = 0; i < cnt; i++)
		{
			MultiPlayerManager.GameMode gameMode = (MultiPlayerManager.GameMode)i;
			MultiplayerModes[gameMode] = file.ReadBoolean();
		}
	}

	public Booster GetBooster()
	{
		// The prefab is loaded synchronously only on the first call. Later calls return the cached
		// instance.
		if (m_booster == null)
		{
			m_booster = (Booster)ResourcesProvider.LoadSync(StringUtils.ToResourcePath(m_prefabName), typeof(Booster));
		}
		return m_booster;
	}

	public override void Buy(CharacterHuman owner)
	{
		// The owner is not used here; the item's own Count of boosters with this id is granted.
		Profile.Instance.GetInventory().AddBooster(m_id, Count);
	}

	public void Buy(CharacterHuman owner, int count)
	{
		Profile.Instance.GetInventory().AddBooster(m_id, count);
	}
}
