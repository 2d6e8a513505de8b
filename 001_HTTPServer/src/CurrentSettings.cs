/*
 * Holds the player's game settings and flags (audio, controls, ads, rate-us prompts, gift timers,
 * purchase bookkeeping) in memory and moves them to and from an IStorage key-value store. Save
 * writes every persisted field under a fixed string key, and Load reads the same keys back, with
 * defaults for missing ones. Booleans are stored as 1/0 ints, and integer lists are packed into
 * Base64 strings or spread over numbered keys. Load must run before the getters return stored
 * values. Fields marked SerializeField come from the Unity Inspector instead, and a few fields
 * live only for the current session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class CurrentSettings : IStorable
{
	/// <summary>
	/// Creates the two list properties here because their setters are private and LoadList clears
	/// and fills them in place, so they must not be null when Load runs. The -1 versions match the
	/// defaults Load uses when no version key has been stored.
	/// </summary>
	public CurrentSettings()
	{
		FileShopVersion = -1;
		TSOfflineDBVersion = -1;
		
		NeedShowRateUsSingleForFirstWin = true;
		
		m_isViolenceEnable = DefaultValueViolence;
		
		NeedShowFirstLevelUpPlayer = false;
		
		AccruedThumzapTransactions = new List<string>();
		
		SpecificPackAccrued = new List<int>();
		
		// The sword flag is inverted: 1 means the sword is hidden and 0 means it is shown, as
		// NeedShowSword and SetShowSword read it.
		m_needShowSword = 1;
		NoAds2 = false;
		// Null means the server has not decided on ads yet; Save writes this key only once it has
		// a value.
		ServerNoAds = null;
		NeedShowForPlayerMessageAboutRegister = true;
	}
	
	
	/// <summary>
	/// Storage keys: Save and Load must use the same string for each value, and renaming one makes
	/// Load fall back to its default for data saved under the old name.
	/// </summary>
	public static string sm_uid = "uid";
	private static string sm_control_type = "control_type";
	private static string sm_sound = "sound";
	private static string sm_music = "music";
	private static string sm_groupIndex = "workshop_group_index";
	private static string sm_itemIndexInGroup = "workshop_item_index_in_group";
	private static string sm_transferDinariusCount = "transfer_dinarius_count";
	private static string sm_canGetTransferDinarius = "can_get_transfer_dinarius";
	private static string sm_lastDinariusSum = "last_dinarius_sum";
	private static string sm_facebookToken = "facebook_token";
	private static string sm_likedInFacebook = "liked_in_facebook";
	private static string sm_needShowSword = "need_show_sword";
	private static string sm_noAds = "no_ads_banners";
	private static string sm_noAds2 = "no_ads_banners2";
	private static string sm_serverNoAds = "server_no_ads_banners";
	private static string sm_firstConnectToInternet = "first_connect_to_internet";
	private static string sm_firstConnectToFacebook = "first_connect_to_facebook";
	private static string sm_promptedLoginToFacebook = "prompted_login_to_facebook";
	private static string sm_freeVersionOfGame = "free_version_of_game";
	private static string sm_levelToShowRateMessage = "level_to_show_rate_message";
	private static string sm_counterLevelToShowRateMessage = "counter_level_to_show_rate_message";
	private static string sm_needShowRateMessage = "need_show_rate_message";
	private static string sm_needShowTimeshiftRateMessage = "need_show_timeshift_rate_message";
	private static string sm_needShowFacebookRateMessage = "need_show_facebook_rate_message";
	private static string sm_firstShowRateMessage = "first_show_rate_message";
	private static string sm_counterLaterShowRateMessage = "counter_later_show_rate_message";
	private static string sm_depositRevision = "deposit_revision";
	private static string sm_showFacebookRateMessage = "show_facebook_rate_message";
	private static string sm_winLastButtle = "win_last_buttle";
	private static string sm_needWorkShopScreenDropList = "need_work_shop_screen_dropList";
	private static string sm_showFirstDefeatPlayerMessage = "show_first_defeat_player_message";
	private static string sm_removeAds = "remove_ads";
	private static string sm_localNotificationID = "local_notification_id";
	private static string sm_giftTimers = "fb_gift_timers";
	private static string sm_transactions = "http_transactions";
	private static string sm_userFBFreeGifts = "fb_user_free_gifts";
	private static string sm_tgInvtFrndPrgrsScore = "tg_invt_frnd_prgs_score";
	/// <summary>
	/// These keys are public, unlike most of the others, so code outside this class can address the
	/// same stored values.
	/// </summary>
	public static string sm_fileShopVersion = "file_shop_ver";
	public static string sm_tsOfflineDBVersionVersion = "ts_offline_db_ver";
	public static string sm_serverUrl = "sm_server_url";
	public static string sm_debugMenuSign = "sm_debug_menu_sign";
	public static string sm_fightsCountToShowRateUsFree = "fights_count_show_rate_message_free";	
	private static string s_needShowRateUsSingleForFirstWin = "need_show_rate_us_single_for_first_win";
	private static string sm_alternativeInApp = "alternative_inapp_system";
	private static string sm_askAboutUseAlternativeInApp = "ask_about_use_alternative_inapp_system";
	private static string sm_violenceEnable = "violence_enable";	
	private static string sm_isFirstAppLaunch = "is_first_app_launch";
	private static string sm_thumzapAdvirtesmentShowedCount = "thumzap_advirtesment_showed_count";
	/// <summary>
	/// List keys are prefixes: LoadList and SaveList append the element index, giving keys such as
	/// "thumzap_accrued_transactions0", "thumzap_accrued_transactions1".
	/// </summary>
	private static string sm_thumzapAccruedTransactions = "thumzap_accrued_transactions";
	private static string sm_specificPackAccrued = "sm_specific_packs_purchased";
	private static string sm_isVibrationEnabled = "sm_is_vibration_enabled";
	private static string sm_needShowForPlayerMessageAboutRegister = "sm_need_show_for_player_message_about_register";
	
	/// <summary>
	/// The SerializeField fields are filled from the Unity Inspector, and Save and Load do not
	/// touch them.
	/// </summary>
	[SerializeField]
	private int		m_localNotificationHours = 20;
	[SerializeField]
	private string		m_localNotificationAppName = "local_notification_app_name";
	[SerializeField]
	private string		m_friendInvitationMessage = "friend_invitation_message";
	[SerializeField]
	private string		m_friendInvitationTitle = "friend_invitation_title";	
	[SerializeField]
	private int		m_controlType;
	[SerializeField]
	private int		m_startFreeGifts = 4;
	[SerializeField]
	private int		m_needAskAboutUseAlternativeInApp;
	/// <summary>
	/// Must hold at least one entry for GetLocalNotificationMessage and at least two for
	/// GetLocalNotificationMessageWithoutAch to have an index to pick.
	/// </summary>
	[SerializeField]
	private string[]	m_localNotificationMessages;
	[SerializeField]
	private List<int>	m_itemIdsForLikeFree = new List<int>();
	[SerializeField]
	private List<int>	m_itemIdsForTwitFree = new List<int>();	
	[SerializeField]
	private int		m_trialVersionAvailableLevels = 3;	
	[SerializeField]
	private bool		m_loadScenesFromAssetBundle;
	[SerializeField]
	private bool		m_isViolenceEnable;	
	
	[SerializeField]
	private Color		m_selectionColorFrom = Color.yellow;
	[SerializeField]
	private Color		m_selectionColorTo = Color.white;
	[SerializeField]
	private float		m_selectionBlinkingFrequency = 0.5f;
	[SerializeField]
	private float		m_selectionScale = 1.2f;
	[SerializeField]
	private float		m_selectionScaleKeyboard = 1.05f;

	/// <summary>
	/// Fields from here down without SerializeField keep their initial values until Load or a
	/// setter changes them.
	/// </summary>
	private List<int>	m_itemIdsOpenedFree = new List<int>();
	private int		m_music = 1;
	private int		m_sound = 1;
	private int		m_groupIndex;
	/// <summary>
	/// Not persisted: Load and Reset clear it, so it reports only whether
	/// SetWorkshopAfterRunApplication was called since the last Load.
	/// </summary>
	private int		m_workshopAfterRunApplication;
	private int		m_itemIndexInGroup = -1;
	private int		m_transferDinariusCount;
	private int		m_canGetTransferDinarius;
	private int		m_lastDinariusSum;
	private int		m_likedInFacebook;
	private int		m_needShowSword;
	private int		m_userFBFreeGifts;
	private int		m_tgInvtFrndPrgrsScore;
	private bool		m_firstConnectToInternet = true;
	private bool		m_noAds = true;
	private bool		m_freeVersionOfGame;
	private bool		m_restorePurchased;
	private bool		m_removeAds;
	private bool 		m_alternativeInApp = true;	
	private bool		m_isFirstAppLaunch = true;
	private bool		m_isVibrationEnabled = true;
	private bool		m_moneyBuy;	
	private bool		m_firstConnectToFacebook = true;
	private int		m_levelToShowRateMessage = 5;
	private int		m_counterLevelToShowRateMessage;
	private int		m_counterLaterShowRateMessage;
	private bool		m_needShowRateMessage = true;
	private bool		m_needShowTimeshiftRateMessage;
	private bool		m_needShowFacebookRateMessage = true;
	private bool		m_firstShowRateMessage;
	private bool		m_showFacebookRateMessage;
	/// <summary>
	/// Not persisted: Load sets it to 0, so the fight count that drives the rate-us and like
	/// prompts starts over each time settings are loaded.
	/// </summary>
	private int		m_counterFightsToShowRateUsMessage;
	/// <summary>
	/// Used as a modulus by the free rate-us and like checks, so it must stay nonzero, including
	/// any value Load reads from storage.
	/// </summary>
	private int		m_fightsCountToShowRateUs = 4;
	private bool		m_winLastButtle;
	private bool		m_needWorkShopScreenDropList = true;	
	private bool		m_showFirstDefeatPlayerMessage=true;
	private string		m_uid = string.Empty;
	private string		m_fbToken = string.Empty;
	private string		m_debugMenuSign = string.Empty;
	private	int	m_thumzapAdvirtesmentShowedCount;
	[SerializeField]
	private	int	m_thumzapAdvirtesmentShowCount = 3;
	public int	FileShopVersion { get; set; }
	public int	TSOfflineDBVersion { get; set; }
	/// <summary>
	/// The load animation type and the music position are held in memory only; Save never writes
	/// them.
	/// </summary>
	FrontendManager.AnimationType m_loadType = FrontendManager.AnimationType.Default;
	int m_depositRevision = 1;
	int m_localNotificationID = 0;
	List<int> m_giftTimers = new List<int>();
	List<int> m_transactions = new List<int>();
	float m_curMainThemeTime = 0;
	
	/// <summary>
	/// Packs each int into 4 bytes with BitConverter in the machine's byte order, one after
	/// another; for example, a list of two ints gives an 8-byte array.
	/// </summary>
	private byte[] SerializeObject( List<int> obj )
    {
		if (obj == null) { return null; }
        return obj.SelectMany(BitConverter.GetBytes).ToArray();
    }

	/// <summary>
	/// A null list turns into an empty string, which DeserializeObjectBase64 reads back as null,
	/// and Load then keeps the list it already has.
	/// </summary>
	private String SerializeObjectBase64( List<int> obj )
	{
		if (obj == null) { return string.Empty; }
		return SerializeObject (obj).ToBase64String ();
	}
	    
    /// <summary>
    /// Reads one int from each 4-byte group; buffer.Length / 4 rounds down, so a 10-byte buffer
    /// yields 2 ints and the last 2 bytes are ignored. An empty buffer returns null rather than an
    /// empty list.
    /// </summary>
    private List<int> DeserializeObject(byte[] buffer)
    {
        if (buffer.Length == 0) return null;

        return Enumerable.Range(0, buffer.Length / 4).Select(i => BitConverter.ToInt32(buffer, i * 4)).ToList();
    }
	
	/// <summary>
	/// An empty string short-circuits to null before any Base64 decoding, so Load's null checks
	/// leave the existing list in place.
	/// </summary>
	private List<int> DeserializeObjectBase64( string buffer )
	{
		if (buffer.Length == 0) { return null; }
		return DeserializeObject( buffer.ToBytesFromBase64 () );;
	}
	
	/// <summary>
	/// Builds a comma-separated list of the display names of the items unlocked by a like, putting
	/// ", " only between entries; for ids [3, 7] the result is name3 + ", " + name7. An empty id
	/// list gives an empty string.
	/// </summary>
	public string GetItemsForLikeNames()
	{
		string	names = string.Empty;
		ShopItem	item = null;
		for (int i=0; i<m_itemIdsForLikeFree.Count; i++)
		{
			item = Singleton<ShopManager>.Instance.GetItemById( m_itemIdsForLikeFree[i] );
			names += item.GetName( true );
			if (i+1 != m_itemIdsForLikeFree.Count)
				names += ", ";
		}
		return names;
	}
	
	/// <summary>
	/// Sets the shown count to the limit, so IsNeedShowThumzapPromotion reports false until the
	/// counter is lowered again through ThumzapAdvirtesmentShowedCount.
	/// </summary>
	public void NotShowThumzapPromotionAnymore()
	{
		m_thumzapAdvirtesmentShowedCount = m_thumzapAdvirtesmentShowCount;
	}
	
	#region Load Save
	public void Save( IStorage storage )
	{
		// An iCloud store does not get the uid, Facebook token or server URL; Load skips the same
		// three keys, so these stay on the local store only.
		if (!storage.IsICloud())
		{
			storage.SetString( CurrentSettings.sm_uid, m_uid );
			storage.SetString( CurrentSettings.sm_facebookToken, m_fbToken );
			storage.SetString( CurrentSettings.sm_serverUrl, HTTPServer.Utils.ServerUrl);
		}
		storage.SetInt( CurrentSettings.sm_control_type, m_controlType );
		storage.SetInt( CurrentSettings.sm_music, m_music );
		storage.SetInt( CurrentSettings.sm_sound, m_sound );
		storage.SetInt( CurrentSettings.sm_groupIndex, m_groupIndex );
		storage.SetInt( CurrentSettings.sm_itemIndexInGroup, m_itemIndexInGroup );
		storage.SetInt( CurrentSettings.sm_transferDinariusCount, m_transferDinariusCount );
		storage.SetInt( CurrentSettings.sm_canGetTransferDinarius, m_canGetTransferDinarius );
		storage.SetInt( CurrentSettings.sm_lastDinariusSum, m_lastDinariusSum );
		storage.SetInt( CurrentSettings.sm_likedInFacebook, m_likedInFacebook );
		storage.SetInt( CurrentSettings.sm_needShowSword, m_needShowSword );
		// Booleans are written as 1 for true and 0 for false, and Load compares each value with 1
		// to turn it back into a bool.
		storage.SetInt( CurrentSettings.sm_noAds, (m_noAds == true)?1:0  );
		storage.SetInt( CurrentSettings.sm_noAds2, (NoAds2 == true)?1:0  );
		// ServerNoAds is written only when it has a value, so a null is not stored; Load uses
		// HasKey to tell the two cases apart.
		if (ServerNoAds.HasValue)
		{
			storage.SetInt( CurrentSettings.sm_serverNoAds, ServerNoAds.Value ?1:0 );
		}
		storage.SetInt( CurrentSettings.sm_firstConnectToInternet, (m_firstConnectToInternet == true)?1:0 );
		storage.SetInt( CurrentSettings.sm_firstConnectToFacebook, (m_firstConnectToFacebook == true)?1:0 );
		storage.SetInt( CurrentSettings.sm_freeVersionOfGame, (m_freeVersionOfGame == true)?1:0 );
		storage.SetInt( CurrentSettings.sm_needShowRateMessage, (m_needShowRateMessage == true)?1:0 );
		storage.SetInt( CurrentSettings.sm_needShowTimeshiftRateMessage, (m_needShowTimeshiftRateMessage == true)?1:0 );
		storage.SetInt( CurrentSettings.sm_needShowFacebookRateMessage, (m_needShowFacebookRateMessage == true)?1:0 );
		storage.SetInt( CurrentSettings.sm_firstShowRateMessage, (m_firstShowRateMessage == true)?1:0 );
		storage.SetInt( CurrentSettings.sm_showFacebookRateMessage, (m_showFacebookRateMessage == true)?1:0 );
		storage.SetInt( CurrentSettings.sm_winLastButtle, (m_winLastButtle == true)?1:0 );
		storage.SetInt( CurrentSettings.sm_needWorkShopScreenDropList, (m_needWorkShopScreenDropList == true) ? 1 : 0 );
		storage.SetInt( CurrentSettings.sm_showFirstDefeatPlayerMessage, (m_showFirstDefeatPlayerMessage == true) ? 1 : 0 );
		storage.SetInt( CurrentSettings.sm_removeAds, (m_removeAds == true)?1:0 );
		storage.SetInt( CurrentSettings.sm_localNotificationID, m_localNotificationID );
		storage.SetInt( CurrentSettings.sm_levelToShowRateMessage, m_levelToShowRateMessage );
		storage.SetInt( CurrentSettings.sm_depositRevision, m_depositRevision );
		storage.SetInt( CurrentSettings.sm_counterLevelToShowRateMessage, m_counterLevelToShowRateMessage );
		storage.SetInt( CurrentSettings.sm_counterLaterShowRateMessage, m_counterLaterShowRateMessage );
		storage.SetInt( CurrentSettings.sm_userFBFreeGifts, m_userFBFreeGifts );		
		// Gift timers and HTTP transaction ids are each packed into a single Base64 string under
		// one key, unlike the later lists, which use one key per element.
		storage.SetString( CurrentSettings.sm_giftTimers, SerializeObjectBase64( m_giftTimers ) );
        storage.SetString( CurrentSettings.sm_transactions, SerializeObjectBase64( m_transactions ) );
		storage.SetInt( CurrentSettings.sm_fileShopVersion, FileShopVersion );
		storage.SetInt( CurrentSettings.sm_tsOfflineDBVersionVersion, TSOfflineDBVersion );
		storage.SetString( CurrentSettings.sm_debugMenuSign, m_debugMenuSign );		
		storage.SetInt( CurrentSettings.sm_fightsCountToShowRateUsFree, m_fightsCountToShowRateUs );
		storage.SetInt( CurrentSettings.sm_promptedLoginToFacebook, IsPromptedLoginToFacebook ? 1: 0 );
		storage.SetInt(CurrentSettings.sm_tgInvtFrndPrgrsScore, TgInvtFrndPrgrsScore);
		storage.SetInt(CurrentSettings.s_needShowRateUsSingleForFirstWin, NeedShowRateUsSingleForFirstWin ? 1 : 0);
		storage.SetInt(CurrentSettings.sm_alternativeInApp, m_alternativeInApp ? 1 : 0);
		storage.SetInt(CurrentSettings.sm_askAboutUseAlternativeInApp, m_needAskAboutUseAlternativeInApp);
		storage.SetInt(CurrentSettings.sm_violenceEnable, m_isViolenceEnable ? 1 : 0);
		storage.SetInt(CurrentSettings.sm_isVibrationEnabled, m_isVibrationEnabled ? 1 : 0);
		storage.SetInt(CurrentSettings.sm_isFirstAppLaunch, m_isFirstAppLaunch ? 1 : 0);
		storage.SetInt(CurrentSettings.sm_thumzapAdvirtesmentShowedCount, m_thumzapAdvirtesmentShowedCount);
		// The string list clears the key that follows its last element, and the int list writes
		// only its elements; both are read back by LoadList, which stops at the first missing
		// index.
		SaveList(storage, AccruedThumzapTransactions, sm_thumzapAccruedTransactions);
		SaveList(storage, SpecificPackAccrued, sm_specificPackAccrued);
		storage.SetBool(sm_needShowForPlayerMessageAboutRegister, NeedShowForPlayerMessageAboutRegister);
	}
	
	/// <summary>
	/// Reads every key written by Save. Values missing from storage fall back to the default given
	/// in each call, which mostly matches the field's initial value.
	/// </summary>
	public void Load( IStorage storage )
	{
		// Do not load iCloud'ed settings.
		if (!storage.IsICloud())
		{
			m_uid = storage.GetString (CurrentSettings.sm_uid);
			m_fbToken = storage.GetString( CurrentSettings.sm_facebookToken );
			// The current ServerUrl is passed as the default, so it stays unchanged when nothing
			// has been stored yet.
			HTTPServer.Utils.ServerUrl = storage.GetString( CurrentSettings.sm_serverUrl, HTTPServer.Utils.ServerUrl );
		}
		m_controlType = storage.GetInt( CurrentSettings.sm_control_type );
		m_music = storage.GetInt( CurrentSettings.sm_music, 1 );
		m_sound = storage.GetInt( CurrentSettings.sm_sound, 1 );
		m_groupIndex = storage.GetInt( CurrentSettings.sm_groupIndex );
		m_itemIndexInGroup = storage.GetInt( CurrentSettings.sm_itemIndexInGroup );
		m_transferDinariusCount = storage.GetInt( CurrentSettings.sm_transferDinariusCount );
		m_canGetTransferDinarius = storage.GetInt( CurrentSettings.sm_canGetTransferDinarius );
		m_lastDinariusSum = storage.GetInt( CurrentSettings.sm_lastDinariusSum );
        // A missing or empty string decodes to null, and then the in-memory gift timers and
        // transactions are kept rather than replaced.
        List<int> deserializedList = DeserializeObjectBase64( storage.GetString( CurrentSettings.sm_giftTimers ) );
        if (deserializedList != null) m_giftTimers = deserializedList;
	    deserializedList = DeserializeObjectBase64( storage.GetString( CurrentSettings.sm_transactions ) );
        if (deserializedList != null) m_transactions = deserializedList;
		// Uses the current value as the default, so a missing key keeps whatever was set before
		// Load ran.
		m_userFBFreeGifts = storage.GetInt( CurrentSettings.sm_userFBFreeGifts, m_userFBFreeGifts );
		m_likedInFacebook = storage.GetInt( CurrentSettings.sm_likedInFacebook );
		m_needShowSword = storage.GetInt( CurrentSettings.sm_needShowSword );
		// These session-only values are cleared on every load and are never read from storage.
		m_workshopAfterRunApplication = 0;
		m_noAds = (storage.GetInt( CurrentSettings.sm_noAds, 1 ) == 1)?true:false;
		NoAds2 = (storage.GetInt(CurrentSettings.sm_noAds2, 0) == 1);
		// ServerNoAds is assigned only when the key exists; without it the property keeps its
		// previous value, which is null after construction.
		if (storage.HasKey(CurrentSettings.sm_serverNoAds))
		{
			ServerNoAds = (storage.GetInt(CurrentSettings.sm_serverNoAds, 0) == 1);
		}
		m_needShowRateMessage = (storage.GetInt(CurrentSettings.sm_needShowRateMessage, 1) == 1) ? true : false;
		m_needShowTimeshiftRateMessage = (storage.GetInt(CurrentSettings.sm_needShowTimeshiftRateMessage, 0) == 1) ? true : false;
		m_needShowFacebookRateMessage = (storage.GetInt(CurrentSettings.sm_needShowFacebookRateMessage, 1) == 1) ? true : false;
		m_firstShowRateMessage = (storage.GetInt(CurrentSettings.sm_firstShowRateMessage, 0) == 1) ? true : false;
		m_firstConnectToInternet = (storage.GetInt( CurrentSettings.sm_firstConnectToInternet, 1 ) == 1)?true:false;
		m_firstConnectToFacebook = (storage.GetInt( CurrentSettings.sm_firstConnectToFacebook, 1 ) == 1) ? true : false;
		m_freeVersionOfGame = (storage.GetInt( CurrentSettings.sm_freeVersionOfGame, 0 )==1)?true:false;
		m_showFacebookRateMessage = (storage.GetInt( CurrentSettings.sm_showFacebookRateMessage, 0 )==1)?true:false;
		m_winLastButtle = (storage.GetInt(CurrentSettings.sm_winLastButtle, 0)==1) ? true : false;
		m_needWorkShopScreenDropList = (storage.GetInt(CurrentSettings.sm_needWorkShopScreenDropList, 1) == 1) ? true : false;
		m_showFirstDefeatPlayerMessage = (storage.GetInt(CurrentSettings.sm_showFirstDefeatPlayerMessage, 1) == 1) ? true : false;
		m_removeAds = (storage.GetInt( CurrentSettings.sm_removeAds, 0 ) == 1)?true:false;
		m_localNotificationID = storage.GetInt( CurrentSettings.sm_localNotificationID );
		m_levelToShowRateMessage = storage.GetInt( CurrentSettings.sm_levelToShowRateMessage, 5 );
		m_counterLevelToShowRateMessage = storage.GetInt( CurrentSettings.sm_counterLevelToShowRateMessage, 0 );
		m_counterLaterShowRateMessage = storage.GetInt( CurrentSettings.sm_counterLaterShowRateMessage, 0 );
		m_depositRevision = storage.GetInt( CurrentSettings.sm_depositRevision, 1 );
		FileShopVersion = storage.GetInt( CurrentSettings.sm_fileShopVersion, -1 );
		TSOfflineDBVersion = storage.GetInt( CurrentSettings.sm_tsOfflineDBVersionVersion, -1 );
		m_debugMenuSign = storage.GetString( CurrentSettings.sm_debugMenuSign );		
		m_counterFightsToShowRateUsMessage = 0;
		m_fightsCountToShowRateUs = storage.GetInt( CurrentSettings.sm_fightsCountToShowRateUsFree, 4);
		IsPromptedLoginToFacebook = storage.GetInt( CurrentSettings.sm_promptedLoginToFacebook, 0) == 1;;
		TgInvtFrndPrgrsScore = storage.GetInt( CurrentSettings.sm_tgInvtFrndPrgrsScore, 0);
		NeedShowRateUsSingleForFirstWin = storage.GetInt(CurrentSettings.s_needShowRateUsSingleForFirstWin, 1) == 1;
		m_alternativeInApp = storage.GetInt(CurrentSettings.sm_alternativeInApp, 0) == 1;
		m_needAskAboutUseAlternativeInApp = storage.GetInt(CurrentSettings.sm_askAboutUseAlternativeInApp, 0);
		// The stored violence flag is read back with DefaultValueViolence as its fallback,
		// converted to the 1/0 int form used in storage.
		int	defaultValueViolence = DefaultValueViolence?1:0;
		m_isViolenceEnable = (storage.GetInt( CurrentSettings.sm_violenceEnable, defaultValueViolence ) == 1)?true:false;	
		// Writes the field directly rather than through IsVibrationEnabled, so
		// JoystickInputController is not told about the loaded value here.
		m_isVibrationEnabled = (storage.GetInt( CurrentSettings.sm_isVibrationEnabled, 1 ) == 1)?true:false;
		m_isFirstAppLaunch = (storage.GetInt( CurrentSettings.sm_isFirstAppLaunch, 1) == 1)?true:false;
		m_thumzapAdvirtesmentShowedCount = storage.GetInt(CurrentSettings.sm_thumzapAdvirtesmentShowedCount, 0);
		// LoadList clears these lists and refills them in place, so other holders of the same list
		// objects see the loaded contents.
		LoadList(storage, AccruedThumzapTransactions, sm_thumzapAccruedTransactions);
		LoadList(storage, SpecificPackAccrued, sm_specificPackAccrued);
		NeedShowForPlayerMessageAboutRegister = storage.GetBool(sm_needShowForPlayerMessageAboutRegister, true);
	}
	
	/// <summary>
	/// Returns only the control, workshop-selection, rate-message, in-app, violence, first-launch
	/// and vibration settings to their defaults. Identity, ads, purchase lists, versions and gift
	/// data are left as they are, and nothing is written to storage until Save is called.
	/// </summary>
	public void Reset()
	{
		m_controlType = 0;
		m_groupIndex = 0;
		m_workshopAfterRunApplication = 0;
		m_itemIndexInGroup = -1;

		m_counterLevelToShowRateMessage = 0;
		m_counterLaterShowRateMessage = 0;

		m_needShowRateMessage = true;
		m_needShowTimeshiftRateMessage = false;
		m_needShowFacebookRateMessage = true;
		m_firstShowRateMessage = false;
		m_showFirstDefeatPlayerMessage = true;
		m_alternativeInApp = true;
		m_needAskAboutUseAlternativeInApp = 0;
		m_isViolenceEnable = DefaultValueViolence;
		m_isFirstAppLaunch = true;
		m_isVibrationEnabled = true;
	}
	
	/// <summary>
	/// Reads forKey0, forKey1, and so on until the first index with no key; a gap at index k drops
	/// every element after it.
	/// </summary>
	protected void LoadList( IStorage storage, List<int> list, string forKey )
	{
		int	index = 0;
		list.Clear();
		while ( storage.HasKey(forKey+index) )
		{
			list.Add( storage.GetInt(forKey+index) );
			index++;
		}
	}
	
	/// <summary>
	/// Writes each element under forKey plus its index, starting at 0.
	/// </summary>
	protected void SaveList( IStorage storage, List<int> list, string forKey )
	{
		for (int i=0; i<list.Count; i++)
		{
			storage.SetInt( forKey+i, list[i] );
		}
	}
	
	protected void LoadList( IStorage storage, List<string> list, string forKey )
	{
		int	index = 0;
		list.Clear();
		while ( storage.HasKey(forKey+index) )
		{
			list.Add( storage.GetString(forKey+index) );
			index++;
		}
	}
	
	/// <summary>
	/// After writing the elements, deletes the key one past the last index so that LoadList stops
	/// there; with 3 items it writes key0 to key2 and removes key3.
	/// </summary>
	protected void SaveList( IStorage storage, List<string> list, string forKey )
	{
		int	i = 0;
		for (i=0; i<list.Count; i++)
		{
			storage.SetString( forKey+i, list[i] );
		}
		storage.DeleteKey( forKey+i );
	}
	#endregion
	
	/// <summary>
	/// Returns true when the item is in either the like or the tweet unlock list and has not yet
	/// been added to m_itemIdsOpenedFree. Items in neither list are never locked. Despite its name,
	/// isOpened holds true when the item is still locked.
	/// </summary>
	public bool	IsLocked( int itemId )
	{
		if (m_itemIdsForLikeFree.Contains(itemId) || m_itemIdsForTwitFree.Contains(itemId))
		{
			bool isOpened = true;
			isOpened = !m_itemIdsOpenedFree.Contains( itemId );
			return isOpened;
		}
		return false;
	}
	
	public bool	IsFacebookLocked( int itemId )
	{
		return m_itemIdsForLikeFree.Contains( itemId );
	}
	
	public bool	IsTwittLocked( int itemId )
	{
		return m_itemIdsForTwitFree.Contains( itemId );
	}
	
	/// <summary>
	/// Adds to the in-memory list only; the timers reach storage on the next Save.
	/// </summary>
	public void AddGiftTimer(int time)
	{
		m_giftTimers.Add(time);
	}

	/// <summary>
	/// Stores the given list object itself, so later changes made by the caller show up here and in
	/// the next Save.
	/// </summary>
	public void SetGiftTimers(List<int> giftTimers)
	{
		m_giftTimers = giftTimers;
	}

	public void AddHTTPTransaction(int transactionID)
	{
		m_transactions.Add(transactionID);
	}

	/// <summary>
	/// Like SetGiftTimers, this keeps the caller's list object and does not copy it.
	/// </summary>
	public void SetHTTPTransactions(List<int> transactions)
	{
		m_transactions = transactions;
	}
	
	/// <summary>
	/// Stores 1 for left-handed and 0 otherwise; IsLeftHanded checks for exactly 1.
	/// </summary>
	public void SetControlType( bool leftHanded )
	{
		m_controlType = 0;
		if (leftHanded)
			m_controlType = 1;
	}

	public void	SetUserFBFreeGifts( int val )
	{
		m_userFBFreeGifts = val;
	}
	
	public void SetGroupIndex( int index )
	{
		m_groupIndex = index;
	}
	
	public void SetItemIndexInGroup( int index )
	{
		m_itemIndexInGroup = index;
	}
	
	public void SetTransferDinarius( int count )
	{
		m_transferDinariusCount = count;
	}
	
	public void SetCanTransferDinarius( int can )
	{
		m_canGetTransferDinarius = can;
	}
	
	public void SetLastDinariusSum( int sum )
	{
		m_lastDinariusSum = sum;
	}
	
	/// <summary>
	/// Inverted encoding: showing the sword stores 0 and hiding it stores 1.
	/// </summary>
	public void SetShowSword( bool show )
	{
		m_needShowSword = (show) ? 0 : 1;
	}
	
	public void SetWorkshopAfterRunApplication()
	{
		m_workshopAfterRunApplication = 1;
	}

	public bool IsLeftHanded()
	{
		return (m_controlType == 1)?true:false;
	}
	
	public void SetLickedInFacebook( int like )
	{
		m_likedInFacebook = like;
	}
	
	public void SetTwittInTwitter( int isTwitted )
	{
		
	}
	
	/// <summary>
	/// Music and sound are kept as 1/0 ints; IsMusicOn and IsSoundOn treat only 1 as on.
	/// </summary>
	public void SetMusic( bool on )
	{
		m_music = 1 ;
		if (!on)
			m_music = 0;
	}
	
	/// <summary>
	/// Passes the uid to ParseHelper first, even when it is empty. For a non-empty uid that differs
	/// from the stored one, it clears the player's avatar path, marks its SNID as not ready and
	/// sets the new uid on it. When the profile has a non-negative player id and a token, it also
	/// sends the uid to the server with a callback that ignores the result.
	/// </summary>
	public void SetUID( string uid )
	{
		SingletonGameObject<ParseHelper>.Instance.SetUID(uid);
		if (uid != string.Empty)
		{
			OnlineSettings profile	= SingletonGameObject<Profile>.Instance.GetOnlineSetting();
			// This compares against the previous uid, which is why m_uid is assigned only at the
			// end of the method.
			if (uid != m_uid)
			{
				StreamAvatar avatar	= SingletonGameObject<AvatarManager>.Instance.GetAvatar(profile.PlayerId);
				if (avatar != null)
				{
					avatar.AvatarPath = string.Empty;
					avatar.SNIDReady = false;
					avatar.SNid = uid;
				}
			}
			// Both a valid player id and a non-empty token are needed before the social network
			// info is sent.
			if (profile.PlayerId >= 0 && profile.PlayerToken.Length>0)
			{
				HTTPServer.Authentication.SendSocialNetworkInfo(profile.PlayerId, profile.PlayerToken, uid, (bool res) => { });
			}
		}
		m_uid = uid;
	}
	
	public void SetFBToken( string token )
	{
		m_fbToken = token;
	}

	public bool	IsMusicOn()
	{
		return (m_music == 1)?true:false;
	}
	
	public void SetSound( bool on )
	{
		m_sound = 1 ;
		if (!on)
			m_sound = 0;
	}
	
	public void SetNoAds( bool val )
	{
		m_noAds = val;
	}

	public void SetCounterLaterShowRateMessage( int val )
	{
		m_counterLaterShowRateMessage = val;
	}

	public void	SetShowFacebookRateMessage( bool val )
	{
		m_showFacebookRateMessage = val;
	}
	
	public void	SetNeedShowRateMessage( bool val )
	{
		m_needShowRateMessage = val;
	}
	
	public void 	SetNeedShowTimeshiftRateMessage( bool val )
	{
		m_needShowTimeshiftRateMessage = val;
	}
	
	public void 	SetNeedShowFacebookRateMessage( bool val )
	{
		m_needShowFacebookRateMessage = val;
	}
	
	public void	SetFirstConnectToInternet( bool val )
	{
		m_firstConnectToInternet = val;
	}

	public void	SetFirstConnectToFacebook( bool val )
	{
		m_firstConnectToFacebook = val;
	}
	
	public void	SetFirstShowRateMessage( bool val )
	{
		m_firstShowRateMessage = val;
	}

	public void	SetFreeGame( bool val )
	{
		m_freeVersionOfGame = val;
	}

	public void SetWinLastButtle( bool val )
	{
		m_winLastButtle = val;
	}
	
	public void	SetNeedWorkShopScreenDropList( bool val)
	{
		m_needWorkShopScreenDropList = val;
	}

	public void	SetShowFirstDefeatPlayerMessage( bool val)
	{
		m_showFirstDefeatPlayerMessage = val;
	}

	public void SetRemoveAds( bool val )
	{
		m_removeAds = val;
	}
	
	public void SetDebugMenuSign( string val )
	{
		m_debugMenuSign = val;
	}
	
	public void SetLocalNotificationHours( int val )
	{
		m_localNotificationHours = val;
	}
	
	public void SetLocalNotificationID(int val)
	{
		m_localNotificationID = val;
	}

	public void SetMoneyBuy( bool val )
	{
		m_moneyBuy = val;
	}

	public void SetRestorePurchased( bool val )
	{
		m_restorePurchased = val;
	}

	public void SetCounterLevelToShowRateMessage( int val)
	{
		m_counterLevelToShowRateMessage = val;
	}
	
	public void SetCounterFightsToShowRateMessageFree( int val)
	{
		m_counterFightsToShowRateUsMessage = val;
	}

	public	void	SetDepositRevision( int val )
	{
		m_depositRevision = val;
	}
	
	/// <summary>
	/// Static, so it is shared by every CurrentSettings instance.
	/// </summary>
	private static Action<bool> sm_resultHandler = null;

	public bool	IsSoundOn()
	{
		return (m_sound == 1)?true:false;
	}
	
	/// <summary>
	/// True when the stored flag is 0, matching the inverted encoding that SetShowSword writes.
	/// </summary>
	public bool NeedShowSword()
	{
		return (m_needShowSword == 0) ? true : false;
	}
	
	public void	SetLoadType( FrontendManager.AnimationType loadType )
	{
		m_loadType = loadType;
	}

	public FrontendManager.AnimationType GetLoadType()
	{
		return m_loadType;
	}
	
	public float GetCurMainThemeTime()
	{
		return	m_curMainThemeTime;
	}
	
	public void SetCurMainThemeTime( float t )
	{
		m_curMainThemeTime = t;
	}

	public int	GetGroupIndex()
	{
		return m_groupIndex;
	}
	
	public int	GetItemIndexInGroup()
	{
		return m_itemIndexInGroup;
	}
	
	public int GetCanGetTransferDinarius()
	{
		return m_canGetTransferDinarius;
	}
	
	public int GetTransferDinariusCount()
	{
		return m_transferDinariusCount;
	}
	
	public int GetLastDinariusSum()
	{
		return m_lastDinariusSum;
	}
	
	public int GetLikedInFacebook()
	{
		return m_likedInFacebook;
	}
	
	/// <summary>
	/// Any nonzero value counts as true; only SetWorkshopAfterRunApplication sets it, and Load and
	/// Reset clear it.
	/// </summary>
	public bool GetWorkshopAfterRunApplication()
	{
		return (m_workshopAfterRunApplication == 0)?false:true;
	}

	public string GetUID()
	{
		return m_uid;
	}
	
	public string GetFBToken()
	{
		return m_fbToken;
	}
	
	public bool GetNoAds()
	{
		return m_noAds;
	}

	public bool GetFirstConnectToInternet()
	{
		return m_firstConnectToInternet;
	}	

	public bool GetFirstConnectToFacebook()
	{
		return m_firstConnectToFacebook;
	}	

	public bool GetFirstShowRateMessage()
	{
		return m_firstShowRateMessage;
	}	
	
	public bool GetFreeGame()
	{
		return m_freeVersionOfGame;
	}
	
	public int GetLevelToShowRateMessage()
	{
		return m_levelToShowRateMessage;
	}
	
	public int GetCounterLevelToShowRateMessage()
	{
		return m_counterLevelToShowRateMessage;
	}
	
	public int	GetDepositRevision()
	{
		return m_depositRevision;
	}

	public bool GetNeedShowRateMessage()
	{
		return m_needShowRateMessage;
	}

	public bool GetNeedShowTimeshiftRateMessage()
	{
		return m_needShowTimeshiftRateMessage;
	}
	
	public bool	 GetNeedShowFacebookRateMessage()
	{
			return m_needShowFacebookRateMessage;
	}

	public bool	GetShowFacebookRateMessage()
	{
		return m_showFacebookRateMessage;
	}
	
	/// <summary>
	/// The three-button layout is used once the "later" counter reaches 2; for example, counts 0
	/// and 1 give false and 2 or more give true.
	/// </summary>
	public bool	GetShowThreeButtonsRateMessage()
	{
		return m_counterLaterShowRateMessage >= 2;
	}
	
	public int	GetCounterLaterShowRateMessage()
	{
		return m_counterLaterShowRateMessage;
	}

	public bool GetWinLastButtle()
	{
		return m_winLastButtle;
	}
	
	public bool	GetNeedWorkShopScreenDropList()
	{
		return m_needWorkShopScreenDropList;
	}
	
	public bool	 GetShowFirstDefeatPlayerMessage()
	{
		return m_showFirstDefeatPlayerMessage;
	}

	public bool	GetRestorePurchased()
	{
		return m_restorePurchased;
	}
	
	public bool	GetMoneyBuy()
	{
		return m_moneyBuy;
	}
	
	public bool GetRemoveAds()
	{
		return m_removeAds;
	}

	public string	GetDebugMenuSign()
	{
		return m_debugMenuSign;
	}
	
	public int GetLocalNotificationHours()
	{
		return m_localNotificationHours;
	}
	
	public int	GetLocalNotificationID()
	{
		return m_localNotificationID;
	}
	
	/// <summary>
	/// Random.Range with int arguments excludes the upper bound, so any index of the array can be
	/// picked before the message is translated.
	/// </summary>
	public string	GetLocalNotificationMessage()
	{
		return m_localNotificationMessages[UnityEngine.Random.Range(0, m_localNotificationMessages.Length)].Translate();
	}
	
	/// <summary>
	/// Passing Length-1 as the exclusive upper bound means the last entry is never picked; with 4
	/// messages, only indices 0 to 2 are possible.
	/// </summary>
	public string	GetLocalNotificationMessageWithoutAch()
	{
		return m_localNotificationMessages[UnityEngine.Random.Range(0, m_localNotificationMessages.Length-1)].Translate();
	}

	public string	GetLocalNotificationAppName()
	{
		return m_localNotificationAppName.Translate();
	}

	public string GetFriendInvitationMessage()
	{
		return m_friendInvitationMessage;
	}

	public string GetFriendInvitationTitle()
	{
		return m_friendInvitationTitle;
	}

	public int	GetStartFreeGifts()
	{
		return m_startFreeGifts;
	}
	
	public List<int> GetGiftTimers()
	{
		return m_giftTimers;
	}

	public List<int> GetHTTPTransactions()
	{
		return m_transactions;
	}
	
	public int GetUserFBFreeGiftsCount()
	{
		return m_userFBFreeGifts;
	}
	
	public int GetCounterFightsToShowRateMessageFree()
	{
		return m_counterFightsToShowRateUsMessage;
	}
	
	public bool IsPromptedLoginToFacebook
	{
		get;
		set;
	}

	public int TgInvtFrndPrgrsScore
	{
		get { return m_tgInvtFrndPrgrsScore; }
		set { m_tgInvtFrndPrgrsScore = value; }
	}

	public bool NeedShowRateUsSingleForFirstWin
	{
		get;
		set;
	}

	public Color	GetSelectionColorFrom()
	{
		return m_selectionColorFrom;
	}
	
	/// <summary>
	/// Mouse-and-keyboard input gets m_selectionScale, and every other input type reported by
	/// CursorController gets m_selectionScaleKeyboard.
	/// </summary>
	public float	GetSelectionScale()
	{
		if (SingletonGameObject<CursorController>.Instance.LastInputType == CursorController.InputType.MouseKeyboard)
			return	m_selectionScale;
		return m_selectionScaleKeyboard;
	}
	
	public Color	GetSelectionColorTo()
	{
		return	m_selectionColorTo;
	}
	
	public int TrialVersionAvailableLevels
	{
		get { return m_trialVersionAvailableLevels; }
	}
	
	public float	GetSelectionBlinkingFrequency()
	{
		return	m_selectionBlinkingFrequency;
	}
	
	public bool	LoadScenesFromAssetBundle
	{
		get { return m_loadScenesFromAssetBundle; }
		set { m_loadScenesFromAssetBundle = value; }
	}

	public bool	GetAlternativeInApp
	{
		get { return m_alternativeInApp; }
		set { m_alternativeInApp = value; }
	}
	
	/// <summary>
	/// The getter reads true while the stored counter is below 1. Any assignment, whatever its
	/// value, raises the counter from 0 to 1 and no further, so asking happens once and Save
	/// persists that it has happened. Reset sets the counter back to 0.
	/// </summary>
	public bool	AskAboutUseAlternativeInApp
	{
		get { return m_needAskAboutUseAlternativeInApp<1; }
		set {	if( m_needAskAboutUseAlternativeInApp<1 ) m_needAskAboutUseAlternativeInApp++;	}
	}
	
	public bool	IsViolenceEnable
	{
		get	{	return true;	}
	}
	
	/// <summary>
	/// The setter returns early when the value does not change, so JoystickInputController is
	/// called only when vibration actually switches on or off.
	/// </summary>
	public bool	IsVibrationEnabled
	{
		get	{	return m_isVibrationEnabled;	}
		set	{		
				if( m_isVibrationEnabled == value )	return;				
				m_isVibrationEnabled = value;
				SingletonGameObject<JoystickInputController>.Instance.SetVibrationEnabled( m_isVibrationEnabled );
		}
	}
	
	public bool	IsFirstAppLaunch
	{
		get	{	return m_isFirstAppLaunch;	}
		set	{	m_isFirstAppLaunch = value;	}
	}
	
	private bool	DefaultValueViolence
	{
		get	{	return true;	}
	}

	/// <summary>
	/// True when the session fight counter leaves remainder 2 when divided by the fight interval
	/// and the player has chosen "later" fewer than 3 times. With the default interval of 4, this
	/// fires at fights 2, 6, 10 and so on.
	/// </summary>
	public bool IsNeedShowRateUsMessageFree()
	{
		if (m_counterFightsToShowRateUsMessage % m_fightsCountToShowRateUs == 2
			&& m_counterLaterShowRateMessage < 3
			)
			return true;
		return false;
	}
	
	/// <summary>
	/// True on every nonzero multiple of the fight interval; with an interval of 4 that is fights
	/// 4, 8, 12, so it alternates with the rate-us check above at a distance of two fights. A
	/// counter of 0 is excluded explicitly, since 0 % n is 0.
	/// </summary>
	public bool IsNeedShowLikeFacebookFree()
	{
		return (m_counterFightsToShowRateUsMessage > 0 && m_counterFightsToShowRateUsMessage % m_fightsCountToShowRateUs == 0);
	}
	
	/// <summary>
	/// The promotion is shown while the shown count is below the limit and the pack list does not
	/// contain the id 0.
	/// </summary>
	public bool IsNeedShowThumzapPromotion
	{
		get {return (m_thumzapAdvirtesmentShowedCount < m_thumzapAdvirtesmentShowCount) && !SpecificPackAccrued.Contains(0);}
	}
	
	public int ThumzapAdvirtesmentShowedCount
	{
		get {return m_thumzapAdvirtesmentShowedCount;}
		set {m_thumzapAdvirtesmentShowedCount = value;}
	}
	
	/// <summary>
	/// The setters are private, so these lists are created once in the constructor and only their
	/// contents change after that, through LoadList and by callers.
	/// </summary>
	public List<string> AccruedThumzapTransactions{get; private set;}
	public List<int> SpecificPackAccrued{get; private set;}
	public bool NeedShowFirstLevelUpPlayer{get; set;}
	public bool NeedShowForPlayerMessageAboutRegister{get; set;}
	public bool NoAds2{get; set;}
	public bool? ServerNoAds{get; set;}
}
