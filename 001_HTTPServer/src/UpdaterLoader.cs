/*
 * Runs a startup update sequence as numbered steps: get the server URL, ping the server, download
 * shop, offline database, money, experience, promotion and advertisement data in one request, then
 * register and log in a player who has no stored id. Each step starts a coroutine. Its callback
 * either calls CheckingUpdatePart directly or raises EventEndOfUpdatePart, which Init wires to
 * UpdateNextPart to advance the step counter. Failed answers raise EventNeedReUpdatePart, which
 * retries the current step until a shared time budget runs out and then moves on. Results go to
 * BinaryStorage or static fields, CompleteUpdate saves storage once the counter passes the last
 * step, and Tick reports completion.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UpdaterLoader : MonoBehaviour {
	/// <summary>
	/// Raised with a progress share in percent and a flag. Only a true flag moves to the next step,
	/// while false carries download progress alone. The shares raised here add up to 100: 5 at the
	/// end of the download, up to 94 from its progress, and 1 from registration or login.
	/// </summary>
	public Action<int, bool> EventEndOfUpdatePart;
	public Action EventUpdateComplite;
	/// <summary>
	/// Raised with the share of the current step when a server answer comes back as an answer
	/// error; ReUpdateCurrentPart decides whether to retry.
	/// </summary>
	public Action<int> EventNeedReUpdatePart;

	private BinaryStorage m_binaryStorage;
	/// <summary>
	/// Static fields are shared by every instance and outlive this component, so other code can
	/// read the loaded advertisement, promotions and versions after the run.
	/// </summary>
	private static AdvertisementDesc sm_loadedAdvertisement;
	private static string sm_avatarPath;

	/// <summary>
	/// Index of the current step. It starts at -1 so the first CheckingUpdatePart(true) call moves
	/// it to 0, the server URL step.
	/// </summary>
	private int m_updatePartNumber = -1;

	/// <summary>
	/// Seconds spent on failed attempts, summed over the whole run and compared against
	/// m_maxTotalUnconnectTime.
	/// </summary>
	private float m_totalUnconnectionTime;
	/// <summary>
	/// Time.time when the current step was first started; retries leave it unchanged.
	/// </summary>
	private float m_startUpdatePartTime;

	/// <summary>
	/// Retry budget in seconds, measured against Time.time.
	/// </summary>
	private readonly int m_maxTotalUnconnectTime = 5;
	
	/// <summary>
	/// Last download progress value, kept so each progress callback reports only the increase.
	/// </summary>
	private float m_prevUpdaterLoaderProgress;
	private bool m_isUpdateComplete;
	private bool m_isPaused;
	private bool m_isUpdateStarted;

	private static List<PromotionDesc> sm_listOfPromotions = new List<PromotionDesc>();
	/// <summary>
	/// Each version stays -1 until CheckingUpdates reads the stored value that is sent with the
	/// step 2 request.
	/// </summary>
	private static int sm_moneyBalanceVersion = -1;
	private static int sm_expirianceBalanceVersion = -1;
	private static int sm_fileShopVersion = -1;
	private static int sm_TSOfflineDBVersion = -1;
	private static Texture2D sm_Avatar = null;

    [System.Diagnostics.Conditional("DEBUG_UPDATER_LOADER")]
	public void Log(string msg) {
	}

	/// <summary>
	/// Must be called once before the sequence starts. It wires both events to this object's
	/// handlers, which CompleteUpdate later removes, and then begins the first step.
	/// </summary>
	public void Init()
    {
        EventEndOfUpdatePart += UpdateNextPart;
        EventNeedReUpdatePart += ReUpdateCurrentPart;
		CheckingUpdates();
	}

	/// <summary>
	/// Unity calls this when the app is paused or resumed. Pausing stops the running request
	/// coroutine, so resuming restarts the current step with isNextPart false, keeping its number
	/// and start time. Nothing happens before CheckingUpdates or after Tick has reported
	/// completion, since both leave IsUpdateStarted false.
	/// </summary>
	void OnApplicationPause(bool isPause)
    {
		if(!IsUpdateStarted)
            return;

		m_isPaused = isPause;
        if (!m_isPaused && !m_isUpdateComplete) {
			CheckingUpdatePart(false);
		} else {
			StopAllCoroutines();
		}
	}

	/// <summary>
	/// Progress-only events with nextPart false are ignored here; only finished steps advance the
	/// counter.
	/// </summary>
	private void UpdateNextPart(int percent, bool nextPart)
    {
        if (nextPart) {
            CheckingUpdatePart(true);
		}
	}

	/// <summary>
	/// Adds the time since the step first started to the running total, so each retry of one step
	/// counts its whole elapsed time again. Example: a step starts at t=10 and fails at 11 (total
	/// 1), again at 12.5 (total 3.5) and at 13.5 (total 7). The third failure reaches the 5 second
	/// budget, so the step is reported finished and the next one begins.
	/// </summary>
	private void ReUpdateCurrentPart(int partPercents)
    {
		float totalReUpdateTime = Time.time - m_startUpdatePartTime;
		m_totalUnconnectionTime += totalReUpdateTime;

        if (m_totalUnconnectionTime < m_maxTotalUnconnectTime) {
            CheckingUpdatePart(false);
		} else {
			EventEndOfUpdatePart.SafeInvoke(partPercents, true);
        }
	}

	/// <summary>
	/// Without available storage or network reachability the run is marked complete at once, and
	/// Tick reports it on its next call without any request. Otherwise the stored versions are
	/// cached for step 2 and step 0 begins.
	/// </summary>
	public void CheckingUpdates()
    {
		m_isUpdateStarted = true;
        if(Singleton<BinaryStorage>.Instance.IsAvailable() &&
           Application.internetReachability != NetworkReachability.NotReachable) {
			m_binaryStorage = Singleton<BinaryStorage>.Instance;
			sm_fileShopVersion = m_binaryStorage.GetInt(CurrentSettings.sm_fileShopVersion);
			sm_TSOfflineDBVersion = m_binaryStorage.GetInt(CurrentSettings.sm_tsOfflineDBVersionVersion);
			sm_expirianceBalanceVersion = m_binaryStorage.GetInt(Experience.sm_exp_balance_version);
			sm_moneyBalanceVersion = m_binaryStorage.GetInt(Money.sm_money_balance_version);
			CheckingUpdatePart(true);
		} else {
			m_isUpdateComplete = true;
		}
	}

	/// <summary>
	/// Starts the request for m_updatePartNumber. A true isNextPart advances the counter and
	/// restarts the step timer; false repeats the current step. While paused nothing starts. Any
	/// number past 3 finishes the run.
	/// </summary>
	private void CheckingUpdatePart(bool isNextPart)
    {
		if(m_isPaused)
            return;

		if(isNextPart) {
			m_updatePartNumber++;
			m_startUpdatePartTime = Time.time;
		}

		switch(m_updatePartNumber) {
		case 0:
			StartCoroutine(HTTPServer.Misc.GetServerUrlAsync(SecurityManager.GetDeviceUniqueIdentifier(), InfoHelper.AdvertisingIdentifier, InfoHelper.VendorId, Application.platform.ToString(), InfoHelper.BundleVersion, OnUpdateSmUrl));
			break;
		case 1:
			StartCoroutine(HTTPServer.Misc.PingServerAsync(5, OnPingingEnd));
			break;
		case 2:
            int mpPlayerId = m_binaryStorage.GetInt(OnlineSettings.sm_mp_player_id, -1);
			string lang = SingletonGameObject<TextManager>.Instance.CurrentLanguage.ToString().ToLower();
			string stores = StoreManager.GetStoreType().ToString();
			string clientVersion = InfoHelper.BundleVersion;
			// The cached local versions go with the request. OnUpdaterLoaderProgress receives
			// download progress and OnUpdaterLoader the result.
			StartCoroutine(HTTPServer.Misc.GetUpdaterLoaderAsync(10f, sm_fileShopVersion, ShopManager.sm_formatFileVersion, sm_moneyBalanceVersion, sm_expirianceBalanceVersion, sm_TSOfflineDBVersion, mpPlayerId, lang, stores, clientVersion, OnUpdaterLoader, OnUpdaterLoaderProgress));
			break;
		case 3:
			TryRegister();
			break;
		default:
			CompleteUpdate();
			return;
		}
	}

	/// <summary>
	/// Saves every change written during the run in one call, then detaches the step handlers so
	/// later events no longer advance this object.
	/// </summary>
	private void CompleteUpdate()
    {
		m_binaryStorage.Save();
		m_isUpdateComplete = true;
        EventEndOfUpdatePart -= UpdateNextPart;
        EventNeedReUpdatePart -= ReUpdateCurrentPart;
		m_updatePartNumber = 0;
	}
	
	public static List<PromotionDesc> PromotionList
	{ 
		get { return sm_listOfPromotions; }
	}

	public static AdvertisementDesc LoadedAdvertisements
	{
		get { return sm_loadedAdvertisement; }
	}
	public bool IsUpdateStarted
	{
		get { return m_isUpdateStarted; }
	}

	public bool isUpdateComleted
	{
		get { return m_isUpdateComplete; }
	}

	/// <summary>
	/// Has to be called regularly, for example from an update loop. Clearing m_isUpdateStarted
	/// stops the condition from matching again, so EventUpdateComplite is raised once per run.
	/// </summary>
	public void Tick()
    {
		if(m_isUpdateComplete && m_isUpdateStarted) {
			EventUpdateComplite.SafeInvoke();
			m_isUpdateStarted = false;
		}
    }

	#region Events

	//Server Url aktualisieren
	private void OnUpdateSmUrl(HTTPServer.Error errorType, string serverUrl)
    {
		// On success the new URL is stored and used. On any failure the last stored URL is used,
		// or the current one when none was stored. An answer error goes through the retry path;
		// every other outcome moves straight to the ping step by calling CheckingUpdatePart
		// directly rather than through the event.
		switch (errorType) {
		case HTTPServer.Error.None:
			m_binaryStorage.SetString(CurrentSettings.sm_serverUrl, serverUrl);
			HTTPServer.Utils.ServerUrl = serverUrl;
			break;
		case HTTPServer.Error.AnswerError:
			HTTPServer.Utils.ServerUrl = m_binaryStorage.GetString(CurrentSettings.sm_serverUrl, HTTPServer.Utils.ServerUrl);
			EventNeedReUpdatePart.SafeInvoke(0);
			return;
		case HTTPServer.Error.ConnectionError:
		case HTTPServer.Error.UnknownError:
		case HTTPServer.Error.NoNewURL:
			HTTPServer.Utils.ServerUrl = m_binaryStorage.GetString(CurrentSettings.sm_serverUrl, HTTPServer.Utils.ServerUrl);
			break;
		default:
			HTTPServer.Utils.ServerUrl = m_binaryStorage.GetString(CurrentSettings.sm_serverUrl, HTTPServer.Utils.ServerUrl);
			Assert.Throw("Undefined answer type: " + errorType);
			break;
		}
        // If storage has become unavailable, the remaining steps are skipped and the run ends.
        if(!m_binaryStorage.IsAvailable()) {
			CompleteUpdate();
			return;
		}
		CheckingUpdatePart(true);
	}

	private void OnPingingEnd(bool isSuccess)
    {
		// Success reports a 0 percent share and moves on to the download step.
		if(isSuccess) {
			EventEndOfUpdatePart.SafeInvoke(0, true);
			return;
		}
		// A failed ping ends the run here without steps 2 and 3.
		CompleteUpdate();
	}

	private void OnUpdaterLoader(HTTPServer.Error errorType, UpdaterLoaderParsingItem result)
    {
		// On success each section is applied on its own and only if its own error is None, so one
		// failed section does not block the others. An answer error retries this step; connection
		// and unknown errors skip the data and move on.
		switch (errorType) {
		case HTTPServer.Error.None:
			UpdateShopDatabase(result.m_shopErr, result.m_shop);
			TimeShiftUpdate(result.m_offlineDBErr, result.m_offlineDBVersion, result.m_offlineDB);
			MoneyUpdatedFromServer(result.m_moneyErr, result.m_money);
			ExpirianceUpdatedFromServer(result.m_expErr, result.m_exp);
			PromotionsListLoaded(result.m_promotionsErr, result.m_promotions);
			AdvertisementUpdated(result.m_advertisementErr, result.m_advertisement);
			break;
		case HTTPServer.Error.AnswerError:
			EventNeedReUpdatePart.SafeInvoke(5);
			return;
		case HTTPServer.Error.ConnectionError:
		case HTTPServer.Error.UnknownError:
			break;
		default:
			Assert.Throw("Undefined answer type: " + errorType);
			break;
		}
		// Reports the 5 percent share and advances to the registration step.
		EventEndOfUpdatePart.SafeInvoke(5, true);
	}

	private void OnUpdaterLoaderProgress(float progress)
    {
		// Reports the increase in progress scaled to 94 percent and truncated to an int. Example:
		// progress moving from 0.25 to 0.5 gives 0.25 * 94 = 23.5, reported as 23.
		EventEndOfUpdatePart.SafeInvoke((int)((progress - m_prevUpdaterLoaderProgress) * 94f), false);
		m_prevUpdaterLoaderProgress = progress;
	}

	private void UpdateShopDatabase(HTTPServer.Error errorType, BalanceShopParsingItem result)
    {
		if(errorType == HTTPServer.Error.None) {

			int oldBalanceVersion = m_binaryStorage.GetInt(CurrentSettings.sm_fileShopVersion);
			// Unlike the other sections, the shop version must strictly increase, so an equal
			// version is reported as well.
			if(result.m_balanceVersion <= oldBalanceVersion) {
				Assert.Throw("New version of the balance money " + result.m_balanceVersion + " must be greater then old version " + oldBalanceVersion);
			}
			try {
                // The JSON is stored encrypted as a save file and replaces the old file at the
                // shop save path.
                byte[] bytes = result.m_balanceJson.ToBytesFromUTF8();
                bytes = IGCryptoUtils.Encrypt(bytes, IGCryptoUtils.DataType.SaveFile);

				using (var streamWriter = System.IO.File.Create(ShopManager.GetSavePath())) {
					streamWriter.Write(bytes, 0, bytes.Length);
				}

				// The version is raised only after the file is written, so an exception leaves the
				// previous version in storage.
				m_binaryStorage.SetInt(CurrentSettings.sm_fileShopVersion, result.m_balanceVersion);
			} catch(Exception ex) {
				Assert.Throw("UpdateShopDatabase. ex: " + ex.ToString());
			}
		}
	}

	private void TimeShiftUpdate(HTTPServer.Error errorType, int version, byte[] db)
    {
		if(errorType == HTTPServer.Error.None) {

			int oldBalanceVersion = m_binaryStorage.GetInt(CurrentSettings.sm_tsOfflineDBVersionVersion);
			// An equal version passes this check.
			if(version < oldBalanceVersion) {
				Assert.Throw("New version of the offline db " + version + " must be greater then old version " + oldBalanceVersion);
			}
			try {

                // The raw database bytes are encrypted and replace the file at the offline
                // database save path; the version is stored only after the write.
                db = IGCryptoUtils.Encrypt(db, IGCryptoUtils.DataType.SaveFile);

				using (var streamWriter = System.IO.File.Create(TimeShiftOfflineDB.GetSavePath())) {
					streamWriter.Write(db, 0, db.Length);
				}

				m_binaryStorage.SetInt(CurrentSettings.sm_tsOfflineDBVersionVersion, version);
			} catch(Exception ex) {
				Assert.Throw("TimeShiftUpdate. ex: " + ex.ToString());
			}
		}
	}

	private void MoneyUpdatedFromServer(HTTPServer.Error errorType, BalanceMoneyParsingItem result)
    {
		if(errorType == HTTPServer.Error.None) {
		
            int oldBalanceVersion = m_binaryStorage.GetInt(Money.sm_money_balance_version);
			// An equal version passes this check, and its values are written again.
			if(result.m_balanceVersion < oldBalanceVersion) {
				Assert.Throw("New version of the balance money " + result.m_balanceVersion + " must be greater then old version " + oldBalanceVersion);
			}
		
			m_binaryStorage.SetInt(Money.sm_money_balance_version, result.m_balanceVersion);
			m_binaryStorage.SetInt(Money.sm_goldBribery, result.m_goldBribery);
            m_binaryStorage.SetInt(Money.sm_rentPrice, result.m_rentPrice);
			m_binaryStorage.SetInt(Money.sm_goldResetSkill, result.m_goldResetSkill);
			m_binaryStorage.SetInt(Money.sm_goldBuySkillPoints, result.m_goldBuySkillPoints);
			// Garlic prices are stored under ten keys, one per area level band, each built from
			// sm_garlicPrices plus a suffix such as "_6to10".
			m_binaryStorage.SetInt(Money.sm_garlicPrices + "_1to5", result.m_garlicPrices.m_garlicCostOnAreaLevel1to5);
			m_binaryStorage.SetInt(Money.sm_garlicPrices + "_6to10", result.m_garlicPrices.m_garlicCostOnAreaLevel6to10);
			m_binaryStorage.SetInt(Money.sm_garlicPrices + "_11to15", result.m_garlicPrices.m_garlicCostOnAreaLevel11to15);
			m_binaryStorage.SetInt(Money.sm_garlicPrices + "_16to20", result.m_garlicPrices.m_garlicCostOnAreaLevel16to20);
			m_binaryStorage.SetInt(Money.sm_garlicPrices + "_21to25", result.m_garlicPrices.m_garlicCostOnAreaLevel21to25);
			m_binaryStorage.SetInt(Money.sm_garlicPrices + "_26to30", result.m_garlicPrices.m_garlicCostOnAreaLevel26to30);
			m_binaryStorage.SetInt(Money.sm_garlicPrices + "_31to35", result.m_garlicPrices.m_garlicCostOnAreaLevel31to35);
			m_binaryStorage.SetInt(Money.sm_garlicPrices + "_36to40", result.m_garlicPrices.m_garlicCostOnAreaLevel36to40);
			m_binaryStorage.SetInt(Money.sm_garlicPrices + "_41to45", result.m_garlicPrices.m_garlicCostOnAreaLevel41to45);
			m_binaryStorage.SetInt(Money.sm_garlicPrices + "_46andMore", result.m_garlicPrices.m_garlicCostOnAreaLevel46andMore);

		}
	}

	private void ExpirianceUpdatedFromServer(HTTPServer.Error errorType, BalanceExperienceParsingItem result)
    {
		if(errorType == HTTPServer.Error.None) {

            int oldBalanceVersion = m_binaryStorage.GetInt(Experience.sm_exp_balance_version);
			if(result.m_balanceVersion < oldBalanceVersion) {
				Assert.Throw("New version of the balance experience " + result.m_balanceVersion + " must be greater then old version " + oldBalanceVersion);
			}

			// Experience settings are stored as floats under their own keys, next to the version.
			m_binaryStorage.SetInt(Experience.sm_exp_balance_version, result.m_balanceVersion);
			m_binaryStorage.SetFloat(Experience.sm_exp_global_exp_coeficient, result.m_globalExpCoeficient);
			m_binaryStorage.SetFloat(Experience.sm_exp_global_money_coeficient, result.m_globalMoneyCoeficient);
			m_binaryStorage.SetFloat(Experience.sm_arena_level_diff_less, result.m_less);
			m_binaryStorage.SetFloat(Experience.sm_arena_level_diff_more_or_equal, result.m_moreOrEqual);
		}
	}

	private void PromotionsListLoaded(HTTPServer.Error errorType, List<PromotionDesc> newPromotions)
    {
		if( errorType == HTTPServer.Error.None ) {
			// Appends to the static list, which nothing here clears, so entries from several
			// successful runs accumulate.
			sm_listOfPromotions.AddRange(newPromotions);
		}
	}

	private void AdvertisementUpdated(HTTPServer.Error errorType, AdvertisementDesc loadedAdvertisement)
    {
		if( errorType == HTTPServer.Error.None ) {
			// Replaces any earlier advertisement; a failed section keeps the previous one.
			sm_loadedAdvertisement = loadedAdvertisement;
		}
	}

	private void OnLoadAvatar(HTTPServer.Error errorType, Texture2D avatar)
    {
		if( errorType != HTTPServer.Error.None ) {
			EventEndOfUpdatePart.SafeInvoke(10, true);
			sm_Avatar = null;
			return;
        }

		sm_Avatar = avatar;
		
		EventEndOfUpdatePart.SafeInvoke(10, true);
	}

	// регистрация и логин
	private void TryRegister()
    {
        // A stored id of 0 or more means the player is already registered, so the step ends with
        // its 1 percent share.
        int mpPlayerId = m_binaryStorage.GetInt(OnlineSettings.sm_mp_player_id, -1);
		if (mpPlayerId < 0) {
			string newPassword = OnlineSettings.GeneratePassword();
            string uid = m_binaryStorage.GetString(CurrentSettings.sm_uid);
			
			// The password is saved before the request because OnRegistered reads it back from
			// storage for the login.
			m_binaryStorage.SetString(OnlineSettings.sm_mp_player_password, newPassword);
			StartCoroutine(HTTPServer.Authentication.RegisterAsync(
							String.Empty, 
							newPassword, 
							SecurityManager.GetDeviceUniqueIdentifier(),
							uid,
							GetSteamId(),
							InfoHelper.AdvertisingIdentifier,
							InfoHelper.VendorId,
							Application.platform.ToString(),
							OnRegistered));
		} else {
			EventEndOfUpdatePart.SafeInvoke(1, true);
		}
	}

	private void OnRegistered(bool isValid, LoginParsingItem res)
    {
		// On success the new id is logged in with the saved password, and OnLogined ends the step.
		if(isValid) {
			m_binaryStorage.SetInt(OnlineSettings.sm_mp_player_id, res.m_id);
			m_binaryStorage.SetString(OnlineSettings.sm_mp_player_region, res.m_region);
			m_binaryStorage.SetInt(OnlineSettings.sm_mp_player_named, res.m_named);
			
			string newPassword = m_binaryStorage.GetString(OnlineSettings.sm_mp_player_password);
            string uid = m_binaryStorage.GetString(CurrentSettings.sm_uid);
			StartCoroutine(HTTPServer.Authentication.LoginByIDAsync(	res.m_id, 
                                                                        newPassword, 
																		SecurityManager.GetDeviceUniqueIdentifier(), 
																		uid,
                                                                        GetSteamId(),
                                                                        InfoHelper.AdvertisingIdentifier,
                                                                        InfoHelper.VendorId,
                                                                        Application.platform.ToString(),
																		OnLogined));
		} else {
			// A failed registration clears the saved password and ends the step. The id stays -1,
			// so a later run tries to register again.
			m_binaryStorage.SetString(OnlineSettings.sm_mp_player_password, string.Empty);
			EventEndOfUpdatePart.SafeInvoke(1, true);
		}
	}

	private void OnLogined(HTTPServer.Error error, LoginParsingItem res)
    {
		// Success stores the profile and session token; failure clears the token. Both end the
		// step, which moves the counter past 3 so CheckingUpdatePart calls CompleteUpdate.
		if(error == HTTPServer.Error.None) {
            
			m_binaryStorage.SetInt(OnlineSettings.sm_mp_player_id, res.m_id);
			m_binaryStorage.SetString(OnlineSettings.sm_mp_player_name, res.m_name);
			m_binaryStorage.SetString(OnlineSettings.sm_mp_player_region, res.m_region);
			m_binaryStorage.SetString(OnlineSettings.sm_mp_player_email, res.m_mail);
			m_binaryStorage.SetString(OnlineSettings.sm_mp_player_token, res.m_token);
			m_binaryStorage.SetInt(OnlineSettings.sm_mp_player_named, res.m_named);

        } else {

            m_binaryStorage.SetString(OnlineSettings.sm_mp_player_token, string.Empty);

        }

		EventEndOfUpdatePart.SafeInvoke(1, true);
	}

	private string GetSteamId()
    {
		return string.Empty;
	}

	#endregion Events
}
