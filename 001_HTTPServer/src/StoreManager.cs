/*
 * Handles in-app purchases on Google Play, either directly through GoogleIAB or through the
 * ThumzapSDK alternative shop, and grants the bought items to the player. These two defines keep
 * the Conditional calls to the Google Play and Thumzap init and connect methods compiled in. The
 * constructor subscribes to the billing and Thumzap events. BuyProduct picks the shop through the
 * static IsAlternative flag, checks the network, connects on demand through CheckConnected and the
 * Connecting property, and then starts the purchase. Results arrive as events; Thumzap purchases
 * are checked with HTTPServer and deduplicated by order id before ProductBought grants them, while
 * the WaitingManager overlay and PurchaseClosedEvent frame each attempt.
 */
#define GOOGLE_PLAY_BUILD
#define THUMZAP_GOOGLE_PLAY_BUILD

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;


public class StoreManager : Singleton<StoreManager>
{
    #region EventProductBought
    /// <summary>
    /// Static, so listeners get it without holding the instance; ProductBought raises it with the
    /// store id after the item has been granted and the success message shown.
    /// </summary>
    public static Action<string> EventProductBought;
    #endregion

    #region EventWantBuyProduct
    /// <summary>
    /// Raised at the very start of BuyProduct with the requested id, before the network and
    /// connection checks, so it fires even for attempts that end right away.
    /// </summary>
    public event Action<string> EventWantBuyProduct;
    #endregion

    /// <summary>
    /// Marks the end of a purchase attempt of either kind, whether it succeeded, failed, was
    /// cancelled or could not start.
    /// </summary>
    public event Action PurchaseClosedEvent;

    /// <summary>
    /// Connection flag for the direct Google Play shop; m_connectedAlternative is its Thumzap
    /// counterpart, and IsConnected picks between them by IsAlternative.
    /// </summary>
    private bool m_connected = false;
    private bool m_connecting = false;
    /// <summary>
    /// Setting this drives the waiting overlay; setting it to false also ends the connection
    /// attempt by invoking the pending m_callbackConnected with the current IsConnected result.
    /// </summary>
    private bool Connecting
    {
        get { return m_connecting; }
        set
        {
            m_connecting = value; 

            SingletonGameObject<WaitingManager>.Instance.SetActive(m_connecting);
            if (!m_connecting)
            {
                // The field is cleared before the invoke, so a callback that starts a new
                // connection can store its own callback without having it wiped afterwards.
                Action<bool> temp = m_callbackConnected;
                m_callbackConnected = null;
                temp.SafeInvoke(IsConnected());
            }
        }
    }

    /// <summary>
    /// Only one callback is held; CheckConnected overwrites it, so if two callers wait during one
    /// connection attempt only the latest one is told the result.
    /// </summary>
    private Action<bool> m_callbackConnected = null;
    private bool m_connectedAlternative = false;

    private Dictionary<string, string> m_transactionReceipts = new Dictionary<string, string>();

    string m_lastProductId = string.Empty;

    /// <summary>
    /// Subscribes to the store events once at construction; with both build symbols defined in this
    /// file, both the Google Play and the Thumzap handlers are attached.
    /// </summary>
    public StoreManager()
    {
        m_transactionReceipts.Clear();

        InitGooglePlayAndroid();
        InitThumzapGooglePlayAndroid();
    }

    [Conditional("DEBUG_LOG_STORE_MANAGER")]
    [DebuggerStepThrough]
    void Log(string message)
    {
    }

    [Conditional("UNITY_IPHONE")]
    void InitIphone() {
        
    }

    [Conditional("SAMSUNG_BUILD")]
    void InitSamsungAndroid() {
        
    }

    [Conditional("AMAZON_BUILD")]
    void InitAmazonAndroid() {
        
    }

    [Conditional("GOOGLE_PLAY_BUILD")]
    void InitGooglePlayAndroid() {
        // Connection flow: billingSupported leads to an inventory query, whose success or failure
        // sets the Google connected flag and ends Connecting.
        GoogleIABManager.billingSupportedEvent += OnBillingSupported;
        GoogleIABManager.billingNotSupportedEvent += OnBillingNotSupported;
        GoogleIABManager.queryInventorySucceededEvent += OnMarketSkusLoaded;
        GoogleIABManager.queryInventoryFailedEvent += OnFailedReciveProducts;
        GoogleIABManager.purchaseSucceededEvent += OnMarketPurchase;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += OnMarketAwaitingVerification;
        GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
        GoogleIABManager.consumePurchaseFailedEvent += OnConsumePurchaseFailed;
        GoogleIABManager.consumePurchaseSucceededEvent += OnConsumePurchaseSucceeded;
    }

