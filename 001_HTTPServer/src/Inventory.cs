/*
 * Holds a player's owned items, the four equipped slots (two hands, helmet, armor) and booster
 * stacks with their counts, and writes them to or reads them from an IStorage as integer IDs under
 * fixed string keys. Items and slots are InventoryItem objects compared by ID, and ID -1 marks an
 * empty slot. Load restores the slots and fetches the shop item list. When no armor was stored, it
 * grants and equips the configured starting gear before appending the stored items. Reset rebuilds
 * the same starting state without storage and then raises EventReset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Inventory : IStorable
{
	/// <summary>
	/// Shop item names matched against ShopItem.m_name; an empty name means that slot gets no
	/// starting item.
	/// </summary>
	[SerializeField] private string m_startHelmet = string.Empty;
	[SerializeField] private string m_startArmor = string.Empty;
	[SerializeField] private string m_startWeapon = string.Empty;
	/// <summary>
	/// Shop item ID that Reset grants when the current settings say the sword should not be shown.
	/// </summary>
	[SerializeField] private int m_kolhidSwordId = 177;
	/// <summary>
	/// Names of extra shop items granted with the starting gear; empty entries are skipped.
	/// </summary>
	[SerializeField] private List<string> m_defaultInventoryItems = new List<string>();
	[SerializeField] private int m_steamKolhidDLCId = 356930;
	[SerializeField] private int m_steamKolhidDLCBonusShopItemId = 308;

	/// <summary>
	/// Shop catalogue used to resolve starting item names; only Load assigns it, so the Default
	/// methods and Reset depend on an earlier Load.
	/// </summary>
	private List<ShopItem> m_shopItemsList;
	/// <summary>
	/// Slots start as ID -1 placeholders rather than null, so IsValid can be called on them before
	/// anything is equipped.
	/// </summary>
	private InventoryItem m_leftHand = new InventoryItem(-1);
	private InventoryItem m_rightHand = new InventoryItem(-1);
	private InventoryItem m_helmet = new InventoryItem(-1);
	private InventoryItem m_armor = new InventoryItem(-1);
	private List<InventoryItem> m_items = new List<InventoryItem>();
	/// <summary>
	/// Booster stacks with their counts; keys hash and compare by ID, so there is one entry per
	/// booster ID.
	/// </summary>
	private Dictionary<InventoryItem, int> m_boosters = new Dictionary<InventoryItem, int>();

	/// <summary>
	/// Storage keys; the ones ending in an underscore get an index appended, e.g. inv_item_0,
	/// inv_item_1.
	/// </summary>
	private static string sm_inv_left_hand = "inv_left_hand";
	private static string sm_inv_right_hand = "inv_right_hand";
	private static string sm_inv_helmet = "inv_helmet";
	private static string sm_inv_armor = "inv_armor";
	private static string sm_inv_items_number = "inv_items_number";
	private static string sm_inv_item = "inv_item_";
	private static string sm_inv_boosters_count = "inv_boosters_count";
	private static string sm_inv_booster_id = "inv_booster_id_";
	private static string sm_inv_booster_count = "inv_booster_count_id_";

	public event Action EventReset;

	public void Save(IStorage storage)
	{
		SaveItem(storage, m_leftHand, sm_inv_left_hand);
		SaveItem(storage, m_rightHand, sm_inv_right_hand);
		SaveItem(storage, m_helmet, sm_inv_helmet);
		SaveItem(storage, m_armor, sm_inv_armor);

		// Items are written as a count plus one key per index, which Load reads back in the same
		// order.
		int count = m_items.Count;
		storage.SetInt(sm_inv_items_number, count);

		for(int i = 0; i < count; ++i)
		{
			SaveItem(storage, m_items[i], i);
		}

		//ICloud save all except Boosters! Saving of boosters will occur to local file
		if (storage.IsICloud())
			return;

		count = m_boosters.Count;
		storage.SetInt(sm_inv_boosters_count, count);

		// Boosters get consecutive indices in dictionary enumeration order, so their saved order
		// may differ from the order they were added in.
		int j = 0;
		foreach(var k in m_boosters)
			SaveBooster(storage, k.Key, k.Value, j++);
	}
	public void Load(IStorage storage)
	{
		m_leftHand = LoadItem(storage, sm_inv_left_hand);
		m_rightHand = LoadItem(storage, sm_inv_right_hand);
		m_helmet = LoadItem(storage, sm_inv_helmet);
		m_armor = LoadItem(storage, sm_inv_armor);

		m_shopItemsList = ShopManager.ShopItemsList;

		m_items.Clear();

		// A missing or -1 armor is taken as a new profile, so starting gear is granted and
		// equipped; because m_items was cleared just above, the stored items loaded next are
		// appended after it.
		if(!m_armor.IsValid())
		{
			//player profile has no valid equipment and is recently created
			DefaultWeapon();
			DefaultHelmet();
			DefaultArmor();
			DefaultInventoryItems();
		}

		int count = storage.GetInt(sm_inv_items_number, 0);
		for(int i = 0; i < count; i++)
		{
			m_items.Add(LoadItem(storage, i));
		}

		//ICloud save all except Boosters! Loading of boosters will occur from local file
		if (storage.IsICloud())
			return;

		// Clearing happens only on the non-iCloud path, so an iCloud load keeps whatever boosters
		// are already in memory. Dictionary.Add throws if two stored indices carry the same
		// booster ID.
		m_boosters.Clear();
		count = storage.GetInt(sm_inv_boosters_count, 0);
		for(int i = 0; i < count; i++)
		{
			m_boosters.Add(LoadBooster(storage, i),
			               LoadBoosterCount(storage, i));
		}
	}
	public void Reset()
	{
		m_leftHand = new InventoryItem(-1);
		m_rightHand = new InventoryItem(-1);
		m_helmet = new InventoryItem(-1);
		m_armor = new InventoryItem(-1);
		m_items.Clear();

		DefaultWeapon();
		DefaultHelmet();
		DefaultArmor();
		DefaultInventoryItems();

		// The sword is granted only when the settings say it should not be shown, and it is added
		// but not equipped.
		if(!SingletonGameObject<Profile>.Instance.GetCurrentSettings().NeedShowSword())
			AddItem(GetKolhidSwordId());

		// Raised last so listeners see the rebuilt inventory.
		OnReset();
	}

	public void CheckSteamDLCKolhid(ShopManager shopManager)
	{
		Assert.Throw("Wrong using CheckSteamDLCKolhid", null);
	}

	private void DefaultWeapon()
	{
		if(m_startWeapon != string.Empty)
		{
			// The found item is cast to ShopItemWeapon because TakeInRightHand takes that type. It
			// is added to m_items first, because equipping looks it up there by ID.
			ShopItemWeapon itemWeapon = m_shopItemsList.Find(c => c.m_name == m_startWeapon) as ShopItemWeapon;
			AddItem(itemWeapon.m_id);
			TakeInRightHand(itemWeapon);
		}
	}
	private void DefaultHelmet()
	{
		if(m_startHelmet != string.Empty)
		{
			ShopItem itemHelmet = m_shopItemsList.Find(c => c.m_name == m_startHelmet);
			AddItem(itemHelmet.m_id);
			TakeInHelmet(itemHelmet.m_id);
		}
	}
	private void DefaultArmor()
	{
		if(m_startArmor != string.Empty)
		{
			ShopItem itemArmor = m_shopItemsList.Find(c => c.m_name == m_startArmor);
			AddItem(itemArmor.m_id);
			TakeInArmor(itemArmor.m_id);
		}
	}
	private void DefaultInventoryItems()
	{
		foreach(string itemName in m_defaultInventoryItems)
		{
			if(itemName == string.Empty)
				continue;

			ShopItem item = m_shopItemsList.Find(c => c.m_name == itemName);
			AddItem(item.m_id);
		}
	}

	public List<InventoryItem> GetItems()
	{
		return m_items;
	}
	public Dictionary<InventoryItem, int> GetBoosters()
	{
		return m_boosters;
	}
	public int GetKolhidSwordId()
	{
		return m_kolhidSwordId;
	}
	public InventoryItem GetLeftHand()
	{
		return m_leftHand;
	}
	/// <summary>
	/// Returns an empty string for an empty hand instead of asking the shop about ID -1.
	/// </summary>
	public string GetLeftHandPrefab()
	{
		if(!m_leftHand.IsValid())
			return string.Empty;

		return m_leftHand.GetShopItem().m_prefabName;
	}
	public InventoryItem GetRightHand()
	{
		return m_rightHand;
	}
	public string GetRightHandPrefab()
	{
		if(!m_rightHand.IsValid())
			return string.Empty;

		return m_rightHand.GetShopItem().m_prefabName;
	}
	public InventoryItem GetHelmet()
	{
		return m_helmet;
	}
	public string GetHelmetPrefab()
	{
		return m_helmet.GetShopItem().m_prefabName;
	}
	public InventoryItem GetArmor()
	{
		return m_armor;
	}
	public string GetArmorPrefab()
	{
		return m_armor.GetShopItem().m_prefabName;
	}

	/// <summary>
	/// Picks the owned helmet with the highest m_defence. Since the start value is 0, only positive
	/// defence qualifies, and null comes back if none does. Ties keep the earlier item, e.g.
	/// defences 5, 8, 8 select the first 8.
	/// </summary>
	public InventoryItem GetTheBestHelmet()
	{
		ShopItem item = null;
		float maxDefence = 0.0f;
		InventoryItem bestHelmet = null;
		
		foreach(InventoryItem invItem in m_items)
		{
			item = invItem.GetShopItem();
			
			if(item.m_group == ShopItem.Group.Helmet)
			{
				ShopItemHelmet helmet = item as ShopItemHelmet;
				if(helmet.m_defence > maxDefence)
				{
					maxDefence = helmet.m_defence;
					bestHelmet = invItem;
				}
			}
		}

		return bestHelmet;
	}
	public InventoryItem GetTheBestArmor()
	{
		ShopItem item = null;
		float maxDefence = 0.0f;
		InventoryItem bestArmor = null;
		
		foreach(InventoryItem invItem in m_items)
		{
			item = invItem.GetShopItem();
			
			if(item.m_group == ShopItem.Group.Armor)
			{
				ShopItemArmor armor = item as ShopItemArmor;
				if(armor.m_defence > maxDefence)
				{
					maxDefence = armor.m_defence;
					bestArmor = invItem;
				}
			}
		}
		
		return bestArmor;
	}
	/// <summary>
	/// Weapons and shields compete on the same m_power scale, so a shield with power 9 beats a
	/// weapon with power 7; other groups are ignored.
	/// </summary>
	public InventoryItem GetTheBestWeapon()
	{
		ShopItem item = null;
		float maxPower = 0.0f;
		InventoryItem bestWeapon = null;
		
		foreach(InventoryItem invItem in m_items)
		{
			item = invItem.GetShopItem();

			switch(item.m_group)
			{
				case ShopItem.Group.Weapon:
				{
					ShopItemWeapon weapon = (item as ShopItemWeapon);
					if(weapon.m_power > maxPower)
					{
						maxPower = weapon.m_power;
						bestWeapon = invItem;
					}
					break;
				}

				case ShopItem.Group.Shield:
				{
					ShopItemShield shield = (item as ShopItemShield);
					if(shield.m_power > maxPower)
					{
						maxPower = shield.m_power;
						bestWeapon = invItem;
					}
					break;
				}
			}
		}
		
		return bestWeapon;
	}

	/// <summary>
	/// True only when both the name and the group match the configured starting item.
	/// </summary>
	public bool IsDefaultArmor(ShopItem item)
	{
		return item.m_name == m_startArmor && item.m_group == ShopItem.Group.Armor;
	}
	public bool IsDefaultHelmet(ShopItem item)
	{
		return item.m_name == m_startHelmet && item.m_group == ShopItem.Group.Helmet;
	}
	public bool IsDefaultWeapon(ShopItem item)
	{
		return item.m_name == m_startWeapon && item.m_group == ShopItem.Group.Weapon;
	}
	public bool IsOwned(int itemID)
	{
		return (GetItem(itemID) != null);
	}
	/// <summary>
	/// Looks the ID up among owned items and compares the result with each slot by ID; an ID that
	/// is not owned gives null, which matches no non-null slot.
	/// </summary>
	public bool IsEquipped(int itemID)
	{
		InventoryItem item = GetItem(itemID);

		if(m_leftHand == item)
			return true;
		if(m_rightHand == item)
			return true;
		if(m_helmet == item)
			return true;
		if(m_armor == item)
			return true;
		
		return false;
	}
	
	public InventoryItem GetItem(int id)
	{
		return m_items.Find(i => i.GetID() == id);
	}
	public T GetItem<T>(int id) where T : InventoryItem
	{
		return GetItem(id) as T;
	}
	
	/// <summary>
	/// A new entry is appended each time, so adding an ID twice gives two owned copies; GetItem and
	/// RemoveItem act on the first.
	/// </summary>
	public void AddItem(int itemID)
	{
		InventoryItem item = new InventoryItem(itemID);
		m_items.Add(item);
	}
	/// <summary>
	/// Adds to an existing stack when one has this ID, otherwise creates a stack with the given
	/// count.
	/// </summary>
	public void AddBooster(int itemID, int count)
	{
		InventoryItem b = GetBooster(itemID);
		if(b != null)
		{
			m_boosters[b] += count;
			return;
		}

		m_boosters.Add(new InventoryItem(itemID), count);
	}

	/// <summary>
	/// Removes the stack only when the result is exactly zero, e.g. 3 minus 3 removes it while 3
	/// minus 1 leaves 2; an absent ID goes to Assert.Throw.
	/// </summary>
	public void DecreaseBoosterCount(int itemID, int count)
	{
		InventoryItem b = GetBooster(itemID);
		if(b != null)
		{
			m_boosters[b] -= count;
			if (m_boosters[b] == 0)
				RemoveBooster(itemID);

			return;
		}

		Assert.Throw("There is no booster with id = " + itemID + " in inventory");
	}

	/// <summary>
	/// Returns -1 when no stack with this ID exists, which tells absence apart from a count of
	/// zero.
	/// </summary>
	public int GetBoosterCount(int id)
	{
		InventoryItem b = GetBooster(id);
		return (b != null) ? m_boosters[b] : -1;
	}
	/// <summary>
	/// Scans the keys one by one and returns the stored key object, so callers can index m_boosters
	/// with it.
	/// </summary>
	public InventoryItem GetBooster(int id)
	{
		foreach(var b in m_boosters)
		{
			if(b.Key.GetID() == id)
				return b.Key;
		}

		return null;
	}
	public void RemoveBooster(int id)
	{
		m_boosters.Remove(GetBooster(id));
	}

	public void RemoveItem(int itemID)
	{
		InventoryItem item = GetItem(itemID);
		m_items.Remove(item);
	}
	/// <summary>
	/// Stores the owned item found by ID, or null when that ID is not owned.
	/// </summary>
	public void TakeInRightHand(int itemID, string prefab)
	{
		InventoryItem item = GetItem(itemID);
		m_rightHand = item;
	}
	public void TakeInRightHand(ShopItemWeapon item)
	{
		TakeInRightHand(item.m_id, item.m_prefabName);
	}
	public void TakeInLeftHand(int itemID, string prefab)
	{
		InventoryItem item = GetItem(itemID);
		m_leftHand = item;
	}
	public void TakeInLeftHand(ShopItemWeapon item)
	{
		TakeInLeftHand(item.m_id, item.m_prefabName);
	}
	/// <summary>
	/// Replaces the slot with a fresh -1 placeholder instead of null, so IsValid stays callable on
	/// it.
	/// </summary>
	public void TakeOffLeftHand()
	{
		if(m_leftHand.IsValid())
			m_leftHand = new InventoryItem(-1);
	}
	public void TakeOffRightHand()
	{
		if(m_rightHand.IsValid())
			m_rightHand = new InventoryItem(-1);
	}
	public void TakeInHelmet(int itemID)
	{
		InventoryItem item = GetItem(itemID);
		m_helmet = item;
	}
	public void TakeInArmor(int itemID)
	{
		InventoryItem item = GetItem(itemID);
		m_armor = item;
	}

	void OnReset()
	{
		if(EventReset != null)
			EventReset();
	}

	private void SaveBooster(IStorage storage, InventoryItem item, int count, int i)
	{
		string key_itemId = sm_inv_booster_id + i.ToString();
		string key_itemCount = sm_inv_booster_count + i.ToString();
		storage.SetInt(key_itemId, item.GetID());
		storage.SetInt(key_itemCount, count);
	}
	private InventoryItem LoadBooster(IStorage storage, int i)
	{
		string key_itemId = sm_inv_booster_id + i.ToString();
		return LoadItem(storage, key_itemId);
	}
	private int LoadBoosterCount(IStorage storage, int i)
	{
		string key_itemCount = sm_inv_booster_count + i.ToString();
		return storage.GetInt(key_itemCount, 0);
	}

	private void SaveItem(IStorage storage, InventoryItem item, int i)
	{
		string key = sm_inv_item + i.ToString();
		SaveItem(storage, item, key);
	}
	private void SaveItem(IStorage storage, InventoryItem item, string key)
	{
		storage.SetInt(key, item.GetID());
	}

	private InventoryItem LoadItem(IStorage storage, int i)
	{
		string key = sm_inv_item + i.ToString();
		return LoadItem(storage, key);
	}
	/// <summary>
	/// A missing key reads as -1, which yields an empty placeholder item.
	/// </summary>
	private InventoryItem LoadItem(IStorage storage, string key)
	{
		return new InventoryItem(storage.GetInt(key, -1));
	}

	uint SteamKolhidDLCId { get { return (uint)m_steamKolhidDLCId; } }
	int SteamKolhidDLCBonusShopItemId { get { return m_steamKolhidDLCBonusShopItemId; } }
}
