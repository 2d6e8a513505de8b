/*
 * Builds and serves the shop catalogue from one shared static item list. The list is loaded
 * lazily, first from an encrypted, signed save file whose balance version must match the profile,
 * and otherwise from a bundled binary resource, with a fixed set of ids removed. Init hooks
 * promotion changes and splits the list into in-app, money-package, workshop and timeshift
 * buckets. Query methods then filter those buckets by game mode, checkpoint or level, or look
 * items up by id, prefab path or weapon names. The macler list stays empty until InitMaclerItems
 * fills it, and promotion discounts are reapplied whenever the profile's promotion list changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;

[Serializable]
public class ShopManager : Singleton<ShopManager>
{
	/// <summary>
	/// Set in Init to the catalogue item in the NoAds group; if several exist, the last one in
	/// catalogue order wins.
	/// </summary>
	private ShopItemNoAds m_noAdsItem;

	private ShopItemNoAds2 m_noAds2Item;

	/// <summary>
	/// Becomes true when DeleteMaclerItem removes the last macler item, so IsEmptyMacler can tell
	/// an emptied list from one that was never filled.
	/// </summary>
	private bool m_buyAll;

	public static string sm_itemsConfig = "Config/Frontend/Workshop/ShopItems";

	public static int sm_formatFileVersion = 7;

	/// <summary>
	/// Shared by every caller of ShopItemsList; Init reorders this same list in place rather than
	/// copying it.
	/// </summary>
	private static List<ShopItem> m_shopItems = null;

	/// <summary>
	/// Items with these ids are dropped from the catalogue right after it is first loaded.
	/// </summary>
	private static readonly List<int> s_idsForIgnore = new List<int>
	{
		301,
		307,
		399,
		400,
		401
	};

	private List<ShopItem> m_inappItems = new List<ShopItem>();

	private List<ShopItemMoney> m_shopItemMoney = new List<ShopItemMoney>();

	private List<ShopItem> m_maclerItems = new List<ShopItem>();

	private List<ShopItem> m_promotionsShopItems = new List<ShopItem>();

	private List<ShopItem> m_workshopItems = new List<ShopItem>();

	private List<ShopItem> m_timeshiftItems = new List<ShopItem>();

	[Conditional("DEBUG_SHOP_MANAGER")]
	private static void Log(string msg)
	{
	}

	/// <summary>
	/// Needs Profile's promotions to exist, since it subscribes before touching the catalogue.
	/// </summary>
	protected override void Init()
	{
		SingletonGameObject<Profile>.Instance.GetPromotions().EventOnPromotionListChange += OnPromotionListChange;
		m_shopItems = ShopItemsList;
		List<ShopItem> list = new List<ShopItem>();
		// Money packages are moved to the end of the catalogue sorted by id, and the RemoveAt/i--
		// pair keeps the index on the element that slid into slot i. For example, [money id 5,
		// weapon, money id 2] becomes [weapon] plus [5, 2], then [weapon, 2, 5] after the sort.
		for (int i = 0; i < m_shopItems.Count; i++)
		{
			ShopItem shopItem = m_shopItems[i];
			// Money packages count as in-app items as well as going to m_shopItemMoney.
			if (shopItem.m_group == ShopItem.Group.MoneyPackage || shopItem.m_group == ShopItem.Group.NoAds || shopItem.m_group == ShopItem.Group.NoAds2 || shopItem.m_group == ShopItem.Group.Booster || shopItem.m_group == ShopItem.Group.BoosterPack || shopItem.m_group == ShopItem.Group.SpecificPack)
			{
				m_inappItems.Add(shopItem);
			}
			if (shopItem.m_group == ShopItem.Group.MoneyPackage)
			{
				ShopItemMoney item = shopItem as ShopItemMoney;
				m_shopItemMoney.Add(item);
				list.Add(shopItem);
				m_shopItems.RemoveAt(i);
				i--;
			}
			else if (shopItem.m_group == ShopItem.Group.NoAds)
			{
				m_noAdsItem = shopItem as ShopItemNoAds;
			}
			else if (shopItem.m_group == ShopItem.Group.NoAds2)
			{
				m_noAds2Item = shopItem as ShopItemNoAds2;
			}
		}
		list.Sort(delegate(ShopItem c1, ShopItem c2)
		{
			if (c1.m_id > c2.m_id)
			{
				return 1;
			}
			return (c1.m_id < c2.m_id) ? (-1) : 0;
		});
		m_shopItems.AddRange(list);
		List<ShopItem> boosterPacks = new List<ShopItem>();
		// Armor sets, weapon sets and boosters go to the timeshift bucket in catalogue order;
		// everything else, including the money packages now at the tail, goes to the workshop
		// bucket.
		foreach (ShopItem catalogueItem in m_shopItems)
		{
			if (catalogueItem.m_group == ShopItem.Group.ArmorSet || catalogueItem.m_group == ShopItem.Group.WeaponSet || catalogueItem.m_group == ShopItem.Group.Booster || catalogueItem.m_group == ShopItem.Group.BoosterPack)
			{
				if (catalogueItem.m_group == ShopItem.Group.BoosterPack)
				{
					boosterPacks.Add(catalogueItem);
					continue;
				}
				m_timeshiftItems.Add(catalogueItem);
			}
			else
			{
				m_workshopItems.Add(catalogueItem);
			}
		}
		// Booster packs are held back and appended after all other timeshift items, ordered by
		// ShopItem.Comparer.
		boosterPacks.Sort(new ShopItem.Comparer());
		m_timeshiftItems.AddRange(boosterPacks);
	}

	/// <summary>
	/// Passing fromRes as true skips the save file and reads only the bundled resource.
	/// </summary>
	public static List<ShopItem> LoadItems(bool fromRes = false)
	{
		return LoadItemsFromBin(fromRes);
	}

	/// <summary>
	/// If the save file is missing or fails any check, the profile's shop version is reset to -1
	/// and the file is deleted, so the next load starts from the resource as well.
	/// </summary>
	private static List<ShopItem> LoadItemsFromBin(bool fromRes = false)
	{
		string text = null;
		if (!fromRes)
		{
			text = LoadEncryptedFile();
			if (text == null)
			{
				SingletonGameObject<Profile>.Instance.GetCurrentSettings().FileShopVersion = -1;
				ClearSaveData();
			}
		}
		BinaryReader binaryReader;
		UnityEngine.Object asset = null;
		if (text == null)
		{
			asset = ResourcesProvider.LoadSync(sm_itemsConfig + "Bin");
			TextAsset textAsset = asset as TextAsset;
			// The resource reaches the reader as raw bytes; the save file's payload arrives as a
			// Base64 string and is decoded into the same binary layout.
			binaryReader = new BinaryReader(new MemoryStream(textAsset.bytes));
		}
		else
		{
			binaryReader = new BinaryReader(new MemoryStream(text.ToBytesFromBase64()));
		}
		// The layout is a UInt16 item count followed by that many records, so at most 65535 items
		// are read, and a count of zero yields an empty list.
		int itemCount = binaryReader.ReadUInt16();
		List<ShopItem> list = new List<ShopItem>();
		for (int i = 0; i < itemCount; i++)
		{
			list.Add(ShopItem.CreateFromBin(binaryReader));
		}
		binaryReader.Close();
		binaryReader = null;
		if (asset != null)
		{
			// Unloaded only after the reader has finished, because the stream reads the asset's
			// bytes.
			ResourcesProvider.UnloadAsset(asset);
			asset = null;
		}
		return list;
	}

	/// <summary>
	/// Runs a chain of checks: read, decrypt as save-file data, decode UTF-8, parse JSON, verify
	/// the signature as balance data, extract fields, then compare versions. Any failed step
	/// asserts and returns null.
	/// </summary>
	private static string LoadEncryptedFile()
	{
		string savePath = GetSavePath();
		if (!File.Exists(savePath))
		{
			return null;
		}
		byte[] array = null;
		FileStream fileStream = File.OpenRead(GetSavePath());
		array = new byte[fileStream.Length];
		fileStream.Read(array, 0, Convert.ToInt32(fileStream.Length));
		fileStream.Close();
		try
		{
			array = IGCryptoUtils.Decrypt(array, IGCryptoUtils.DataType.SaveFile);
		}
		catch (Exception ex)
		{
			Assert.Throw("LoadEncryptedXML. Error on decryption file " + ex);
			return null;
		}
		string text = array.ToUTF8String();
		if (text == null)
		{
			Assert.Throw("LoadEncryptedXML. Conversion error from bytes to UTF8");
			return null;
		}
		IDictionary dictionary = text.DictionaryFromJson();
		if (dictionary == null)
		{
			Assert.Throw("LoadEncryptedXML. Error while JSON parsing from string: " + text);
			return null;
		}
		IDictionary dict;
		bool signatureValid = HTTPServer.Utils.TryParseJsonSign(dictionary, out dict, IGCryptoUtils.DataType.Balance);
		if (!signatureValid)
		{
			Assert.Throw("LoadEncryptedXML. Wrong signature?");
			return null;
		}
		BalanceShopParsingItem balanceShopParsingItem = BalanceShopParsingItem.CreateFromDictionary(dict, text);
		if (balanceShopParsingItem == null)
		{
			Assert.Throw("LoadEncryptedXML. Missed fields in Dictionary?");
			return null;
		}
		int balanceVersion = balanceShopParsingItem.m_balanceVersion;
		// Example: a file carrying balance version 12 while the profile holds 11 returns null, and
		// the caller then resets the profile to -1 and deletes the file.
		if (balanceVersion != SingletonGameObject<Profile>.Instance.GetCurrentSettings().FileShopVersion)
		{
			Assert.Throw(string.Format("LoadEncryptedXML. Version in encrypted XML '{0}' is different from version in Profile '{1}'", balanceVersion, SingletonGameObject<Profile>.Instance.GetCurrentSettings().FileShopVersion));
			return null;
		}
		// The caller treats this string as Base64 binary item data.
		return balanceShopParsingItem.m_shopXml;
	}

	/// <summary>
	/// Uses the document's first child as the root; each child names its group, and Enum.Parse
	/// throws on an unknown name before the matching subclass loads the rest of the node.
	/// </summary>
	public static List<ShopItem> LoadItemsFromXmlDocument(XmlDocument doc)
	{
		XmlNode xmlNode = doc.ChildNodes.Item(0);
		List<ShopItem> list = new List<ShopItem>();
		foreach (XmlNode childNode in xmlNode.ChildNodes)
		{
			string stringParam = XmlUtils.GetStringParam(childNode, ShopItem.sm_paramGroup);
			ShopItem.Group val = (ShopItem.Group)(int)Enum.Parse(typeof(ShopItem.Group), stringParam);
			ShopItem shopItem = ShopItem.CreateForGroup(val);
			shopItem.LoadFromNode(childNode);
			list.Add(shopItem);
		}
		return list;
	}

	/// <summary>
	/// Removing an item that is not in the list leaves the list unchanged.
	/// </summary>
	public void DeleteMaclerItem(ShopItem item)
	{
		m_maclerItems.Remove(item);
		if (m_maclerItems.Count == 0)
		{
			m_buyAll = true;
		}
	}

	public static void ClearSaveData()
	{
		File.Delete(GetSavePath());
	}

	public bool IsEmptyMacler()
	{
		return m_maclerItems.Count == 0 && m_buyAll;
	}

	/// <summary>
	/// Returns the internal list itself, so callers that modify it change the shop's state.
	/// </summary>
	public List<ShopItem> GetMaclerItems()
	{
		return m_maclerItems;
	}

	public List<ShopItemMoney> GetMoneyPackages()
	{
		return m_shopItemMoney;
	}

	public List<ShopItem> GetWorkshopItems()
	{
		return m_workshopItems;
	}

	public List<ShopItem> GetInAppItems()
	{
		return m_inappItems;
	}

	/// <summary>
	/// Result order is boosters enabled for the current mode, then every booster pack, then
	/// mode-specific sets. Survival and glory modes add armor sets only in the main menu, followed
	/// by weapon sets. Other modes get only boosters and packs.
	/// </summary>
	public List<ShopItem> GetTimeshiftShopItems()
	{
		List<ShopItem> list = new List<ShopItem>();
		TimeShiftManager.GameMode gameMode = SingletonGameObject<TimeShiftManager>.Instance.GetGameMode();
		IEnumerable<ShopItem> collection = from b in m_timeshiftItems.OfType<ShopItemBooster>()
			where b.Modes[gameMode]
			select b;
		List<ShopItem> boosterPacks = m_timeshiftItems.FindAll((ShopItem item) => item.m_group == ShopItem.Group.BoosterPack);
		list.AddRange(collection);
		list.AddRange(boosterPacks);
		if (EnumHelpers.IsSurvival(gameMode))
		{
			// The survival checkpoint comes from saved progress, keyed by whether the session
			// started online and by the session's level type.
			int checkPoint = SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().GetSurvivalProgress(SingletonGameObject<TimeShiftManager>.Instance.IsStartedAsOnline(), SingletonGameObject<TimeShiftManager>.Instance.CurSession.LevelType).CurCheckPoint;
			IEnumerable<ShopItem> survivalWeaponSets = from c in m_timeshiftItems.OfType<ShopItemWeaponSet>()
				where c.IsAvailableForCheckpoint(checkPoint)
				select c;
			if (SingletonGameObject<GameManager>.Instance.IsMainMenu())
			{
				IEnumerable<ShopItem> survivalArmorSets = from c in m_timeshiftItems.OfType<ShopItemArmorSet>()
					where c.IsAvailableForCheckpoint(checkPoint)
					select c;
				list.AddRange(survivalArmorSets);
			}
			list.AddRange(survivalWeaponSets);
		}
		else if (EnumHelpers.IsGlory(gameMode))
		{
			// Glory mode uses the level type's integer value as the checkpoint.
			int levelType = (int)SingletonGameObject<TimeShiftManager>.Instance.CurSession.LevelType;
			IEnumerable<ShopItem> gloryWeaponSets = from c in m_timeshiftItems.OfType<ShopItemWeaponSet>()
				where c.IsAvailableForCheckpoint(levelType)
				select c;
			if (SingletonGameObject<GameManager>.Instance.IsMainMenu())
			{
				IEnumerable<ShopItem> gloryArmorSets = from c in m_timeshiftItems.OfType<ShopItemArmorSet>()
					where c.IsAvailableForCheckpoint(levelType)
					select c;
				list.AddRange(gloryArmorSets);
			}
			list.AddRange(gloryWeaponSets);
		}
		return list;
	}

	/// <summary>
	/// Non-PvP modes return an empty list. In game only weapon sets are returned. Otherwise the
	/// order is mode-enabled boosters, packs, armor sets, then weapon sets.
	/// </summary>
	public List<ShopItem> GetMultiplayerShopItems(bool isInGame = false)
	{
		List<ShopItem> list = new List<ShopItem>();
		MultiPlayerManager.GameMode gameMode = SingletonGameObject<MultiPlayerManager>.Instance.GetGameMode();
		if (EnumHelpers.IsPvP(gameMode))
		{
			int levelType = (int)SingletonGameObject<GameManager>.Instance.GetLevelType();
			// The PvP checkpoint is one above the level type, for example level type 0 gives
			// checkpoint 1.
			int checkPoint = levelType + 1;
			IEnumerable<ShopItem> enumerable = from c in m_timeshiftItems.OfType<ShopItemWeaponSet>()
				where c.IsAvailableForPVP(checkPoint)
				select c;
			if (isInGame)
			{
				list.AddRange(enumerable);
				return list;
			}
			IEnumerable<ShopItem> collection = from b in m_timeshiftItems.OfType<ShopItemBooster>()
				where b.MultiplayerModes[gameMode]
				select b;
			List<ShopItem> boosterPacks = m_timeshiftItems.FindAll((ShopItem item) => item.m_group == ShopItem.Group.BoosterPack);
			list.AddRange(collection);
			list.AddRange(boosterPacks);
			IEnumerable<ShopItem> armorSets = from c in m_timeshiftItems.OfType<ShopItemArmorSet>()
				where c.IsAvailableForPVP(checkPoint)
				select c;
			list.AddRange(armorSets);
			list.AddRange(enumerable);
		}
		return list;
	}

	/// <summary>
	/// Returns every booster in the timeshift bucket, regardless of mode, in a new list.
	/// </summary>
	public List<ShopItemBooster> GetBoosters()
	{
		List<ShopItemBooster> list = new List<ShopItemBooster>();
		IEnumerable<ShopItemBooster> collection = from b in m_timeshiftItems.OfType<ShopItemBooster>()
			select b;
		list.AddRange(collection);
		return list;
	}

	/// <summary>
	/// The state picks the source: real-time multiplayer states search the multiplayer items, and
	/// all others search the timeshift items. With only right, a single-weapon set (second id -1)
	/// whose weapon name matches is returned. With both names, two-weapon sets match in either hand
	/// order. A null right yields null.
	/// </summary>
	public ShopItemWeaponSet GetWeaponSetByNames(string right, string left = null, GameManager.State state = GameManager.State.MPTimeShiftMode)
	{
		List<ShopItemWeaponSet> list = (!EnumHelpers.IsMPRealTimeMode(state)) ? (from w in GetTimeshiftShopItems().OfType<ShopItemWeaponSet>()
			select w).ToList() : (from w in GetMultiplayerShopItems().OfType<ShopItemWeaponSet>()
			select w).ToList();
		if (right != null && left == null)
		{
			foreach (ShopItemWeaponSet item in list)
			{
				if (item.SecondWeaponId != -1)
				{
					continue;
				}
				ShopItem itemById = Singleton<ShopManager>.Instance.GetItemById(item.FirstWeaponId);
				if (right == GetWeaponName(itemById))
				{
					return item;
				}
			}
			return null;
		}
		if (right != null && left != null)
		{
			foreach (ShopItemWeaponSet weaponSet in list)
			{
				if (weaponSet.SecondWeaponId == -1)
				{
					continue;
				}
				if (CheckRightAndLeftWeapons(right, left, weaponSet.FirstWeaponId, weaponSet.SecondWeaponId))
				{
					return weaponSet;
				}
				if (CheckRightAndLeftWeapons(right, left, weaponSet.SecondWeaponId, weaponSet.FirstWeaponId))
				{
					return weaponSet;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Takes the first multiplayer weapon set holding weaponId in either slot and returns the
	/// configs for whichever slot matched.
	/// </summary>
	public WeaponSet.WeaponConfig GetWeaponSetConfigByWeaponIDFromWeaponSet(int weaponId)
	{
		List<ShopItemWeaponSet> list = (from w in GetMultiplayerShopItems().OfType<ShopItemWeaponSet>()
			select w).ToList();
		ShopItemWeaponSet shopItemWeaponSet = list.Find((ShopItemWeaponSet i) => i.FirstWeaponId == weaponId || i.SecondWeaponId == weaponId);
		WeaponSet weaponSet = shopItemWeaponSet.GetWeaponSet();
		if (weaponSet.FirstWeaponId == weaponId)
		{
			return weaponSet.FirstWeaponConfigs;
		}
		return weaponSet.SecondWeaponConfigs;
	}

	/// <summary>
	/// True when right names id1 and left names id2, or right names id2 and left names id1.
	/// </summary>
	private bool CheckRightAndLeftWeapons(string right, string left, int id1, int id2)
	{
		ShopItem itemById = Singleton<ShopManager>.Instance.GetItemById(id1);
		if (right == GetWeaponName(itemById))
		{
			itemById = Singleton<ShopManager>.Instance.GetItemById(id2);
			if (left == GetWeaponName(itemById))
			{
				return true;
			}
		}
		itemById = Singleton<ShopManager>.Instance.GetItemById(id2);
		if (right == GetWeaponName(itemById))
		{
			itemById = Singleton<ShopManager>.Instance.GetItemById(id1);
			if (left == GetWeaponName(itemById))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Keeps the text after the last slash and drops a ".prefab" suffix, so
	/// "Assets/Resources/Weapons/Sword01.prefab" gives "Sword01". A path with no slash is kept
	/// whole before the suffix is removed.
	/// </summary>
	private string GetWeaponName(ShopItem w)
	{
		return w.m_prefabName.Remove(0, w.m_prefabName.LastIndexOf("/") + 1).DeleteSuffix(".prefab");
	}

	public ShopItemNoAds GetNoAdsItem()
	{
		return m_noAdsItem;
	}

	public ShopItemNoAds2 GetNoAdsItem2()
	{
		return m_noAds2Item;
	}

	/// <summary>
	/// The tier comes from level divided by 20 with strict comparisons: level 20 gives 1.0 and tier
	/// 1, level 40 gives tier 2, level 45 gives 2.25 and tier 3, and level 61 or more gives tier 4.
	/// </summary>
	public void InitMaclerItems()
	{
		float scaledLevel = SingletonGameObject<GameManager>.Instance.GetCurrentLevel() / 20f;
		int tier;
		if (scaledLevel > 3f)
		{
			tier = 4;
		}
		else if (scaledLevel > 2f)
		{
			tier = 3;
		}
		else if (scaledLevel > 1f)
		{
			tier = 2;
		}
		else
		{
			tier = 1;
		}
		List<ShopItemWeapon> swords = new List<ShopItemWeapon>();
		List<ShopItemWeapon> maces = new List<ShopItemWeapon>();
		List<ShopItemWeapon> spears = new List<ShopItemWeapon>();
		List<ShopItemShield> shields = new List<ShopItemShield>();
		List<ShopItemPotion> potions = new List<ShopItemPotion>();
		List<ShopItemMoney> moneyPackages = new List<ShopItemMoney>();
		// Rebuilt from scratch on each call; m_buyAll is left as it was.
		m_maclerItems.Clear();
		foreach (ShopItem workshopItem in m_workshopItems)
		{
			if (workshopItem.m_group == ShopItem.Group.Weapon)
			{
				ShopItemWeapon shopItemWeapon = workshopItem as ShopItemWeapon;
				if (shopItemWeapon.m_level == tier && shopItemWeapon.m_category == Weapon.Category.Unique)
				{
					switch (shopItemWeapon.m_subType)
					{
					case Weapon.Type.Sword:
						swords.Add(shopItemWeapon);
						break;
					case Weapon.Type.Mace:
						maces.Add(shopItemWeapon);
						break;
					case Weapon.Type.Spear:
						spears.Add(shopItemWeapon);
						break;
					}
				}
			}
			else if (workshopItem.m_group == ShopItem.Group.Shield)
			{
				ShopItemShield shopItemShield = workshopItem as ShopItemShield;
				if (shopItemShield.m_level == tier && shopItemShield.m_category == Weapon.Category.Unique)
				{
					shields.Add(shopItemShield);
				}
			}
			else if (workshopItem.m_group == ShopItem.Group.Potion)
			{
				ShopItemPotion item = workshopItem as ShopItemPotion;
				potions.Add(item);
			}
			else if (workshopItem.m_group == ShopItem.Group.MoneyPackage)
			{
				ShopItemMoney moneyPackage = workshopItem as ShopItemMoney;
				moneyPackages.Add(moneyPackage);
			}
		}
		// Order is all potions, then one random unique sword, spear, mace and shield of the tier
		// (each only if one exists), then all money packages. Random.Range with int bounds
		// excludes the maximum, so the index stays within [0, Count).
		foreach (ShopItemPotion potion in potions)
		{
			m_maclerItems.Add(potion);
		}
		if (swords.Count > 0)
		{
			m_maclerItems.Add(swords[UnityEngine.Random.Range(0, swords.Count)]);
		}
		if (spears.Count > 0)
		{
			m_maclerItems.Add(spears[UnityEngine.Random.Range(0, spears.Count)]);
		}
		if (maces.Count > 0)
		{
			m_maclerItems.Add(maces[UnityEngine.Random.Range(0, maces.Count)]);
		}
		if (shields.Count > 0)
		{
			m_maclerItems.Add(shields[UnityEngine.Random.Range(0, shields.Count)]);
		}
		foreach (ShopItemMoney moneyItem in moneyPackages)
		{
			m_maclerItems.Add(moneyItem);
		}
	}

	/// <summary>
	/// -1 is the "no item" id, so an empty second weapon slot returns null. Otherwise the first
	/// item with that id is returned, or null if none matches.
	/// </summary>
	public ShopItem GetItemById(int id)
	{
		if (id == -1)
		{
			return null;
		}
		return m_shopItems.Find((ShopItem c) => c.m_id == id);
	}

	/// <summary>
	/// Also returns null when the found item is not of type T.
	/// </summary>
	public T GetItemById<T>(int id) where T : ShopItem
	{
		if (id == -1)
		{
			return null;
		}
		ShopItem shopItem = m_shopItems.Find((ShopItem c) => c.m_id == id);
		return shopItem as T;
	}

	public List<T> GetItems<T>() where T : ShopItem
	{
		return m_shopItems.OfType<T>().ToList();
	}

	/// <summary>
	/// The path is relative to Resources and has no extension, so "Weapons/Sword01" matches
	/// "Assets/Resources/Weapons/Sword01.prefab".
	/// </summary>
	public ShopItem GetItemByPrefabPath(string prefabPath)
	{
		return m_shopItems.Find((ShopItem c) => c.m_prefabName == "Assets/Resources/" + prefabPath + ".prefab");
	}

	/// <summary>
	/// Clears every previously applied discount first, so items dropped from the promotion list
	/// lose theirs. Then only valid promotions whose item exists in the catalogue are applied and
	/// tracked.
	/// </summary>
	private void OnPromotionListChange()
	{
		foreach (ShopItem promotionsShopItem in m_promotionsShopItems)
		{
			promotionsShopItem.SetPromotionDiscount(null);
		}
		m_promotionsShopItems.Clear();
		List<PromotionDiscountDesc> discountPromotions = SingletonGameObject<Profile>.Instance.GetPromotions().GetDiscountPromotions();
		foreach (PromotionDiscountDesc item in discountPromotions)
		{
			if (item.IsValid())
			{
				ShopItem itemById = GetItemById(item.ShopItemId);
				if (itemById != null)
				{
					itemById.SetPromotionDiscount(item);
					m_promotionsShopItems.Add(itemById);
				}
			}
		}
	}

	public static string GetSavePath()
	{
		return StringUtils.SavePath() + "ig_shop.dat";
	}

	/// <summary>
	/// Loads and filters once; later reads return the same list, including any reordering Init has
	/// done.
	/// </summary>
	public static List<ShopItem> ShopItemsList
	{
		get
		{
			if (m_shopItems == null)
			{
				m_shopItems = LoadItems();
				m_shopItems.RemoveAll((ShopItem i) => s_idsForIgnore.Contains(i.m_id));
			}
			return m_shopItems;
		}
	}
}