    [Conditional("THUMZAP_GOOGLE_PLAY_BUILD")]
    void InitThumzapGooglePlayAndroid() {
        ThumzapManager.Instance.onIncomingPaidNotification += OnPurchaseCompletePreVerification;
        ThumzapManager.Instance.onIncomingNotification += OnIncomingNotification;
        ThumzapManager.Instance.onPurchaseRequestSent += OnPurchaseRequestSent;
        ThumzapManager.Instance.onMenuCancelled += OnMenuCancelled;

        // Registration flag for ThumzapSDK is set at subscription time, before any purchase is
        // made.
        ThumzapSDK.setRegistrationFlag(true);
    }

    [Conditional("IG_CHINA_PVP_BUILD")]
    void InitChinaTelecom() {

    }

    [Conditional("IG_CHINA_TELECOM_PVP_BUILD")]
    void InitChinaTelecomReal() {
       
    }

    [Conditional("IG_KOREAN_BUILD")]
    void InitKoreanAndroid() {
        
    }

    [Conditional("UNITY_WP8")]
    void InitWP8() {

    }

    [Conditional("UNITY_METRO")]
    void InitWinMetro() {
    }

    [Conditional("IG_STEAM")]
    void InitSteamStore() {

    }

    /// <summary>
    /// These checks compare a store id with the ids of each category of ShopManager items; they let
    /// ProductBought pick the right grant for an id.
    /// </summary>
    bool IsNoAds(string sid) {
        return sid == GetStoreID(Singleton<ShopManager>.Instance.GetNoAdsItem());
    }

    bool IsNoAds2(string sid) {
        return sid == GetStoreID(Singleton<ShopManager>.Instance.GetNoAdsItem2());
    }

    bool IsMoneyPackage(string sid) {
        var list = Singleton<ShopManager>.Instance.GetMoneyPackages();
        return list.Any(c => GetStoreID(c) == sid);
    }

    bool IsBooster(string sid) {
        var list = Singleton<ShopManager>.Instance.GetItems<ShopItemBooster>();
        return list.Any(c => GetStoreID(c) == sid);
    }

    bool IsBoosterPack(string sid) {
        var list = Singleton<ShopManager>.Instance.GetItems<ShopItemBoosterPack>();
        return list.Any(p => GetStoreID(p) == sid);
    }

    bool IsModeUnlock(string sid) {
        var list = Singleton<ShopManager>.Instance.GetItems<ShopItemModeUnlock>();
        return list.Any(p => GetStoreID(p) == sid);
    }

    bool IsSpecificPack(string sid) {
        var list = Singleton<ShopManager>.Instance.GetItems<ShopItemSpecificPack>();
        return list.Any(p => GetStoreID(p) == sid);
    }

    /// <summary>
    /// Find returns null when no in-app item has this store id.
    /// </summary>
    public ShopItem GetInAppItem(string sid) {
        var list = Singleton<ShopManager>.Instance.GetInAppItems();
        return list.Find(c => GetStoreID(c) == sid);
    }

