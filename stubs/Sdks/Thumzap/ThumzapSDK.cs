// Stand-in for ThumzapSDK (the Thumzap alternative in-app store). Nothing is ever paid: the
// Thumzap purchase menu is cancelled through ThumzapManager.onMenuCancelled. The store events the
// game reports (shop entered, purchase started/succeeded/failed) are not recorded.
public static class ThumzapSDK
{
    public enum StoreFailureReasons
    {
        UserCancel,
        ServerError
    }

    private static bool sm_registrationFlag;

    public static void setRegistrationFlag(bool isRegistered)
    {
        sm_registrationFlag = isRegistered;
    }

    public static void startPurchase(string productId, string payload)
    {
        ThumzapManager.Instance.RaiseMenuCancelled();
    }

    public static void showNotification()
    {
    }

    public static void enterShopEvent()
    {
    }

    public static void startStorePurchaseEvent(string productId)
    {
    }

    public static void storePurchaseSucceededEvent(string productId)
    {
    }

    public static void storePurchaseFailedEvent(StoreFailureReasons reason)
    {
    }
}
