/// <summary>
/// Unlocks when the player owns every helmet and armor of the workshop.
/// </summary>
[System.Serializable]
public class BuyAllArmorsAchievement : Achievement, IBuyManagerListener
{
    public override void Init()
    {
        base.Init();
        Singleton<BuyManager>.Instance.AddListener(this);
    }

    public override void DeInit()
    {
        Singleton<BuyManager>.Instance.RemoveListener(this);
    }

    public void BuyAllHelmetsAndArmors()
    {
        if (!IsAchieved())
        {
            Achieve();
        }
    }

    public void BuyMaclerItem(ShopItem item, bool isRent)
    {
    }

    public void SellMaclerItem(ShopItem item)
    {
    }

    public void BuyGold(int sum)
    {
    }

    public void BuyDenarius(int sum)
    {
    }
}