    /// <summary>
    /// Grants the goods for a confirmed purchase. Any purchase first grants NoAds2 if the profile
    /// lacks it, then the id is matched against the categories in a fixed order, so an id found in
    /// two lists is handled by the first match.
    /// </summary>
    private void ProductBought(string sid)
    {
        if (!SingletonGameObject<Profile>.Instance.GetCurrentSettings().NoAds2)
        {
            ShopItemNoAds2 noAds2 = Singleton<ShopManager>.Instance.GetNoAdsItem2();
            Singleton<BuyManager>.Instance.BuyNoAds2(GetStoreID(noAds2));
        }

        // Example: buying a money package gives NoAds2 (if missing), then reaches BuyGold, sets
        // the money-bought flag and saves the profile.
        if (IsSpecificPack(sid)) {
            Singleton<BuyManager>.Instance.BuySpecifikPack(sid);
            SingletonGameObject<Profile>.Instance.SaveAll();
        }
        else if (IsNoAds(sid)) {
            // NoAds is granted only once; buying it again while it is owned grants nothing here,
            // though the success message still follows.
            if (!SingletonGameObject<Profile>.Instance.GetCurrentSettings().GetNoAds()) {
                Singleton<BuyManager>.Instance.BuyNoAds(sid);
            }
        }
        else if (IsMoneyPackage(sid)) {
            Singleton<BuyManager>.Instance.BuyGold(sid);
            SingletonGameObject<Profile>.Instance.GetCurrentSettings().SetMoneyBuy(true);
            SingletonGameObject<Profile>.Instance.SaveAll();
        }
        else if (IsBooster(sid)) {
            Singleton<BuyManager>.Instance.BuyBooster(sid);
            SingletonGameObject<Profile>.Instance.SaveAll();
        }
        else if (IsBoosterPack(sid)) {
            Singleton<BuyManager>.Instance.BuyBoosterPack(sid);
            SingletonGameObject<Profile>.Instance.SaveAll();
        }
        else if (IsModeUnlock(sid)) {
            Singleton<BuyManager>.Instance.BuyModeUnlcok(sid);
            SingletonGameObject<Profile>.Instance.SaveAll();
        }
        else if (!IsNoAds2(sid)) {
            Assert.Throw("Unknown sid '" + sid + "' check in-apps!");
        }

        SingletonGameObject<WaitingManager>.Instance.SetActive(false);
        SingletonGameObject<MessageBoardManager>.Instance.SetActive(
            MessageBoardManager.Messages.SuccessfullyPurchased,
            0, 0, null);

        StoreManager.EventProductBought.SafeInvoke(sid);
    }

    /// <summary>
    /// Starts a connection to the shop chosen by IsAlternative; it does nothing if already
    /// connected or mid-attempt, so repeated calls cannot start a second connection.
    /// </summary>
    private void Connect()
    {
        if (IsConnected() || Connecting)
            return;

        // Set before connecting, because the Thumzap path finishes synchronously by setting
        // Connecting back to false, which delivers the callback.
        Connecting = true;

        if (IsAlternative)
            ConnectThumzapGooglePlayAndroid();
        else
            ConnectGooglePlayAndroid();
    }

    [Conditional("UNITY_IPHONE")]
    void ConnectIphone() {
        
    }

    [Conditional("SAMSUNG_BUILD")]
    void ConnectSamsungAndroid() {
        
    }

    [Conditional("AMAZON_BUILD")]
    void ConnectAmazonAndroid() {
        
    }

    [Conditional("GOOGLE_PLAY_BUILD")]
    void ConnectGooglePlayAndroid() {
        GoogleIAB.setAutoVerifySignatures(true);
        // The Google path is asynchronous: init leads to the billing events, and
        // OnMarketSkusLoaded, OnBillingNotSupported or OnFailedReciveProducts later end
        // Connecting.
        GoogleIAB.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
    }

    [Conditional("THUMZAP_GOOGLE_PLAY_BUILD")]
    void ConnectThumzapGooglePlayAndroid() {
        // The Thumzap shop counts as connected at once with no call out, so a CheckConnected
        // callback fires in the same call with true.
        SetConnected(true, true);
        if (IsAlternative)
            Connecting = false;
    }

    [Conditional("IG_CHINA_PVP_BUILD")]
    void ConnectChinaTelecom() {
        
    }

    [Conditional("IG_CHINA_TELECOM_PVP_BUILD")]
    void ConnectChinaTelecomReal() {
  
    }

    [Conditional("IG_KOREAN_BUILD")]
    void ConnectKoreanAndroid() {
        
    }

    [Conditional("UNITY_WP8")]
    void ConnectWP8() {

    }

    [Conditional("UNITY_METRO")]
    void ConnectWinMetro8x() {

    }

    [Conditional("IG_STEAM")]
    void ConnectSteamStore() {

    }

    bool CheckAvailable()
    {
        return true;
    }

    /// <summary>
    /// The answer depends on the static IsAlternative flag, which BuyProduct sets, so the same
    /// instance can report different states for the two shops.
    /// </summary>
    public bool IsConnected() {
		if (IsAlternative)
			return m_connectedAlternative;
		else
        	return m_connected;
    }

    private void SetConnected(bool value, bool isAlternative = false) {
		if (isAlternative)
			m_connectedAlternative = value;
		else
        	m_connected = value;
    }

