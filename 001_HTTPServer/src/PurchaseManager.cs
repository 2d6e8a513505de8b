/*
 * Reads shop item definitions once, in the constructor, from the Conf/ShopItems XML text resource
 * into an array of ShopItemEntity. Each child of the Shop element supplies one item's id, storeID,
 * atlasIndex, name and cost attributes. The BuyItem overloads find an item by id or by store ID
 * and classify it with IsConsumable and IsCover.
 */
using UnityEngine;
using System.Xml;

/**
* ShopItemEntity
*/
public class ShopItemEntity
{
	public int m_id;
	public string m_storeID;

	public string m_name;
	public string m_cost;
	public int m_atlasIndex;
}

public class PurchaseManager : Singleton<PurchaseManager>
{
	private ShopItemEntity[] m_items;

	public PurchaseManager()
	{
		TextAsset txt = ResourcesProvider.LoadSync("Conf/ShopItems") as TextAsset;

		// load from xml save settings
		XmlDocument xmlDoc = new XmlDocument();
		// With no resolver, the parser fetches no external resources such as DTDs.
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml(txt.text);

		XmlNode root        = xmlDoc["Shop"];
		int     itemsNumber = root.ChildNodes.Count;

		this.m_items = new ShopItemEntity[itemsNumber];
		for (int i = 0; i < itemsNumber; i++)
		{
			// int.Parse throws FormatException on a non-integer value, and a missing attribute
			// makes .Value throw NullReferenceException.
			int id = int.Parse(root.ChildNodes[i].Attributes["id"].Value);

			ShopItemEntity item = new ShopItemEntity();
			item.m_id = id;
			item.m_storeID = root.ChildNodes[i].Attributes["storeID"].Value;
			item.m_atlasIndex = int.Parse(root.ChildNodes[i].Attributes["atlasIndex"].Value);
			item.m_name = root.ChildNodes[i].Attributes["name"].Value;
			item.m_cost = root.ChildNodes[i].Attributes["cost"].Value;

			m_items[i] = item;
		}

		// free up memory from loaded xml
		ResourcesProvider.UnloadAsset(txt);
		txt = null;
	}

	public ShopItemEntity[] GetShopItems()
	{
		return m_items;
	}

	public void BuyItem()
	{
		int coinsGains = 0;
		int itemID = 0;
		int findIndex = 0;
		// If no id matches, findIndex stays 0 and the first item is used.
		for (int i = 0; i < m_items.Length; i++)
		{
			if (m_items[i].m_id == itemID)
			{
				findIndex = i;
				break;
			}
		}

		// Only items whose store ID is "*" continue, with their cost string parsed as the coin
		// gain.
		if (m_items[findIndex].m_storeID == "*")
		{
			coinsGains = int.Parse(m_items[findIndex].m_cost);
		}
		else
		{
			return;
		}

		switch (itemID)
		{
		case 4:
		case 6:
		case 7:
		case 8:
		case 9:
		case 10:
			break;

		}

		if (coinsGains == 0)
		{

		}
		else
		{
			if (IsConsumable(itemID) && IsCover(itemID))
			{

			}
		}
	}

	public void BuyItem(string sid)
	{
		int itemID = -1;
		// The loop has no break, so the last item with a matching store ID wins. -1 means none
		// matched.
		foreach (var item in m_items)
		{
			if (item.m_storeID == sid)
			{
				itemID = item.m_id;
			}
		}
		if (itemID == -1)
		{
			return;
		}
		switch (itemID)
		{
		case 1:
		case 2:
		case 3:
		case 5:
			break;

		}
		if (!IsConsumable(itemID))
		{

		}
	}

	/// <summary>
	/// False only for ids 4, 5 and 10.
	/// </summary>
	private bool IsConsumable(int id)
	{
		bool bOk = true;
		if (id == 4 || id == 5 || id == 10)
		{
			bOk = false;
		}
		return bOk;
	}

	/// <summary>
	/// True for ids 6 through 9 inclusive.
	/// </summary>
	private bool IsCover(int id)
	{
		bool bOk = false;
		if (id > 5 && id < 10)
		{
			bOk = true;
		}
		return bOk;
	}
}
