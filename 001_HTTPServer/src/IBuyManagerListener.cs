/// <summary>
/// Callbacks for buying or renting items, selling them, and buying currency sums.
/// </summary>
public interface IBuyManagerListener
{
	void BuyMaclerItem(ShopItem item, bool isRent);
	
	void SellMaclerItem(ShopItem item);
	
	void BuyAllHelmetsAndArmors();
	
	void BuyGold(int sum);
	
	void BuyDenarius(int sum);
}