    /// <summary>
    /// Answers at once when connected; otherwise it stores the callback and calls Connect, which
    /// delivers the callback when Connecting turns false.
    /// </summary>
    public void CheckConnected(Action<bool> callback) {
        if (IsConnected()) {
            callback.SafeInvoke(true);
            return;
        }

        m_callbackConnected = callback;
        Connect();
    }

    public string GetStoreID(ShopItemInApp item) {
        return item.GooglePlayID;
    }

    /// <summary>
    /// Only in-app groups have store ids; they are all read through the ShopItemInApp overload.
    /// Other groups reach Assert.Throw, and the empty string is returned if that call returns.
    /// </summary>
    public string GetStoreID(ShopItem item)
    {
        switch (item.m_group)
        {
            case ShopItem.Group.MoneyPackage:
            case ShopItem.Group.NoAds:
            case ShopItem.Group.Booster:
            case ShopItem.Group.BoosterPack:
            case ShopItem.Group.ModeUnlock:
            case ShopItem.Group.SpecificPack:
            case ShopItem.Group.NoAds2:
				return GetStoreID(item as ShopItemInApp);
        }

        Assert.Throw("Not supported item type " + item);
        return string.Empty;
    }

    /// <summary>
    /// Yields only one of two values, chosen by the last shop used in BuyProduct.
    /// </summary>
    public static StoreType GetStoreType() {
        return StoreManager.IsAlternative ? StoreType.ThumzapGooglePlay : StoreType.GooglePlay;
    }

    /// <summary>
    /// Hides the waiting overlay when the shop is unavailable or not connected; otherwise it turns
    /// the overlay on.
    /// </summary>
    public void RestorePurchases() {
        if (!CheckAvailable()) {
            SingletonGameObject<WaitingManager>.Instance.SetActive(false);
            return;
        }

        if (!IsConnected()) {
            SingletonGameObject<WaitingManager>.Instance.SetActive(false);
            return;
        }

        SingletonGameObject<WaitingManager>.Instance.SetActive(true);
    }

    /// <summary>
    /// With no network the player sees both a system message and an Android alert built from
    /// translated keys, and the purchase does not start.
    /// </summary>
    private bool CheckIsCanBuy(string poductId) {
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            SingletonGameObject<MessageBoardManager>.Instance.SetSystemMessage(MessageBoardManager.SystemMessages.NetworkNotReachable);
            string ok = "btn_ok".Translate();
            EtceteraAndroid.showAlert("title_nnr".Translate(), "message_nnr".Translate(), ok);
            return false;
        }

        // CheckAvailable returns true, so in practice only the network check can stop a purchase
        // here.
        if (!CheckAvailable()) {
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(
                MessageBoardManager.Messages.NoShopMessage,
                0, 0, null);
            return false;
        }

