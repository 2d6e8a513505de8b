/*
 * Holds the player's persistent profile as a scene singleton and passes each stored component
 * through one IStorage in a fixed order. Init creates storage on first run, takes promotions and
 * advertisement data from UpdaterLoader, loads the components, then handles any pending launch
 * URL; DeInit and application pause save everything again. A received URL is split into a command
 * and its arguments, which trigger awards, stat collection, a server save download or email
 * confirmation; each of these finishes in an asynchronous HTTPServer callback that shows a message
 * board. Restoring a downloaded save replaces the storage contents, reloads and re-saves all
 * components, then reports completion to the server, retrying until it succeeds.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using HTTPServer;
using Prime31;
using System.Diagnostics;

/// <summary>
/// Private fields marked SerializeField are serialized by Unity and can be set in the inspector;
/// the others are built only at runtime.
/// </summary>
public class Profile : SingletonGameObject<Profile>
{
	/// <summary>
	/// Not persisted by SaveAll; it comes from UpdaterLoader in Init or from
	/// SetCurrentAdvertisement.
	/// </summary>
	private AdvertisementDesc m_currentAdvertisement;
	private StoryProgress m_storyProgress = new StoryProgress();
	[SerializeField]
	private Money m_money = new Money();
	[SerializeField]
	private Experience m_experience = new Experience();
	[SerializeField]
	private Skills m_skills = new Skills();
	[SerializeField]
	private Inventory m_inventory = new Inventory();
	[SerializeField]
	private StatisticsStore m_statistics = new StatisticsStore();
	[SerializeField]
	private CurrentSettings m_currentSettings = new CurrentSettings();
	[SerializeField]
	private GraphicsQualitySettings m_graphicsQualitySettings = new GraphicsQualitySettings();
	[SerializeField]
	private Trade m_trade = new Trade();
	[SerializeField]
	private Awards m_awards = new Awards();
	[SerializeField]
	private TimeShiftSettings m_timeShiftSettings = new TimeShiftSettings();
	[SerializeField]
	private RealTimeSettings m_realTimeSettings = new RealTimeSettings();
	[SerializeField]
	private OnlineSettings m_onlineSettings = new OnlineSettings();
	[SerializeField]
	private List<string> m_AllWeaponsNames = new List<string>();
	[SerializeField]
	private List<string> m_namesAllAIHelmets = new List<string>();
	[SerializeField]
	private Promotions m_promotions = new Promotions();
	/// <summary>
	/// Not serialized by Unity, but still written and read through storage by SaveAll and LoadAll.
	/// </summary>
	private Achievements m_achievementsProgress = new Achievements();
	/// <summary>
	/// These two lists are only handed out by reference through their getters; this class neither
	/// saves nor loads them.
	/// </summary>
	private List<string> m_differendUsedWeaponsNames = new List<string>();
	private List<string> m_differendWeaponsNamesKilled = new List<string>();

	/// <summary>
	/// Storage key of the flag marking that a profile was created; every SaveAll that finds storage
	/// available writes it as true, and Init reads it.
	/// </summary>
	public static string sm_profile_exist = "profile_exist";

	/// <summary>
	/// Because of Conditional, calls to Log and the evaluation of their arguments are removed
	/// unless DEBUG_PROFILE is defined.
	/// </summary>
	[Conditional("DEBUG_PROFILE")]
	private void Log(string msg)
	{
	}

	protected override void Init()
	{
		// Subscribed before loading so URLs delivered while the game runs also reach CheckURL;
		// DeInit removes the handler.
		FacebookManager.receiveURLevent += ReciveURL;

		base.Init();
		// First run: the flag is missing, so storage is created and filled with the current
		// default values, giving LoadAll below a complete set of keys to read.
		if (!Singleton<BinaryStorage>.Instance.GetBool(sm_profile_exist))
		{
			Singleton<BinaryStorage>.Instance.Create();
			SaveAll();
		}

		// An empty preloaded list leaves the promotions empty until UpdateFromServer fills them.
		if(UpdaterLoader.PromotionList.Count != 0)
		{
			m_promotions.PromotionsList = UpdaterLoader.PromotionList;
		}

		if(UpdaterLoader.LoadedAdvertisements != null)
		{
			m_currentAdvertisement = UpdaterLoader.LoadedAdvertisements;
		}
		

		// Loading happens before ReciveURL because URL commands read loaded data, such as the
		// PlayerId compared in confirm_mail.
		LoadAll();
		ReciveURL();

		Singleton<StorageLogger>.Instance.TrySendToServer();
		SingletonGameObject < CrashReporter > .Instance.CheckForNewCrashLogs();
	}

	protected override void DeInit()
	{
		// Saved before unsubscribing and before base.DeInit, while the components are still
		// intact.
		SaveAll();

		FacebookManager.receiveURLevent -= ReciveURL;

		base.DeInit();
	}

	public bool SaveAll()
	{
		return SaveAll(Singleton<BinaryStorage>.Instance);
	}

	/// <summary>
	/// Returns false and writes nothing if storage is unavailable; otherwise the result of the
	/// final storage.Save is the return value.
	/// </summary>
	public bool SaveAll(IStorage storage)
	{
		if (!storage.IsAvailable())
		{
			return false;
		}

		// The existence flag is written first, so the same Save commits it together with the
		// component data.
		storage.SetBool(sm_profile_exist, true);
		SaveCurrentSettings(storage);
		SaveStoryProgress(storage);
		SaveMoney(storage);
		SaveExperience(storage);
		SaveSkills(storage);
		SaveInventory(storage);
		SaveStatistics(storage);
		SaveGraphicsQualitySettings(storage);
		SaveTimeShiftSettings(storage);
		SaveRealTimeSettings(storage);
		SaveAchievementsProgress(storage);
		SaveAwards(storage);
		SaveOnlineSetting(storage);
		bool saveResult = storage.Save();
		
		// Pending log messages are flushed after the save, whether or not it succeeded.
		Singleton<StorageLogger>.Instance.SaveNewMessages();
		
		return saveResult;
	}

	public bool LoadAll()
	{
		return LoadAll(Singleton<BinaryStorage>.Instance);
	}

	/// <summary>
	/// Mirrors the save order but does not read the existence flag; returns true whenever storage
	/// is available.
	/// </summary>
	public bool LoadAll(IStorage storage)
	{
		if (!storage.IsAvailable())
		{
			return false;
		}
		LoadCurrentSettings(storage);
		LoadStoryProgress(storage);
		LoadMoney(storage);
		LoadExperience(storage);
		LoadSkills(storage);
		LoadInventory(storage);
		LoadStatistics(storage);
		LoadGraphicsQualitySettings(storage);
		LoadTimeShiftSettings(storage);

		LoadRealTimeSettings(storage);
		LoadAchievementsProgress(storage);
		LoadAwards(storage);
		LoadOnlineSetting(storage);
		return true;
	}

	public void ResetAll()
	{
		ResetAll(Singleton<BinaryStorage>.Instance);
	}

	/// <summary>
	/// Only the listed components are reset; graphics quality, time shift, real time and online
	/// settings keep their in-memory values, which the final SaveAll writes back into the emptied
	/// storage.
	/// </summary>
	public void ResetAll(IStorage storage)
	{
		m_currentSettings.Reset();
		m_money.Reset();
		m_storyProgress.Reset();
		m_experience.Reset();
		m_skills.Reset();
		m_inventory.Reset();
		m_statistics.Reset();
		// DeleteAll also removes the existence flag, and the closing SaveAll writes it again.
		storage.DeleteAll();
		m_achievementsProgress.Reset();
		m_awards.Reset();
		SaveAll(storage);
	}
	
	public Achievements GetAchievementsProgress()
	{
		return m_achievementsProgress;
	}

	public Awards GetAwards()
	{
		return m_awards;
	}

	/// <summary>
	/// Returns the live list, so changes made by callers show up here.
	/// </summary>
	public List<string> GetNamesAllAIHelmets()
	{
		return m_namesAllAIHelmets;
	}
	
	private void SaveAchievementsProgress(IStorage storage)
	{
		m_achievementsProgress.Save(storage);
	}

	private void LoadAchievementsProgress(IStorage storage)
	{
		m_achievementsProgress.Load(storage);
	}

	private void SaveStoryProgress(IStorage storage)
	{
		m_storyProgress.Save(storage);
	}

	private void LoadStoryProgress(IStorage storage)
	{
		m_storyProgress.Load(storage);
	}

	public StoryProgress GetStoryProgress()
	{
		return m_storyProgress;
	}

	private void SaveMoney(IStorage storage)
	{
		m_money.Save(storage);
	}

	private void LoadMoney(IStorage storage)
	{
		m_money.Load(storage);
	}

	public Money GetMoney()
	{
		return m_money;
	}

	public OnlineSettings GetOnlineSetting()
	{
		return m_onlineSettings;
	}

	private void SaveExperience(IStorage storage)
	{
		m_experience.Save(storage);
	}

	private void LoadExperience(IStorage storage)
	{
		m_experience.Load(storage);
	}

	public Experience GetExperience()
	{
		return m_experience;
	}

	private void SaveSkills(IStorage storage)
	{
		m_skills.Save(storage);
	}

	private void LoadSkills(IStorage storage)
	{
		m_skills.Load(storage);
	}

	public Skills GetSkills()
	{
		return m_skills;
	}

	private void SaveInventory(IStorage storage)
	{
		m_inventory.Save(storage);
	}

	private void LoadInventory(IStorage storage)
	{
		m_inventory.Load(storage);
	}

	public Inventory GetInventory()
	{
		return m_inventory;
	}

	private void SaveStatistics(IStorage storage)
	{
		m_statistics.Save(storage);
	}

	private void LoadStatistics(IStorage storage)
	{
		m_statistics.Load(storage);
	}

	public StatisticsStore GetStatistics()
	{
		return m_statistics;
	}

	private void SaveTimeShiftSettings(IStorage storage)
	{
		m_timeShiftSettings.Save(storage);
	}

	private void LoadTimeShiftSettings(IStorage storage)
	{
		m_timeShiftSettings.Load(storage);
	}

	public TimeShiftSettings GetTimeShiftSettings()
	{
		return m_timeShiftSettings;
	}

	private void SaveRealTimeSettings(IStorage storage)
	{
		m_realTimeSettings.Save(storage);
	}

	private void LoadRealTimeSettings(IStorage storage)
	{
		m_realTimeSettings.Load(storage);
	}

	public RealTimeSettings GetRealTimeSettings()
	{
		return m_realTimeSettings;
	}

	private void SaveCurrentSettings(IStorage storage)
	{
		m_currentSettings.Save(storage);
	}

	private void LoadCurrentSettings(IStorage storage)
	{
		m_currentSettings.Load(storage);
	}

	public CurrentSettings GetCurrentSettings()
	{
		return m_currentSettings;
	}

	public AdvertisementDesc GetCurrentAdvertisement()
	{
		return m_currentAdvertisement;
	}

	public void SetCurrentAdvertisement(AdvertisementDesc advertisementDesc)
	{
		m_currentAdvertisement = advertisementDesc;
	}

	private void SaveGraphicsQualitySettings(IStorage storage)
	{
		m_graphicsQualitySettings.Save(storage);
	}

	private void LoadGraphicsQualitySettings(IStorage storage)
	{
		m_graphicsQualitySettings.Load(storage);
	}
	private void SaveOnlineSetting(IStorage storage)
	{
		m_onlineSettings.Save(storage);
	}

	private void LoadOnlineSetting(IStorage storage)
	{
		m_onlineSettings.Load(storage);
	}

	public GraphicsQualitySettings GetGraphicsQualitySettings()
	{
		return m_graphicsQualitySettings;
	}

	public Trade GetTrade()
	{
		return m_trade;
	}
	public Promotions GetPromotions()
	{
		return m_promotions;
	}
	public List<string> GetNamesDifferentUsedWeapons()
	{
		return m_differendUsedWeaponsNames;
	}

	public List<string> GetNamesDifferentWeaponsKilled()
	{
		return m_differendWeaponsNamesKilled;
	}

	public List<string> GetNamesAllWeapons()
	{
		return m_AllWeaponsNames;
	}

	/// <summary>
	/// Called from Init for a URL present at launch and from FacebookManager.receiveURLevent for
	/// later ones.
	/// </summary>
	public void ReciveURL()
	{
		CheckURL(Prime31.FacebookManager.GetReciveURL());
	}

	/// <summary>
	/// Parses a received URL and dispatches on its first query token; a null or empty string is
	/// ignored.
	/// </summary>
	private void CheckURL(string recievedUrl)
	{
		if (string.IsNullOrEmpty(recievedUrl))
			return;

		// URL commands are handled only in the main menu; in any other state the URL is reported
		// through Assert.Throw and dropped.
		if (!SingletonGameObject <GameManager>.Instance.IsMainMenu())
		{
			Assert.Throw("BonusURL support only in MainMenu but state is " + SingletonGameObject <GameManager>.Instance.GetState());
			return;
		}

		int startPosOfArgumentString = recievedUrl.IndexOf('?');

		if (startPosOfArgumentString < 0)
		{
			Assert.Throw("incorrect url " + recievedUrl);
			return;
		}
		// For a string such as prefix?award_single=abc&n=5, removing everything up to and
		// including '?' leaves award_single=abc&n=5, which the split turns into award_single, abc,
		// n, 5.
		recievedUrl = recievedUrl.Remove(0, startPosOfArgumentString + 1);
		string[] outputStrings = recievedUrl.Split(new Char[] { '=', '&' });
		if (outputStrings.Length < 1)
		{
			return;
		}	

		// The first token selects the command; the whole token array, including that command, is
		// passed on to the award and stats handlers.
		if(outputStrings[0] == "award_hash")
		{
			m_awards.AwardHash(outputStrings);
		}
		else if (outputStrings[0] == "award_single")
		{
			m_awards.AwardSingle(outputStrings);
		}
		else if (outputStrings[0] == "award_like")
		{
			// AwardLike is a coroutine, so it needs this MonoBehaviour to run it.
			StartCoroutine(m_awards.AwardLike());
		}
		else if(outputStrings[0] == "get_all_stats")
		{
			UserStatistics.CollectStats(this, outputStrings);
		}
		else if(outputStrings[0] == "download_save_file")
		{
			// The waiting overlay stays visible until OnSaveLoadedFromServer hides it;
			// outputStrings[1] is the request value reused for retries and for the completion
			// report.
			SingletonGameObject<WaitingManager>.Instance.SetActive(true);
			HTTPServer.Misc.LoadSaveFromServer(OnSaveLoadedFromServer, outputStrings[1],
				InfoHelper.AdvertisingIdentifier,
				InfoHelper.VendorId,
				SecurityManager.GetDeviceUniqueIdentifier(),
				SingletonGameObject <Profile>.Instance.GetCurrentSettings().GetUID(),
				SingletonGameObject <Profile>.Instance.GetOnlineSetting().PlayerId);
		}
		else if(outputStrings[0] == "enable_debug_menu")
		{
			GetCurrentSettings().SetDebugMenuSign(string.Empty);
			SingletonGameObject <GameManager>.Instance.CheckDebugMenu();
		}
		else if(outputStrings[0] == "confirm_mail")
		{
			// The expected token has the form id.rest, for example 42 followed by a dot and at
			// least 30 more characters; the whole token is sent to the server unchanged.
			string token = outputStrings[1];
			string[] parseToken = outputStrings[1].Split('.');
			// Stays ConfirmationNotProcessed when the token has the wrong shape or its first part
			// is not an integer.
			MessageBoardManager.Messages currentMessage = MessageBoardManager.Messages.ConfirmationNotProcessed;

			if(parseToken.Length == 2 && parseToken[1].Length >= 30)
			{
				int userID = -1;
				if(int.TryParse(parseToken[0], out userID))
				{
					currentMessage = MessageBoardManager.Messages.NotAlloweConfirmMailFromAnotherId;
					if( SingletonGameObject <Profile>.Instance.GetOnlineSetting().PlayerId == userID)
					{
						// Number serves as a marker that no message board should be shown, because
						// the server reply in OnMailConfirmed will show one.
						currentMessage = MessageBoardManager.Messages.Number;
						SingletonGameObject <WaitingManager>.Instance.SetActive(true);
						HTTPServer.Authentication.ConfirmEmail(SingletonGameObject <Profile>.Instance.GetOnlineSetting().PlayerId, token, OnMailConfirmed);
					}
				}
			}
			
			if(currentMessage != MessageBoardManager.Messages.Number)
			{
				SingletonGameObject<MessageBoardManager>.Instance.SetActive(currentMessage, 0, 0, OnMessageBoard);
			}		
		}
	}

	/// <summary>
	/// Hides the waiting overlay, then shows either a failure board whose OK button offers a
	/// resend, or a success board.
	/// </summary>
	private void OnMailConfirmed(HTTPServer.Error error)
	{
		SingletonGameObject <WaitingManager>.Instance.SetActive(false);
		if(!error.IsNone())
		{
			SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.ConfirmationNotProcessed, 0, 0, OnMessageBoard);
			return;
		}
		// Set only in memory; it reaches storage with the next SaveAll through m_onlineSettings.
		m_onlineSettings.MailConfirmed = true;
		
		SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.EmailConfirmed);
	}

	/// <summary>
	/// Only ConfirmationNotProcessed has an action; NotAlloweConfirmMailFromAnotherId and every
	/// other message close without doing anything.
	/// </summary>
	private void OnMessageBoard(MessageBoardManager.Messages msg, MessageBoardManager.MessageBoardState state)
	{
		switch (msg)
		{
			case MessageBoardManager.Messages.NotAlloweConfirmMailFromAnotherId:
			break;
			
			case MessageBoardManager.Messages.ConfirmationNotProcessed:
				if (state.IsOk())
				{
					// Confirming the failure board asks the server to resend the confirmation mail
					// for the current player.
					HTTPServer.Authentication.ResendConfirmEmail(SingletonGameObject <Profile>.Instance.GetOnlineSetting().PlayerId, OnResended);
				}
			break;
		}
	}

	private void OnResended(HTTPServer.Error error)
	{
		if(error.IsNone())
		{
			// The player's email is passed as the message argument.
			SingletonGameObject<MessageBoardManager>.Instance.SetActiveWithArgs(MessageBoardManager.Messages.ResendedConfirmationMail,
				null, new object[]{SingletonGameObject <Profile>.Instance.GetOnlineSetting().PlayerEmail});
		}
		else
		{
			SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.NotResendedConfirmationMail);
		}
	}

	/// <summary>
	/// Callback for a server save download; the request value is carried through so retries and the
	/// completion report refer to the same request.
	/// </summary>
	private void OnSaveLoadedFromServer(HTTPServer.Error error, byte[] loadedSaveFile, DateTime saveTime, string request)
	{
		SingletonGameObject <WaitingManager>.Instance.SetActive(false);

		// A missing save is checked first and gets its own message, with no retry.
		if(error == HTTPServer.Error.NoSaveData)
		{
			SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.iCloudSaveNotFound);
			return;
		}
		if(error != HTTPServer.Error.None)
		{
			// On any other error, pressing the apply button repeats the download with this same
			// method as callback, so the player can keep retrying until it succeeds or they
			// decline.
			SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.ServerSaveNotRestored, 0, 0, (msg, msgState) =>
			{
				if(msg == MessageBoardManager.Messages.ServerSaveNotRestored && msgState == MessageBoardManager.MessageBoardState.ButtonApply)
				{
					SingletonGameObject<WaitingManager>.Instance.SetActive(true);
					HTTPServer.Misc.LoadSaveFromServer(OnSaveLoadedFromServer, request,
						InfoHelper.AdvertisingIdentifier,
						InfoHelper.VendorId,
						SecurityManager.GetDeviceUniqueIdentifier(),
						SingletonGameObject <Profile>.Instance.GetCurrentSettings().GetUID(),
						SingletonGameObject <Profile>.Instance.GetOnlineSetting().PlayerId);
				}
			});
			return;
		}

		// The player must confirm overwriting local progress; saveTime is shown as the message
		// argument, and nothing changes unless they accept.
		SingletonGameObject<MessageBoardManager>.Instance.SetActiveWithArgs(MessageBoardManager.Messages.iCloudRewriteProgress, (msg, state) =>
		{
			if(state.IsOk())
			{
				// The order matters: the raw bytes replace storage first, LoadAll then pulls every
				// component from it, and SaveAll writes the in-memory state back, setting the
				// existence flag and committing.
				Singleton<BinaryStorage>.Instance.Load(loadedSaveFile);
				SingletonGameObject<Profile>.Instance.LoadAll(Singleton<BinaryStorage>.Instance);
				SingletonGameObject<Profile>.Instance.SaveAll();

				FrontendManager.Instance().SynchronizeAfterProfileLoaded();
				
				// Scheduled with zero delay rather than shown at once, so the success board
				// appears through SceneHelper after this callback returns.
				SingletonGameObject<SceneHelper>.Instance.ScheduleAction(() =>
				{
					SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.ServerSaveRestored);
				}, 0f, SceneHelper.ActionType.Simple);

				// Tells the server the restore finished; OnSendSaveFile handles failures.
				HTTPServer.Misc.SendEndSaveFile(OnSendSaveFile, request,
					InfoHelper.AdvertisingIdentifier,
					InfoHelper.VendorId,
					SecurityManager.GetDeviceUniqueIdentifier(),
					SingletonGameObject <Profile>.Instance.GetCurrentSettings().GetUID(),
					SingletonGameObject <Profile>.Instance.GetOnlineSetting().PlayerId);
			}
		}, saveTime.ToString());
	}

	/// <summary>
	/// On failure, the report is scheduled again after a 10f delay with no retry limit, so it
	/// repeats until one attempt succeeds.
	/// </summary>
	private void OnSendSaveFile(HTTPServer.Error error, string request)
	{
		if(error == HTTPServer.Error.None)
		{
			return;
		}

		SingletonGameObject<SceneHelper>.Instance.ScheduleAction(() =>
		{
			HTTPServer.Misc.SendEndSaveFile(OnSendSaveFile, request,
				InfoHelper.AdvertisingIdentifier,
				InfoHelper.VendorId,
				SecurityManager.GetDeviceUniqueIdentifier(),
				SingletonGameObject <Profile>.Instance.GetCurrentSettings().GetUID(),
				SingletonGameObject <Profile>.Instance.GetOnlineSetting().PlayerId);
		}, 10f, SceneHelper.ActionType.Simple);
	}

	private void LoadAwards(IStorage storage)
	{
		m_awards.Load(storage);
	}

	private void SaveAwards(IStorage storage)
	{
		m_awards.Save(storage);
	}

	/// <summary>
	/// Unity pause callback: pausing clears promotions and saves the profile and avatars; resuming
	/// requests promotions again.
	/// </summary>
	public void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			// Cleared before saving; no promotion bonuses apply until the server reply after
			// resume refills the list.
			m_promotions.ResetPromotions();
			SaveAll();

			SingletonGameObject<AvatarManager>.Instance.Clear();
			SingletonGameObject<AvatarManager>.Instance.Save();
		}
		else
		{
			// Resuming starts the periodic refresh chain in Promotions again.
			m_promotions.UpdateFromServer();
		}
	}

	[Conditional("UNITY_EDITOR")]
	[ContextMenu("Refresh List Of weapons")]
	private void RefreshListWeapons()
	{
	}

	[Conditional("UNITY_EDITOR")]
	[ContextMenu("Refresh List Of Helmets AI`s")]
	private void RefreshListHelmetsAI()
	{
	}

	[ContextMenu("Print Inventory Status")]
	public void PrintInventoryStatus()
	{
		Weapon weapon = SingletonGameObject<CharacterManagerFrontend>.Instance.GetLeftHand();

		weapon = SingletonGameObject<CharacterManagerFrontend>.Instance.GetRightHand();
		int i = 0;

		foreach (InventoryItem item in GetInventory().GetItems())
		{
		}
	}

	/// <summary>
	/// Clears stored data in several places, but the in-memory components are untouched, so a later
	/// SaveAll, such as the one in DeInit, can write them back.
	/// </summary>
	[ContextMenu("Clear Clear All Save Data")]
	public void ClearAllSaveData()
	{
		new PlayerPrefsStorage(string.Empty).DeleteAll();
		BinaryStorage.Clear();
		ShopManager.ClearSaveData();
		TimeShiftOfflineDB.ClearSaveData();
		AvatarManager.ClearSaveData();
	}

	[ContextMenu("Generate URL passwords for add money")]
	private void GenerateURLs()
	{
	}
}
