// Stand-in for GoogleIAB of the Prime31 Google Play in-app billing plugin. The billing service
// answers, but nothing is ever paid: every purchase fails as cancelled through
// GoogleIABManager.purchaseFailedEvent. Only a test may let one purchase through (TestOnlyPayNextPurchase).
using System.Collections.Generic;

public static class GoogleIAB
{
    public const string UnpaidError = "User canceled: the purchase was not paid (billing stand-in).";

    private static bool sm_initialized;
    private static bool sm_autoVerifySignatures;
    private static bool sm_payNextPurchase;
    private static readonly Dictionary<string, GooglePurchase> sm_owned = new Dictionary<string, GooglePurchase>();

    public static void setAutoVerifySignatures(bool shouldVerify)
    {
        sm_autoVerifySignatures = shouldVerify;
    }

    public static void init(string publicKey)
    {
        if (string.IsNullOrEmpty(publicKey))
        {
            sm_initialized = false;
            GoogleIABManager.RaiseBillingNotSupported("No public key given.");
            return;
        }

        sm_initialized = true;
        GoogleIABManager.RaiseBillingSupported();
    }

    public static void queryInventory(string[] skus)
    {
        if (!sm_initialized)
        {
            GoogleIABManager.RaiseQueryInventoryFailed("Billing is not initialized.");
            return;
        }

        var purchases = new List<GooglePurchase>(sm_owned.Values);
        var skuInfos = new List<GoogleSkuInfo>();
        if (skus != null)
        {
            foreach (string sku in skus)
            {
                skuInfos.Add(new GoogleSkuInfo(sku));
            }
        }
        GoogleIABManager.RaiseQueryInventorySucceeded(purchases, skuInfos);
    }

    public static void purchaseProduct(string sku)
    {
        if (!sm_initialized)
        {
            GoogleIABManager.RaisePurchaseFailed("Billing is not initialized.");
            return;
        }

        if (!sm_payNextPurchase)
        {
            GoogleIABManager.RaisePurchaseFailed(UnpaidError);
            return;
        }

        sm_payNextPurchase = false;
        var purchase = new GooglePurchase(sku);
        sm_owned[sku] = purchase;
        GoogleIABManager.RaisePurchaseSucceeded(purchase);
    }

    public static void consumeProduct(string sku)
    {
        GooglePurchase purchase;
        if (sku == null || !sm_owned.TryGetValue(sku, out purchase))
        {
            GoogleIABManager.RaiseConsumePurchaseFailed("Item not owned: " + sku);
            return;
        }

        sm_owned.Remove(sku);
        GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase);
    }

    /// <summary>
    /// TEST HOOK, called only by tests: the next purchaseProduct succeeds once. The game never calls it.
    /// </summary>
    public static void TestOnlyPayNextPurchase()
    {
        sm_payNextPurchase = true;
    }
}
