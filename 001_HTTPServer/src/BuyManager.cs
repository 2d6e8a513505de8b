/*
 * Checks whether the profile can afford a purchase, takes gold and denarius from it, and grants
 * shop items, store packs and sale refunds, telling registered IBuyManagerListener objects after
 * each change. The affordability checks read the Profile singleton's money afresh on every call,
 * and Buy calls them before it deducts anything. The Buy methods that take a sid match it to a
 * ShopManager item through StoreManager's store id and call that item's Buy with no owner. Each
 * successful Buy ends with an achievement check over the workshop helmets and armors.
 */
using System.Collections.Generic;
using System.Linq;

public class BuyManager : Singleton<BuyManager>
{
    /// <summary>
    /// Holds the listeners that Buy, BuyGold, Sell and CheckAchievement notify through CallMethod;
    /// AddListener and RemoveListener are the only members that change it.
    /// </summary>
    private ListenersContainer<IBuyManagerListener> m_inventoryListener = new ListenersContainer<IBuyManagerListener>();

    public void AddListener(IBuyManagerListener listener)
    {
        m_inventoryListener.AddListener(listener);
    }

    public void RemoveListener(IBuyManagerListener listener)
    {
        m_inventoryListener.RemoveListener(listener);
    }

    /// <summary>
    /// Both discounted prices must be covered by the matching balance. For example, with 100 gold
    /// and 5 denarius, an item costing 80 gold and 10 denarius fails on denarius. Money packages
    /// and specific packs return true without any balance check.
    /// </summary>
    public bool IsCanBuy(ShopItem item)
    {
        int price = item.DiscountedGoldPrice;
        int denariusPrice = item.DiscountedDenariusPrice;
        Profile profile = SingletonGameObject<Profile>.Instance;
        if (item.m_group == ShopItem.Group.MoneyPackage || item.m_group == ShopItem.Group.SpecificPack)
        {
            return true;
        }
        else
        {
            if (profile.GetMoney().GetGold() < price) { return false; }
            if (profile.GetMoney().GetDenarius() < denariusPrice) { return false; }
        }

        return true;
    }

    /// <summary>
    /// The rent price comes from the money object, not from an item, so one gold cost applies
    /// whatever is rented.
    /// </summary>
    public bool IsCanRent()
    {
        Profile profile = SingletonGameObject<Profile>.Instance;
        if (profile.GetMoney().GetGold() < profile.GetMoney().GetRentPrice()) { return false; }

        return true;
    }

    public bool IsCanBuySkillPoints()
    {
        Profile profile = SingletonGameObject<Profile>.Instance;
        if (profile.GetMoney().GetGold() < profile.GetMoney().GetGoldBuySkillPoints()) { return false; }
        return true;
    }

    public bool IsCanBribery()
    {
        Profile profile = SingletonGameObject<Profile>.Instance;
        int goldBribery = profile.GetMoney().GetGoldBribery();
        if (profile.GetMoney().GetGold() < goldBribery) 
        { 
            return false; 
        }
        return true;
    }

