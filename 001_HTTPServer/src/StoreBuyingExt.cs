using System;

/// <summary>
/// Buying an in-app product with the alternative shop as fallback: the platform store is asked
/// first, and when it can't be reached the purchase goes to the alternative shop. onStartBuy
/// learns which of the two took it (true: the alternative one).
/// </summary>
public static class StoreBuyingExt
{
    public static void BuyWithAskAlternativeInApp(this StoreManager store, string storeId, Action<bool> onStartBuy = null)
    {
        store.CheckConnected(isConnected =>
        {
            bool isAlternative = !isConnected;
            onStartBuy.SafeInvoke(isAlternative);
            store.BuyProduct(storeId, isAlternative);
        });
    }
}
