/*
 * Describes a shop pack that grants a fixed number of every booster item in the shop. Description
 * and Count follow the base item's data in both the XML and the binary form.
 */
using System.IO;
using System.Xml;

public class ShopItemBoosterPack : ShopItemInApp
{
	public string Description { get; private set; }
	public int Count { get; private set; }

	private const string sm_paramDescription = "Description";
	private const string sm_paramCount = "Count";

	public ShopItemBoosterPack()
		: base(Group.BoosterPack)
	{
		Description = string.Empty;
		Count = 0;
	}

	public override void LoadFromNode(XmlNode node)
	{
		base.LoadFromNode(node);
		Description = XmlUtils.GetStringParam(node, sm_paramDescription);
		Count = XmlUtils.GetIntParam(node, sm_paramCount);
	}

	public override XmlNode GetXmlNode(XmlDocument doc)
	{
		XmlNode node = base.GetXmlNode(doc);
		XmlUtils.AppendChild(node, sm_paramDescription, Description);
		XmlUtils.AppendChild(node, sm_paramCount, Count.ToString());
		return node;
	}

	public override void WriteToBin(BinaryWriter file)
	{
		base.WriteToBin(file);
		file.Write(Description);
		// Count takes two bytes after the description string, matching the order ReadFromBin
		// reads.
		file.Write((ushort)Count);
	}

	public override void ReadFromBin(BinaryReader file)
	{
		base.ReadFromBin(file);
		Description = file.ReadString();
		Count = file.ReadInt16();
	}

	public override void Buy(CharacterHuman owner)
	{
		// With Count 5 and three booster items listed in the shop, buying adds 5 of each of the
		// three to the inventory.
		var boosters = ShopManager.Instance.GetItems<ShopItemBooster>();
		foreach (var b in boosters)
		{
			b.Buy(owner, Count);
		}
	}
}