    public bool IsCanResetSkill()
    {
        Profile profile = SingletonGameObject<Profile>.Instance;
        if (profile.GetMoney().GetGold() < profile.GetMoney().GetGoldResetSkill())
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// A rental needs an owner; without one the item is flagged through Assert.Throw and false is
    /// returned. A rental charges only the gold rent price, while a purchase charges both
    /// discounted prices. Money is removed before item.Buy and the listener call, so listeners see
    /// the new balances.
    /// </summary>
    public bool Buy(ShopItem item, CharacterHuman owner, bool rent)
    {
        if (rent && owner == null) { Assert.Throw("something wrong with shop item " + item.m_id); return false; }
        if (rent && !IsCanRent()) { return false; }
        if (!rent && !IsCanBuy(item)) { return false; }

        Profile profile = SingletonGameObject<Profile>.Instance;
        if (rent)
        {
            profile.GetMoney().RemoveGold(profile.GetMoney().GetRentPrice());

            Dictionary<string, string> dict = new Dictionary<string, string>();
            // The scene name is taken by indexing GetScenes() with the current level index, and it
            // is logged through Flurry under "Rent_" plus the item name.
            dict.Add("OnArena_", SingletonGameObject<GameManager>.Instance.GetScenes()[SingletonGameObject<GameManager>.Instance.GetCurrentLevel()]);
            Flurry.LogParams("Rent_" + item.m_name, dict);
        }
        else
        {
            profile.GetMoney().RemoveGold(item.DiscountedGoldPrice);
            profile.GetMoney().RemoveDenarius(item.DiscountedDenariusPrice);
        }

        item.Buy(owner);
        m_inventoryListener.CallMethod(i => i.BuyMaclerItem(item, rent));

        CheckAchievement();

        return true;
    }

    /// <summary>
    /// Here the pack's discounted denarius or gold value is the amount credited, not a charge. For
    /// example, a gold pack whose DiscountedGoldPrice is 500 adds 500 gold and logs "BuyGold_500".
    /// The profile is saved and the method returns at the first pack whose store id equals sid. If
    /// no pack matches, Assert.Throw is reached.
    /// </summary>
    public void BuyGold(string sid)
    {
        List<ShopItemMoney> packs = Singleton<ShopManager>.Instance.GetMoneyPackages();
        foreach (ShopItemMoney pack in packs)
        {
            if (Singleton<StoreManager>.Instance.GetStoreID(pack) == sid)
            {
                if (pack.m_type == MoneyPack.MoneyType.Denarius)
                {
                    SingletonGameObject<Profile>.Instance.GetMoney().AddDenarius(pack.DiscountedDenariusPrice);
                    m_inventoryListener.CallMethod(i => i.BuyDenarius(pack.DiscountedDenariusPrice));
                    Flurry.LogEvent( "BuyDinarius_" + pack.DiscountedDenariusPrice );
                }
                else
                {
                    SingletonGameObject<Profile>.Instance.GetMoney().AddGold(pack.DiscountedGoldPrice);
                    m_inventoryListener.CallMethod(i => i.BuyGold(pack.DiscountedGoldPrice));
                    Flurry.LogEvent("BuyGold_" + pack.DiscountedGoldPrice);
                }
                SingletonGameObject<Profile>.Instance.SaveAll();
                return;
            }
        }

        Assert.Throw("Something wrong wits item id " + sid);
    }

    /// <summary>
    /// The sid is not read; the one no-ads item from ShopManager is granted with no owner, and
    /// BuyNoAds2 does the same for the second item.
    /// </summary>
    public void BuyNoAds(string sid)
    {
        ShopItemNoAds item = Singleton<ShopManager>.Instance.GetNoAdsItem();
        item.Buy(null);
    }

    public void BuyNoAds2(string sid)
    {
        ShopItemNoAds2 item = Singleton<ShopManager>.Instance.GetNoAdsItem2();
        item.Buy(null);
    }

    /// <summary>
    /// Takes the first booster whose store id equals sid. The pack, mode-unlock and specific-pack
    /// methods below use the same lookup.
    /// </summary>
    public void BuyBooster(string sid)
    {
        List<ShopItemBooster> boosters = Singleton<ShopManager>.Instance.GetItems<ShopItemBooster>();
        ShopItemBooster b = boosters.Find(c => Singleton<StoreManager>.Instance.GetStoreID(c) == sid);
        b.Buy(null);
    }

    public void BuyBoosterPack(string sid)
    {
        List<ShopItemBoosterPack> boosters = Singleton<ShopManager>.Instance.GetItems<ShopItemBoosterPack>();
        ShopItemBoosterPack b = boosters.Find(c => Singleton<StoreManager>.Instance.GetStoreID(c) == sid);
        b.Buy(null);
    }

    public void BuyModeUnlcok(string sid)
    {
        List<ShopItemModeUnlock> items = Singleton<ShopManager>.Instance.GetItems<ShopItemModeUnlock>();
        ShopItemModeUnlock s = items.Find(c => Singleton<StoreManager>.Instance.GetStoreID(c) == sid);
        s.Buy(null);
    }

    /// <summary>
    /// Refunds a quarter of the full, undiscounted prices, all of it in denarius, with the gold
    /// quarter converted at 50 denarius per gold. For GoldPrice 10 and DenariusPrice 8, gSell is 2
    /// and dSell is 2 + 100 = 102. The int casts truncate, so a price under 4 refunds nothing for
    /// that currency.
    /// </summary>
    public void Sell(ShopItem item)
    {
        int gSell = (int)(item.GoldPrice * 0.25f);
        int dSell = (int)(item.DenariusPrice * 0.25f) + (gSell * 50);

        Profile profile = SingletonGameObject<Profile>.Instance;

        profile.GetMoney().AddDenarius(dSell);
        profile.GetInventory().RemoveItem(item.m_id);
        // The item is removed and the profile saved before listeners hear of the sale.
        profile.SaveAll();

        m_inventoryListener.CallMethod(i => i.SellMaclerItem(item));
    }

    /// <summary>
    /// Raises BuyAllHelmetsAndArmors whenever every workshop helmet and armor is owned, so it fires
    /// again on each later Buy once the set is complete. LINQ All returns true for an empty list,
    /// so it also fires when there are no such items.
    /// </summary>
    private void CheckAchievement()
    {
        // armors
        List<ShopItem> a = Singleton<ShopManager>.Instance.GetWorkshopItems().Where(c => c is ShopItemHelmet || c is ShopItemArmor).ToList();
        Inventory inventory = SingletonGameObject<Profile>.Instance.GetInventory();
        if (a.All(c => inventory.IsOwned(c.m_id)))
        {
            m_inventoryListener.CallMethod(c => c.BuyAllHelmetsAndArmors());
        }
    }

    public void BuySpecifikPack(string sid)
    {
        List<ShopItemSpecificPack> boosters = Singleton<ShopManager>.Instance.GetItems<ShopItemSpecificPack>();
        ShopItemSpecificPack b = boosters.Find(c => Singleton<StoreManager>.Instance.GetStoreID(c) == sid);
        b.Buy(null);
    }
}