        return true;
    }

    public void BuyProduct(ShopItem item, bool isAlternativeShop = false) {
        BuyProduct(GetStoreID(item), isAlternativeShop);
    }

    /// <summary>
    /// IsAlternative is set first because every later step, including the connection check, reads
    /// it.
    /// </summary>
    public void BuyProduct(string id, bool isAlternativeShop = false)
    {
        IsAlternative = isAlternativeShop;

        EventWantBuyProduct.SafeInvoke(id);

        if (!CheckIsCanBuy(id))
        {
            PurchaseClosedEvent.SafeInvoke();
            return;
        }

        // The Thumzap path records the id for OnPurchaseRequestSent instead of showing the
        // overlay; the Google path shows the overlay until a purchase result hides it.
        if (IsAlternative) {
            m_lastProductId = id;
        }
        else
            SingletonGameObject<WaitingManager>.Instance.SetActive(true);

        if (!IsConnected()) {
            // When connecting succeeds the method calls itself again with the same id, so the
            // network check and event run a second time, and the connected branch then starts the
            // purchase.
            CheckConnected(isConnected => {
                if (!isConnected) {
                    SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.NoShopMessage,
                        0, 0, null);
                    PurchaseClosedEvent.SafeInvoke();
                    return;
                }

                BuyProduct(id, IsAlternative);
            });

            return;
        }

        StartBuyingOnStore(id);
    }

	/// <summary>
	/// Starts the purchase only when the server check succeeded; otherwise it hides the overlay and
	/// shows the server-unavailable message.
	/// </summary>
	private void OnServerConnectionChecked(bool isSucces, string productId)
	{
		if (!isSucces)
		{
			SingletonGameObject<WaitingManager>.Instance.SetActive(false);
			SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.ServerUnavailable,
				0, 0, null);
			return;
		}

		StartBuyingOnStore(productId);
	}

    private void StartBuyingOnStore(string productId)
    {
        // The direct path first reports the purchase start to ThumzapSDK and then opens the Google
        // Play purchase; the alternative path hands the whole purchase to ThumzapSDK.
        if (!IsAlternative)
        {
            ThumzapSDK.startStorePurchaseEvent(productId);
            GoogleIAB.purchaseProduct(productId);
        }
        else {
            ThumzapSDK.startPurchase(productId, string.Empty);
        }
    }

    /// <summary>
    /// On the direct path the failure is also reported to ThumzapSDK with a reason taken from the
    /// error text.
    /// </summary>
    void OnPurchaseFailed(string error)
    {
        SingletonGameObject<WaitingManager>.Instance.SetActive(false);
        SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.FailurePurchased,
            0, 0, null);

        if (!IsAlternative)
        {
            ThumzapSDK.StoreFailureReasons failureReason = ThumzapSDK.StoreFailureReasons.ServerError;
            // Example: the error "User Canceled" lowercases to "user canceled", contains "cancel",
            // and is reported as UserCancel; a null or other text stays ServerError.
            if (error != null && error.ToLower().Contains("cancel")) {
                failureReason = ThumzapSDK.StoreFailureReasons.UserCancel;
            }

            ThumzapSDK.storePurchaseFailedEvent(failureReason);
        }

        PurchaseClosedEvent.SafeInvoke();
    }

    /// <summary>
    /// Holds a purchase and its device and player ids for the HTTPServer checks; callers in this
    /// class pass the raw purchase JSON as receiptJson and the signature as transactionReceipt.
    /// </summary>
    public class TransactionInfo
    {
        public string m_productId;
        public string m_itemId;
        public string m_transactionId;
        public string m_receiptJson;
        public string m_transactionReceipt;
        public int m_mpuId;
        public string m_uid;
        public string m_advId;
        public string m_venId;
        public string m_androidId;

        /// <summary>
        /// androidId defaults to "none" when a caller does not supply it.
        /// </summary>
        public TransactionInfo(string productId, string itemId, string transactionId, string receiptJson, string transactionReceipt, int mpuId, string uid, string advId, string venId, string androidId = "none")
        {
            m_productId         = productId;
            m_itemId            = itemId;
            m_transactionId     = transactionId;
            m_receiptJson       = receiptJson;
            m_transactionReceipt= transactionReceipt;
            m_mpuId             = mpuId;
            m_uid               = uid;
            m_advId             = advId;
            m_venId             = venId;
            m_androidId         = androidId;
        }
    }

    /// <summary>
    /// On success it finishes the transaction, grants the product and closes the attempt. On error
    /// the player is asked; Ok shows the overlay and sends the same check again, routing the result
    /// back here, and any other answer closes the attempt.
    /// </summary>
    void OnPurchaseCheckedOnServer(HTTPServer.Error error, TransactionInfo info) {
        SingletonGameObject<WaitingManager>.Instance.SetActive(false);
        if (error == HTTPServer.Error.None) {
            FinishTransaction(info.m_transactionId);
            ProductBought(info.m_productId);
            PurchaseClosedEvent.SafeInvoke();
        }
        else {
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(
                MessageBoardManager.Messages.ServerUnavailablePurchaseNotCompleted,
                0, 0, (msg, msgState) => {
                    if (msg != MessageBoardManager.Messages.ServerUnavailablePurchaseNotCompleted)
                        return;
                    if (msgState == MessageBoardManager.MessageBoardState.Ok) {
                        SingletonGameObject<WaitingManager>.Instance.SetActive(true);
                        HTTPServer.Misc.CheckStoreKitIds(OnPurchaseCheckedOnServer, info);
                    }
                    else {
                        PurchaseClosedEvent.SafeInvoke();
                    }
                });
        }
    }

    void FinishTransaction(string transactionId) {
        
    }

    /// <summary>
    /// These return fixed store and link addresses; the Open methods below pass them to
    /// Application.OpenURL.
    /// </summary>
    public static string GetAppStorePage() {
        return "https://play.google.com/store/apps/details?id=com.example.bfg";
    }

    private static string GetAppStorePageForLike() {
        return "https://play.google.com/store/apps/details?id=com.example.bfg";
    }

    public static string GetAppStorePageFromBigBanner() {
        return "http://ad.apps.fm/PZ6z6A_LNflfkU59KuH56l5KLoEjTszcQMJsV6-2VnHFDLXitVHB6BlL95nuoNYfqrESCLMrMIy3xrTqjujaIPL1zhw9foEuVsMdvmKX5Y76Y6HVLy7WP7fjNd85ApeK";
    }

    public static string GetAppStorePageFromMainMenu() {
        return "http://ad.apps.fm/qaHa9CeVSCeVXd_JKDpEG15KLoEjTszcQMJsV6-2VnHFDLXitVHB6BlL95nuoNYfqrESCLMrMIy3xrTqjujaIHoRECgbRHvZA-APAyrsM35ijriPU7dfTyIv1babcmx_aANlt9Jfj8uo_JBGf-xnvQ";
    }

    public static string GetAppStorePageFromPauseMenu() {
        return "http://ad.apps.fm/06MG3ZAJEibydMMAh-xITF5KLoEjTszcQMJsV6-2VnHFDLXitVHB6BlL95nuoNYfqrESCLMrMIy3xrTqjujaIArExBPknLdSDqGx5XeFWEv6Y6HVLy7WP7fjNd85ApeK";
    }

    public static string GetAppStorePageForLikeFree() {
        return "https://play.google.com/store/apps/details?id=com.example.iglite";
    }

    public static void OpenLikeAppStorePage() {
        Application.OpenURL(GetAppStorePageForLike());
    }

    public static void OpenAppStorePage() {
        Application.OpenURL(GetAppStorePage());
    }

    public static void OpenAppStorePageFromPauseMenu() {
        Application.OpenURL(GetAppStorePageFromPauseMenu());
    }

    public static void OpenAppStorePageFromMainMenu() {
        Application.OpenURL(GetAppStorePageFromMainMenu());
    }

    public static void OpenAppStorePageFromBigBanner() {
        Application.OpenURL(GetAppStorePageFromBigBanner());
    }

    #region Google Play Sample

    /// <summary>
    /// Inventory failure marks the Google shop disconnected and ends the attempt, so a pending
    /// CheckConnected callback receives false.
    /// </summary>
    private void OnFailedReciveProducts(string error)
    {
		SetConnected(false, false);
        Connecting = false;
    }

    /// <summary>
    /// Consumes every in-app item whose store id appears in the returned SKU list; an empty list
    /// does nothing.
    /// </summary>
    private void CheckUnconsumedIAPs(List<GoogleSkuInfo> inventorySKUs)
    {
        if (inventorySKUs.Count <= 0)
            return;

        var inAppItems = Singleton<ShopManager>.Instance.GetInAppItems().FindAll(shopitem =>
        {
            var sku = inventorySKUs.Find(skuInfo => skuInfo.productId == GetStoreID(shopitem));
            return sku != null;
        });

        inAppItems.ForEach(shopitem =>
        {
            GoogleIAB.consumeProduct(GetStoreID(shopitem));
        });
    }

    /// <summary>
    /// Billing support leads to an inventory query, here with an empty SKU array; its result
    /// arrives in OnMarketSkusLoaded or OnFailedReciveProducts.
    /// </summary>
    private void OnBillingSupported()
    {
        var skusToLoad = new List<string>();                                                
        GoogleIAB.queryInventory(skusToLoad.ToArray());
    }

    private void OnBillingNotSupported(string error)
    {
		SetConnected(false, false);
		// In Thumzap mode Connecting belongs to the Thumzap connection, so only the direct path
		// ends the attempt here.
		if (!IsAlternative)
			Connecting = false;
    }

    /// <summary>
    /// Marks Google connected; on the direct path Connecting ends 1.5 seconds later, and that
    /// delivers the pending callback with true, which lets BuyProduct retry.
    /// </summary>
    private void OnMarketSkusLoaded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
		SetConnected(true, false);
        if (!IsAlternative)
        {
            SingletonGameObject<SceneHelper>.Instance.ScheduleAction(
                () => {
                    Connecting = false;
                },
                1.5f);
        }
        CheckUnconsumedIAPs(skus);
    }

    /// <summary>
    /// A direct purchase is reported to ThumzapSDK, consumed and granted at once, and the prompt
    /// about the alternative shop is switched off in the profile.
    /// </summary>
    private void OnMarketPurchase(GooglePurchase marketItem)
    {
        SingletonGameObject<Profile>.Instance.GetCurrentSettings().AskAboutUseAlternativeInApp = false;
        ThumzapSDK.storePurchaseSucceededEvent(marketItem.productId);
        GoogleIAB.consumeProduct(marketItem.productId);
        ProductBought(marketItem.productId);
        PurchaseClosedEvent.SafeInvoke();
    }

    private void OnConsumePurchaseFailed(string reason)
	{}

    private void OnConsumePurchaseSucceeded(GooglePurchase marketItem)
	{}

    /// <summary>
    /// Parses the purchase JSON for product and order ids and sends them with the signature and
    /// device ids to the server; a parse error goes to Assert.Throw.
    /// </summary>
    private void OnMarketAwaitingVerification(string purchaseData, string signature)
    {
        try{
            IDictionary receipt = purchaseData.DictionaryFromJson();

            string productId = receipt.GetString("productId");
            string orderId = receipt.GetString("orderId");
            string transactionReceipt = purchaseData;
            string androidId = SMInfoHelperAndroid.AndroidID;

			HTTPServer.Misc.CheckGoogleIds(OnCheckGoogleIds,
			                               new TransactionInfo(productId, string.Empty, orderId, transactionReceipt, signature,
			                                                   SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId,
			                                                   SecurityManager.GetDeviceUniqueIdentifier(),
			                                                   InfoHelper.AdvertisingIdentifier,
			                                                   InfoHelper.VendorId, androidId));
        }catch(Exception e){
            Assert.Throw(e.Message + "\r\n" + e.StackTrace);
        }
    }

    /// <summary>
    /// Only errors lead to action here: the same check is sent again 5 seconds later with the same
    /// info, repeating until a call succeeds.
    /// </summary>
    public void OnCheckGoogleIds(HTTPServer.Error error, TransactionInfo info)
    {
        if (error != HTTPServer.Error.None)
        {
            SingletonGameObject<SceneHelper>.Instance.ScheduleAction(() => {
                HTTPServer.Misc.CheckGoogleIds(OnCheckGoogleIds, info);
            }, 5f);
        }
    }

    #endregion

    #region Thumzap_Google_Play

    /// <summary>
    /// Entry point for a paid Thumzap purchase. An order id already in AccruedThumzapTransactions
    /// only shows the notification and closes, so a repeated notification grants nothing; a new one
    /// is checked on the server, with OnThumzapStoreIds handling the result.
    /// </summary>
    private void OnPurchaseCompletePreVerification(string data, string signature)
    {
        string productId = string.Empty;
        string orderId = string.Empty;
		
		var accruedTransactions = SingletonGameObject<Profile>.Instance.GetCurrentSettings().AccruedThumzapTransactions;
        try
        {
            IDictionary receipt = data.DictionaryFromJson();

            productId = receipt.GetString("productId");
            orderId = receipt.GetString("orderId");
            string transactionReceipt = data;
            string androidId = SMInfoHelperAndroid.AndroidID;

			if (accruedTransactions.Contains(orderId))
			{
				ThumzapSDK.showNotification();
				SingletonGameObject<WaitingManager>.Instance.SetActive(false);
				PurchaseClosedEvent.SafeInvoke();
				return;
			}

			SingletonGameObject<WaitingManager>.Instance.SetActive(true);
			HTTPServer.Misc.CheckGoogleIds(OnThumzapStoreIds,
                new TransactionInfo(productId, string.Empty, orderId, transactionReceipt, signature,
						SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId,
                                    SecurityManager.GetDeviceUniqueIdentifier(),
                                    InfoHelper.AdvertisingIdentifier,
                                    InfoHelper.VendorId, androidId));

        }
        catch (Exception e)
        {
            // A parse failure also hides the overlay and closes the attempt, so the UI is not left
            // waiting.
            Assert.Throw(e.Message + "\r\n" + e.StackTrace);
            SingletonGameObject<WaitingManager>.Instance.SetActive(false);
            PurchaseClosedEvent.SafeInvoke();
            return;
        }
    }

    void OnIncomingNotification() {
        ThumzapSDK.showNotification();
    }

    /// <summary>
    /// If the Thumzap promotion is pending and the last product is not the promotion pack, the
    /// request is logged and the method returns without raising PurchaseClosedEvent.
    /// </summary>
    void OnPurchaseRequestSent() {
        if (SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsNeedShowThumzapPromotion) {
            var list = Singleton<ShopManager>.Instance.GetItems<ShopItemSpecificPack>();
            var promotionItem =
                list.Find(i => i.PackType == ShopItemSpecificPack.SpecifikPackType.ThumzapAdvirtesmentWorkshop);
            if (promotionItem != null) {
                if (GetStoreID(promotionItem) != m_lastProductId) {
                    HTTPServer.Misc.LogThumzapPurchaseRequested(OnLogThumzapPurchaseRequested, m_lastProductId,
                                                                SingletonGameObject<Profile>.Instance.GetOnlineSetting().
                                                                    PlayerId);
                    return;
                }

                // When the last product is the promotion pack, the promotion is switched off and
                // the pack is bought, then the attempt closes and the request is logged.
                SingletonGameObject<Profile>.Instance.GetCurrentSettings().NotShowThumzapPromotionAnymore();
                promotionItem.Buy(null);
            }
        }

        PurchaseClosedEvent.SafeInvoke();
        HTTPServer.Misc.LogThumzapPurchaseRequested(OnLogThumzapPurchaseRequested, m_lastProductId,
            SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId);

    }

    void OnMenuCancelled() {
        PurchaseClosedEvent.SafeInvoke();
    }

    /// <summary>
    /// A failed log is sent again every 15 seconds until it succeeds; the player id is read again
    /// at each retry.
    /// </summary>
    void OnLogThumzapPurchaseRequested(HTTPServer.Error error, string productId) {
        if (error != HTTPServer.Error.None) {
            SingletonGameObject<SceneHelper>.Instance.ScheduleAction(() => 
                HTTPServer.Misc.LogThumzapPurchaseRequested(OnLogThumzapPurchaseRequested, productId,
                    SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId), 15f);
        }
    }

    /// <summary>
    /// The order id is added to AccruedThumzapTransactions before ProductBought, so each Thumzap
    /// order grants the item at most once. On error the player can retry the same check or close
    /// the attempt.
    /// </summary>
    void OnThumzapStoreIds(HTTPServer.Error error, TransactionInfo info) {
        SingletonGameObject<WaitingManager>.Instance.SetActive(false);
        if (error == HTTPServer.Error.None) {
            ThumzapSDK.showNotification();

            var accruedTransactions = SingletonGameObject<Profile>.Instance.GetCurrentSettings().AccruedThumzapTransactions;
            if (!accruedTransactions.Contains(info.m_transactionId)) {
                accruedTransactions.Add(info.m_transactionId);
                ProductBought(info.m_productId);
            }
            PurchaseClosedEvent.SafeInvoke();
        }
        else {
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(
                MessageBoardManager.Messages.ServerUnavailablePurchaseNotCompleted,
                0, 0, (msg, msgState) => {
                    if (msg != MessageBoardManager.Messages.ServerUnavailablePurchaseNotCompleted)
                        return;
                    if (msgState == MessageBoardManager.MessageBoardState.Ok) {
                        SingletonGameObject<WaitingManager>.Instance.SetActive(true);
                        HTTPServer.Misc.CheckGoogleIds(OnThumzapStoreIds, info);
                    }
                    else {
                        PurchaseClosedEvent.SafeInvoke();
                    }
                });
        }
    }

#endregion

    /// <summary>
    /// Static and set only in BuyProduct; it chooses the shop for connecting, buying and handling
    /// results until the next purchase changes it.
    /// </summary>
    public static bool IsAlternative { get; private set; }

    public enum StoreType
    {
        AppleStore = 0,
        SamsungApps = 1,
        GooglePlay = 2,
        AmazonAppstore = 3,
        WindowsPhoneStore = 4,
        WindowsStore = 5,
        ChinaTelecomStore = 6,
        ChinaTelecomRealStore = 7,
        KoreanStore = 8,
        ThumzapGooglePlay = 9,
        Steam = 10,
        /// <summary>
        /// Number comes after the last store value and equals the count of values 0 through 10.
        /// </summary>
        Number = 11,
    }
}
