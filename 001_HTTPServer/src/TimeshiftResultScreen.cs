/*
 * Runs the result screen shown after a timeshift match. It draws both players, their scores, the
 * stage or arena outcome, booster award slots and animated XP, gold and denarii counters.
 * SetActive does the work when the screen opens: it fills every label from the manager and
 * profile, credits the currency, XP and boosters to the profile at once, and then arms the counter
 * animation. Tick advances that animation and the buttons, and Draw renders the result each GUI
 * pass. Init must run first to set up atlases and subscribe to session events, and DeInit removes
 * those subscriptions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

 
[Serializable]
public class TimeshiftResultScreen : IPanel
{
	[SerializeField]
    private ButtonTwoStateWithText m_gloryMenuButton = new ButtonTwoStateWithText();
	[SerializeField]
	private ButtonTwoStateWithText m_menu;
	[SerializeField]
	private ButtonTwoStateWithText m_continue;
	[SerializeField]
	private ButtonTwoStateWithText m_finish;
	[SerializeField]
	private ShowReplayButton m_showRepButton;

	[SerializeField]
	private HUDTextureWH m_topBody = new HUDTextureWH("frame_top");
	[SerializeField]
	private Rect m_bottomBody;
	[SerializeField]
	private HUDTextureWH m_leftBody = new HUDTextureWH("frame_left");
	[SerializeField]
	private Rect m_rightBody;

	[SerializeField]
	private HUDAvatar m_userAvatar;
	[SerializeField]
	private HUDAvatar m_opponentAvatar;

	[SerializeField]
	private HUDLabel m_stageCompleteLabel;
	[SerializeField]
	private HUDLabel m_stageFailedLabel;
	[SerializeField]
	private HUDLabel m_userName;
	[SerializeField]
	private HUDLabel m_opponentName;
	[SerializeField]
	private HUDLabel m_userScore;
	[SerializeField]
	private HUDLabel m_opponentScore;

	[SerializeField]
	private HUDLabel m_yourAwardLabel;
	[SerializeField]
	private HUDLabel m_stageCompletitionLabel;
	[SerializeField]
	private HUDLabel m_winOverRivalLabel;
	[SerializeField]
	private HUDLabel m_totalScoreLabel;

	/// <summary>
	/// Screen positions of the booster slots earned for finishing the stage; their count also marks
	/// where the win-over-rival slots start in m_boostersVector and m_boostersID.
	/// </summary>
	[SerializeField]
	private List<Vector3> m_stageCompletitionAwardVector;
	[SerializeField]
	private List<Vector3> m_winOverRivalAwardVector;
	/// <summary>
	/// These three lists are rebuilt on every activation. The textures and ids match slot for slot,
	/// and a texture for a stage slot comes before any texture for a rival slot. Labels exist only
	/// for slots that hold a real booster.
	/// </summary>
	private List<HUDTexture> m_boostersVector = new List<HUDTexture>();
	private List<HUDLabelWithShadow> m_boostersLabel = new List<HUDLabelWithShadow>();
	/// <summary>
	/// An id of -1 marks an empty circle, and the reward loop in SetActive skips it.
	/// </summary>
	private List<int> m_boostersID = new List<int>();

	[SerializeField]
	private Texture2D m_offsetPixel;
	[SerializeField]
	private float m_offsetPixelAlpha = 0.7f;
	[SerializeField]
	private Atlas m_atlas;
	[SerializeField]
	private QualityManager.TexturePreference m_texturePreference;

	/// <summary>
	/// Captured from GUI.color in Init so that Draw can restore it after tinting the backdrop with
	/// m_tempColor.
	/// </summary>
	private Color m_guiColor;
	private Color m_tempColor;

	private bool m_active;
	private bool m_failed;
	private bool m_finished;
	private Rect m_bottomBodyRect = new Rect();
	private Rect m_rightBodyRect = new Rect();

	private TimeShiftManager.GameMode m_mode = TimeShiftManager.GameMode.Number;

	private bool m_winOverRival;

	[SerializeField]
	private ButtonTwoStateWithText m_rateUsButton;
	[SerializeField]
	private HUDLabelWithShadow m_boosterAwardText;
	[SerializeField]
	private float m_boostersAlpha = 0.5f;

	[SerializeField]
	private string m_trophyUpgradeLabel = "tro_upgrade_label";
	[SerializeField]
	private string m_decorateHallLabel = "tro_decorate_hall";

	[SerializeField]
	private HUDLabel m_dinariusLabelAll;
	[SerializeField]
	private HUDLabel m_goldsLabelAll;
	[SerializeField]
	private HUDLabel m_dinariusLabelCurrent;
	[SerializeField]
	private HUDLabel m_goldsLabelCurrent;
	
	[SerializeField]
	private HUDTexture m_dinariusTextureCurrent;
	[SerializeField]
	private HUDTexture m_goldsTextureCurrent;
	
	[SerializeField]
	private HUDTexture m_dinariusTextureAll;
	[SerializeField]
	private HUDTexture m_goldsTextureAll;
	
	[SerializeField]
	private float m_upTimeGold = 1.0f;
	
	[SerializeField]
	private float m_upTimeDinarius = 1.0f;
	
	/// <summary>
	/// The start values are the profile balances read before this match's award. The current values
	/// count up from zero toward the win values, and the delta values are the count-up rates per
	/// second.
	/// </summary>
	private float m_startGold;
	private float m_startDinarius;
	private float m_currentGold;
	private float m_currentDinarius;
    private float m_winGold;
    private float m_winDinarius;
	
	private float m_deltaGold;
	private float m_deltaDinarius;
	
	private float m_addedGold;
	private float m_addedDinarius;
	
	private bool m_needAnimate;
	
	private bool m_startGoldAnimate;
	
	private bool m_startDinariusAnimate;
	
	[SerializeField]
	private HUDLabel m_xpLabel;
	private string m_xpString;
	
	[SerializeField]
	private FrontendProgressBar m_progressBar;
	
	private bool m_startXpAnimate;
    private float m_winXp;
	private float m_currentXP;
	
	[SerializeField]
	private float m_upTimeXp = 1.0f;
	
	private float m_deltaXp;
	
	private float m_addedXp;
	
	/// <summary>
	/// First holds the level before XP is added, then the number of levels gained.
	/// </summary>
	private int m_levelUp;

    private bool m_isAdvertisingShown;

	public event Action<IPanel> EventAppearStart;
	public event Action<IPanel> EventHideFinish;
	
	public void Init()
	{
		m_atlas.Init(m_texturePreference);
		m_guiColor = GUI.color;
		// Same tint as the GUI colour but with m_offsetPixelAlpha, so the full-screen backdrop
		// dims the scene behind the panel.
		m_tempColor = new Color(m_guiColor.r, m_guiColor.g, m_guiColor.b, m_offsetPixelAlpha);

		m_topBody.Init(m_atlas);
		m_leftBody.Init(m_atlas);
		// Turns normalized coordinates into pixels with a negative height anchored at the bottom
		// edge, so the top frame texture is drawn mirrored as the bottom frame. For example, (0,
		// 0.9, 1, 0.1) on a 1920x1080 screen gives (0, 1080, 1920, -108).
		m_bottomBodyRect.Set(m_bottomBody.x*Screen.width, (m_bottomBody.y + m_bottomBody.height)*Screen.height, m_bottomBody.width*Screen.width, -m_bottomBody.height*Screen.height);
		// Same trick along the horizontal axis: the rect is anchored at the right edge with a
		// negative width, so the left frame texture is reused mirrored for the right side.
		m_rightBodyRect.Set((m_rightBody.x + m_rightBody.width)*Screen.width, m_rightBody.y*Screen.height, -m_rightBody.width*Screen.width, m_rightBody.height*Screen.height);

		m_menu.Init(m_atlas);
		m_continue.Init(m_atlas);
		m_finish.Init(m_atlas);
        m_gloryMenuButton.Init(m_atlas);
		m_rateUsButton.Init(m_atlas);

		m_showRepButton.Init(m_atlas);
		
		m_stageCompleteLabel.Init();
		m_stageCompleteLabel.CalcFixedFont("8");
		m_stageFailedLabel.Init();
		m_stageFailedLabel.CalcFixedFont("8");
		
		m_userName.Init();
        m_userName.CalcFixedFont("8");
		m_opponentName.Init();
        m_opponentName.CalcFixedFont("8");
		m_userScore.Init();
        m_userScore.CalcFixedFont("8");
		m_opponentScore.Init();
        m_opponentScore.CalcFixedFont("8");

		m_yourAwardLabel.Init();
		m_yourAwardLabel.CalcFixedFont("8");
		m_stageCompletitionLabel.Init();
		m_stageCompletitionLabel.CalcFixedFont("8");
		m_winOverRivalLabel.Init();
		m_winOverRivalLabel.CalcFixedFont("8");
		m_totalScoreLabel.Init();
		m_totalScoreLabel.CalcFixedFont("8");

		// These subscriptions reach the session that is current at Init time. DeInit removes them
		// from whatever session is current then, so the session should not change between the two
		// calls.
		SingletonGameObject<TimeShiftManager>.Instance.CurSession.EventNewBestScore += OnNewBestScore;
		SingletonGameObject<TimeShiftManager>.Instance.CurSession.EventTrophiesLevelUp += OnTrophyLevelUp;

		InitDenariiGoldExp();

        m_isAdvertisingShown = false;
	}

	/// <summary>
	/// Sets up the XP, gold and denarii widgets using the shared HUD atlas instead of this panel's
	/// own atlas.
	/// </summary>
	private void InitDenariiGoldExp()
	{
		m_xpString = StringExt.Translate("XP");
		
		m_xpLabel.Init();
		m_xpLabel.CalcFixedFont("8");
	
		
		Atlas atlas = SingletonManual<HudManager>.Instance.GetAtlas();
		
		m_dinariusTextureAll.Init(atlas);
		m_goldsTextureAll.Init(atlas);
		
		m_dinariusTextureCurrent.Init(atlas);
		m_goldsTextureCurrent.Init(atlas);
		
		m_dinariusLabelAll.Init();
		m_dinariusLabelAll.CalcFixedFont("8");
		
		m_goldsLabelAll.Init();
		m_goldsLabelAll.CalcFixedFont("8");
		
		m_dinariusLabelCurrent.Init();
		m_dinariusLabelCurrent.CalcFixedFont("8");
		
		m_goldsLabelCurrent.Init();
		m_goldsLabelCurrent.CalcFixedFont("8");
		
		m_progressBar.Init(atlas);
	}

	public void DeInit()
	{
		SingletonGameObject<TimeShiftManager>.Instance.CurSession.EventTrophiesLevelUp -= OnTrophyLevelUp;
		SingletonGameObject<TimeShiftManager>.Instance.CurSession.EventNewBestScore -= OnNewBestScore;
		
		m_userAvatar.DeInit();
		m_opponentAvatar.DeInit();
		m_showRepButton.DeInit();
	}
	
	/// <summary>
	/// Registers the panel as owner with the gamepad processor, which then reads GetSelectableItems
	/// and the start item.
	/// </summary>
	public void InitSelectableItems(UIJoystickProcessor processor)
	{
		processor.RegisterOwner(this);
	}
	
	public void DeInitSelectableItems(UIJoystickProcessor processor)
	{
		processor.DeRegisterOwner(this);
	}
	
	public List<IInputableGamepadItem> GetInputableGamepadItems()
	{
		return new List<IInputableGamepadItem>();
	}
	
	public List<ISelectableItem> GetSelectableItems()
	{
        // Every button is listed whatever its current visibility. Which ones are usable is
        // controlled by SetVisible in SetActive and by which ones Tick updates.
        List<ISelectableItem> returnValue = new List<ISelectableItem>
        {
            m_menu,
			m_gloryMenuButton,
			m_continue,
			m_finish,
			m_rateUsButton};
		return returnValue;
	}
	
	public ISelectableItem GetStartSelectableItem()
	{
		return m_continue;
	}

	public virtual ISelectableItem GetItemForButtonStart()
	{
		return m_continue;
	}

	/// <summary>
	/// The message is scheduled with zero delay instead of being shown directly. OnMessageBoard is
	/// passed as its callback, so any pending trophy message follows it.
	/// </summary>
	public void OnNewBestScore(int score)
	{
        SingletonGameObject<SceneHelper>.Instance.ScheduleAction(delegate 
		{
			SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.TimeshiftSurvivalNewRecord, 0, 0, OnMessageBoard);
		}, 0f, SceneHelper.ActionType.Simple);
	}
	
	private List<Trophy> m_trophiesForMessage = new List<Trophy>();

	/// <summary>
	/// Keeps a copy of the trophies. If another message board is open, showing is left to
	/// OnMessageBoard, which only the new-record message registers here.
	/// </summary>
	private void OnTrophyLevelUp(List<Trophy> trophies)
	{
		m_trophiesForMessage.Clear();
		m_trophiesForMessage.AddRange(trophies);

		if (SingletonGameObject<MessageBoardManager>.Instance.IsActive() == false)
		{
			ShowTrophyMessage();
		}
	}

	/// <summary>
	/// Runs when the new-record message reports back. It clears the board's click state before
	/// chaining the trophy message.
	/// </summary>
	private void OnMessageBoard(MessageBoardManager.Messages m, MessageBoardManager.MessageBoardState state)
	{
		if (m_trophiesForMessage != null && m_trophiesForMessage.Count > 0)
		{
			SingletonGameObject<MessageBoardManager>.Instance.ResetClick();
			ShowTrophyMessage();
		}
	}

	/// <summary>
	/// Builds one sentence from all trophies. With two trophies, "A, B, " has its last two
	/// characters cut to "A, B", and then ". " and the translated decorate-hall text are added.
	/// </summary>
	private void ShowTrophyMessage()
	{
		string res = string.Empty;
		string upgradeLabel = StringExt.Translate(m_trophyUpgradeLabel);
		foreach (Trophy trophy in m_trophiesForMessage)
		{
			res += String.Format(upgradeLabel, StringExt.Translate(EnumHelpers.GetLabel(trophy.Type)), trophy.CurrentLevel);
			res += ", ";
		}
		res = res.Remove(res.Length - 2);
		res += ". ";
		res += StringExt.Translate(m_decorateHallLabel);

        SingletonGameObject<SceneHelper>.Instance.ScheduleAction(delegate
		{
			SingletonGameObject<MessageBoardManager>.Instance.SetActiveWithArgs(MessageBoardManager.Messages.TrophyUpgradedMessage, null, res);
		}, 0f, SceneHelper.ActionType.Simple);
	}
	
	
	public void Draw()
	{
		if (m_active == false)
		{
			return;
		}
		
		// Dims everything behind the panel by stretching one texture over the whole screen, then
		// puts back the colour captured in Init.
		if (m_offsetPixel != null)
		{
			GUI.color = m_tempColor;
			GUI.DrawTexture(Util.GetScreenRect(), m_offsetPixel);
			GUI.color = m_guiColor;
		}
		
		// Each frame texture is drawn twice: once at its own position and once through the
		// mirrored rect computed in Init.
		m_topBody.Draw();
		m_topBody.Draw(m_bottomBodyRect);
		m_leftBody.Draw();
		m_leftBody.Draw(m_rightBodyRect);
		
		m_userAvatar.Draw();
		m_opponentAvatar.Draw();
		
		if (m_failed)
		{
			m_stageFailedLabel.Draw();
		}
		else
		{
			m_stageCompleteLabel.Draw();
		}
		
		m_userName.Draw();
		m_opponentName.Draw();
		m_userScore.Draw();
		m_opponentScore.Draw();
		m_yourAwardLabel.Draw();
		m_stageCompletitionLabel.Draw();
		m_winOverRivalLabel.Draw();
		m_showRepButton.Draw();

		if (EnumHelpers.IsSurvival(SingletonGameObject<TimeShiftManager>.Instance.GetGameMode()))
		{
			m_totalScoreLabel.Draw();
		}
		
		// Button presses are ignored while a waiting indicator or an advertisement is on screen. A
		// button is still drawn before the check, so it stays visible.
		bool isAllow = SingletonGameObject<WaitingManager>.Instance.IsActive() == false && SingletonGameObject<AdvertisementManager>.Instance.IsAdvertisementShowing == false;
		
		if (m_finish.DrawWithText() && isAllow)
		{
			// The game-over action runs as the advertisement's completion callback. The flag is
			// passed in and then set, so the ad manager knows whether an ad was already offered
			// from this screen since Init.
			SingletonGameObject<AdvertisementManager>.Instance.ShowAdvertisement(AdvertisementManager.AdsPlace.ResultScreen,m_isAdvertisingShown,() =>  SingletonManual<GameOverManager>.Instance.OnButtonPressed(ResultScreen.Buttons.MainMenu));
            m_isAdvertisingShown = true;
		}

		if (m_continue.DrawWithText() && isAllow)
		{
			SingletonGameObject<AdvertisementManager>.Instance.ShowAdvertisement(AdvertisementManager.AdsPlace.ResultScreen,m_isAdvertisingShown,() =>  SingletonManual<GameOverManager>.Instance.OnButtonPressed(ResultScreen.Buttons.Continue));
            m_isAdvertisingShown = true;
		}

		if (m_menu.DrawWithText() && isAllow)
		{
			SingletonGameObject<AdvertisementManager>.Instance.ShowAdvertisement(AdvertisementManager.AdsPlace.ResultScreen,m_isAdvertisingShown, () =>SingletonManual<GameOverManager>.Instance.OnButtonPressed(ResultScreen.Buttons.MainMenu));
            m_isAdvertisingShown = true;
		}
		
        if (m_gloryMenuButton.DrawWithText() && isAllow)
        {
			SingletonGameObject<AdvertisementManager>.Instance.ShowAdvertisement(AdvertisementManager.AdsPlace.ResultScreen,m_isAdvertisingShown,() =>  SingletonManual<GameOverManager>.Instance.OnButtonPressed(ResultScreen.Buttons.MainMenu));
            m_isAdvertisingShown = true;
        }
		
		// Rate-us opens the store page directly, without the advertisement step. It is hidden on
		// every activation in SetActive.
		if (m_rateUsButton.DrawWithText() && isAllow)
		{
			StoreManager.OpenLikeAppStorePage();
		}

		// i counts slots in the order they were built. Every slot is dimmed on failure; otherwise
		// a slot is dimmed when it is a rival slot and the rival was not beaten.
		int i = 0;
		foreach (HUDTexture boostersTexture in m_boostersVector)
		{
			// The colour is restored right after each dimmed slot, so the dimming never spreads to
			// the next slot.
			Color guiColor = GUI.color;
			Color tempGuiColor = GUI.color;
			if (m_failed || (i >= m_stageCompletitionAwardVector.Count && !m_winOverRival))
			{
				guiColor.a = m_boostersAlpha;
				GUI.color = guiColor;
			}
			boostersTexture.Draw();
			if (m_failed || (i >= m_stageCompletitionAwardVector.Count && !m_winOverRival))
			{
				GUI.color = tempGuiColor;
			}
			++i;
		}
		
		foreach (HUDLabelWithShadow boostersLabel in m_boostersLabel)
		{
			boostersLabel.Draw();
		}

		DrawDenariiGoldExp();

		// The overlays are drawn last so that they sit above the result panel.
		SingletonGameObject<WaitingManager>.Instance.Draw();
		SingletonGameObject<MessageBoardManager>.Instance.Draw(true);
        SingletonGameObject<AdvertisementManager>.Instance.Draw();
	}

	/// <summary>
	/// The current values are cast to int, so the counters show whole numbers while they climb.
	/// </summary>
	void DrawDenariiGoldExp()
	{
		m_xpLabel.Draw((m_xpString + " " + (int)m_currentXP), false);
		
		m_dinariusLabelCurrent.Draw(((int)m_currentDinarius).ToString(), false);
		m_dinariusTextureCurrent.Draw();
		m_goldsLabelCurrent.Draw(((int)m_currentGold).ToString(), false);
		m_goldsTextureCurrent.Draw();
		
		// The totals add the counted-up amount to the pre-award balance. The profile was already
		// credited in SetActive, so the total climbs from the old balance to the new one.
		m_dinariusLabelAll.Draw((m_startDinarius+(int)m_currentDinarius).ToString(), false);
		m_dinariusTextureAll.Draw();
		m_goldsLabelAll.Draw((m_startGold+(int)m_currentGold).ToString(), false);
		m_goldsTextureAll.Draw();
	}

	public bool IsEnabled()
	{
		return m_active;
	}
	
	/// <summary>
	/// Fills the screen on activation and then fires EventAppearStart or EventHideFinish, but only
	/// when the active state really changed. Deactivating only clears m_active and fires the hide
	/// event.
	/// </summary>
	public void SetActive(bool active, GameEndOptions e)
	{
		bool isChanged = !(m_active == active);
		m_active = active;
		
		TimeShiftManager manager = SingletonGameObject<TimeShiftManager>.Instance;
		TimeShiftSettings settings = SingletonGameObject<Profile>.Instance.GetTimeShiftSettings();
		
		if (m_active)
		{
			m_rateUsButton.SetVisible(false);
			
			// A spare result counts as success here, the same as a victory.
			m_failed = !(e.IsVictory() || e.IsSpare());
            
			if (EnumHelpers.IsSurvival(manager.GetGameMode()))
			{
				// Survival counts as finished only when the survival session's current checkpoint
				// equals 3; glory never counts as finished.
				m_finished = manager.GetSessionSurvival().CurCheckPoint == 3;
			}
			else
			{
				m_finished = false;
			}
			
			SingletonGameObject<Profile>.Instance.GetCurrentSettings().SetNeedShowTimeshiftRateMessage(m_finished && !m_failed);
			// opponent
			TimeShiftOpponent opponent = manager.Opponent;
			int score = opponent.TotalScore;
			m_opponentAvatar.Init(opponent.UserID, string.Empty);
			m_opponentName.SetText(opponent.NickName, true);
            m_opponentScore.SetText(Utils.FormatNumberByDigitNumber(score, 3), true);
			
			// user
			OnlineSettings onlineSettings = SingletonGameObject<Profile>.Instance.GetOnlineSetting();
			int userScore = manager.CurSession.PlayerTimeLine.CurScore;
			m_userAvatar.Init(onlineSettings.PlayerId, string.Empty);
			m_userName.SetText(onlineSettings.PlayerName.ToLower(), true);
            m_userScore.SetText(Utils.FormatNumberByDigitNumber(userScore, 3), true);
			
			m_mode = manager.GetGameMode();
			if (EnumHelpers.IsSurvival(m_mode))
			{
				// Stage numbers shown to the player are one-based, so checkpoint 0 is shown as
				// stage 1.
				m_stageCompleteLabel.SetText(StringExt.Translate("lbl_stage_completed").Replace("{n}", (manager.GetSessionSurvival().CurCheckPoint + 1).ToString()), true);
				m_stageFailedLabel.SetText(StringExt.Translate("lbl_stage_failed").Replace("{n}", (manager.GetSessionSurvival().CurCheckPoint + 1).ToString()), true);

                // The stored best score for this level type is shown. For a session started
                // online, this match's score is added to it.
                int totalScore = settings.GetSurvivalProgress(manager.IsStartedAsOnline(), manager.GetSessionSurvival().LevelType).BestScore;
				if (manager.IsStartedAsOnline())
				{
					totalScore += userScore;
				}
                m_totalScoreLabel.SetText(StringExt.Translate("lbl_total_score").Replace("{n}", Utils.FormatNumberByDigitNumber(totalScore, 3)), true);
				
				m_stageCompletitionLabel.SetTextById("lbl_stage_comletition");
			}
			else if (EnumHelpers.IsGlory(m_mode))
			{
				m_stageCompleteLabel.SetText(StringExt.Translate("lbl_arena_completed").Replace("{n}", manager.GetSessionGlory().LevelType.ToString()), true);

				m_stageCompletitionLabel.SetTextById("lbl_arena_comletition");
			}
			
			// A tie counts as not beating the rival.
			m_winOverRival = userScore > score;
			// award
			
			m_boostersVector.Clear();
			m_boostersLabel.Clear();
			m_boostersID.Clear();
			
			// Only booster items from the timeshift shop are candidates for the random slot
			// rewards.
			List<ShopItem> boosters = Singleton<ShopManager>.Instance.GetTimeshiftShopItems().FindAll(item => item.m_group == ShopItem.Group.Booster);
			
			m_needAnimate = true;
			
			Money money = SingletonGameObject<Profile>.Instance.GetMoney();
			Experience experience = SingletonGameObject<Profile>.Instance.GetExperience();
			
			int level = SingletonGameObject<Profile>.Instance.GetStoryProgress().GetCurrentLevel();
			
			// Balances are read before the award is added, so they serve as the start values for
			// the totals in DrawDenariiGoldExp.
			m_startGold = money.GetGold();
			m_startDinarius = money.GetDenarius();
			
			m_winGold = 0.0f;
			m_addedGold = 0.0f;
			m_addedDinarius = 0.0f;
			m_addedXp = 0.0f;
			m_currentGold = 0.0f;
			m_currentDinarius = 0.0f;
			m_currentXP = 0.0f;
			m_startGoldAnimate = false;
			m_startDinariusAnimate = false;
			
			m_winDinarius = money.GetDenariiForTimeshift(level);
			
			// Denarii are credited for every result, win or loss. Gold below is credited only when
			// the rival was beaten.
			money.AddDenarius( (int)(m_winDinarius));
			
			m_deltaGold = 0.0f;
			// The rate per second is cast to int, so the count takes roughly the up-time in
			// seconds. For example, 250 denarii with an up-time of 1 gives 250 per second.
			m_deltaDinarius = (int)(m_winDinarius/m_upTimeDinarius);
		
			m_startXpAnimate = true;
			
			// Without a win, m_winGold stays 0. The gold phase in AnimateParam then ends at once
			// and moves on to denarii.
			if (m_winOverRival)
			{
			m_startGoldAnimate = true;
			m_winGold=money.GetGoldForTimeshift(level);
			
			money.AddGold((int)(m_winGold));
			
			m_deltaGold = (int)(m_winGold/m_upTimeGold);
			}
			
			m_winXp= experience.GetExperienceForTimeshift(level);
			// The level is read before and after AddExperience. The difference is the number of
			// levels gained, and the progress bar is shown only when it is non-zero.
			m_levelUp = experience.GetLevel();
			
			m_deltaXp = (int)(m_winXp/m_upTimeXp);
			
			experience.AddExperience((int)m_winXp);
			
			m_levelUp = experience.GetLevel() - m_levelUp;
			
			m_progressBar.SetActive(m_levelUp != 0);
			
			if (m_failed)
			{
				// Add circles without boosters.
				foreach (Vector3 vector in m_stageCompletitionAwardVector)
				{
					HUDTexture boostersTexture = new HUDTexture("buster_circle");
					boostersTexture.SetPos(vector);
					boostersTexture.Init(m_atlas);
					m_boostersVector.Add(boostersTexture);
					m_boostersID.Add(-1);
				}
			}
			else
			{
				// Add circles with random boosters.
				foreach (Vector3 vector in m_stageCompletitionAwardVector)
				{
					// Random.Range with int bounds leaves out the upper bound, so each slot picks
					// one of the candidate boosters, and repeats are allowed.
					ShopItemBooster booster = boosters[UnityEngine.Random.Range(0, boosters.Count)] as ShopItemBooster;
					HUDTexture boostersTexture = new HUDTexture(booster.FrontendIcon);
					boostersTexture.SetPos(vector);
					boostersTexture.Init(m_atlas);
					m_boostersVector.Add(boostersTexture);
					m_boostersID.Add(booster.m_id);
					
					// Each label is a copy of the m_boosterAwardText template, placed relative to
					// its slot texture's rect.
					HUDLabelWithShadow boostersLabel = new HUDLabelWithShadow(m_boosterAwardText);
					boostersLabel.Init();
					Rect labelRect = boostersLabel.GetRelativeRect(boostersTexture.GetRect());
					boostersLabel.SetRect(labelRect);
					m_boostersLabel.Add(boostersLabel);
				}
			}
			
			if (m_failed || m_winOverRival == false)
			{
				// Add circles without boosters.
				foreach (Vector3 vector in m_winOverRivalAwardVector)
				{
					HUDTexture boostersTexture = new HUDTexture("buster_circle");
					boostersTexture.SetPos(vector);
					boostersTexture.Init(m_atlas);
					m_boostersVector.Add(boostersTexture);
					m_boostersID.Add(-1);
				}
			}
			else
			{
				// Add circles with random boosters.
				foreach (Vector3 vector in m_winOverRivalAwardVector)
				{
					ShopItemBooster booster = boosters[UnityEngine.Random.Range(0, boosters.Count)] as ShopItemBooster;
					HUDTexture boostersTexture = new HUDTexture(booster.FrontendIcon);
					boostersTexture.SetPos(vector);
					boostersTexture.Init(m_atlas);
					m_boostersVector.Add(boostersTexture);
					m_boostersID.Add(booster.m_id);
					
					HUDLabelWithShadow boostersLabel = new HUDLabelWithShadow(m_boosterAwardText);
					boostersLabel.Init();
					Rect labelRect = boostersLabel.GetRelativeRect(boostersTexture.GetRect());
					boostersLabel.SetRect(labelRect);
					m_boostersLabel.Add(boostersLabel);
				}
			}
			
			// Grants the boosters to the inventory. Empty slots carry -1 and are skipped by the id
			// check.
			if (m_failed == false)
			{
				int i = 0;
				foreach (int boosterID in m_boostersID)
				{
					if (boosterID > 0)
					{
						int count = SingletonGameObject<Profile>.Instance.GetAwards().GetBoosterCountInTimeshift();
						SingletonGameObject<Profile>.Instance.GetInventory().AddBooster(boosterID, count);
					}
					++i;
					// When the rival was not beaten, the loop stops after the stage-completion
					// slots, so the rival slots that follow are never visited.
					if (i == m_stageCompletitionAwardVector.Count && m_winOverRival == false)
					{
						break;
					}
				}
			}

			// Finish is shown only when the run is finished. Continue and menu are shown only in
			// unfinished survival, and the glory menu button only in unfinished glory.
			m_finish.SetVisible(m_finished);
			m_continue.SetVisible(m_finished == false && EnumHelpers.IsSurvival(m_mode));
			m_menu.SetVisible(m_finished == false && EnumHelpers.IsSurvival(m_mode));
			m_gloryMenuButton.SetVisible(m_finished == false && EnumHelpers.IsGlory(m_mode));
		}
		
		if (isChanged)
		{
			if (active)
			{
				if (EventAppearStart != null)
				{
					EventAppearStart(this);
				}
			}
            else
			{
				if (EventHideFinish != null)
				{
					EventHideFinish(this);
				}
			}
		}
	}
	
	/// <summary>
	/// While a message board is open, only the board is ticked, so the counters and buttons pause
	/// until it closes. A waiting indicator pauses them too.
	/// </summary>
	public void Tick()
	{
		if (m_active == false)
		{
			return;
		}
		
		if (SingletonGameObject<MessageBoardManager>.Instance.IsActive())
		{
			SingletonGameObject<MessageBoardManager>.Instance.Tick();
			return;
		}
		
		if (SingletonGameObject<WaitingManager>.Instance.IsActive())
		{
			return;
		}
		
		AnimateParam();
		
		if (EnumHelpers.IsSurvival(m_mode))
		{
			m_continue.Tick();
			m_menu.Tick();
		}
		else if (EnumHelpers.IsGlory(m_mode))
		{
			m_gloryMenuButton.Tick();
		}
		
		m_rateUsButton.Tick();
		
		if (m_finished)
		{
			m_finish.Tick();
		}
		
		m_showRepButton.Tick();
	}
	
	/// <summary>
	/// Calls to this method are compiled only when the DEBUG_TIMESHIFT_RESULT_SCREEN symbol is
	/// defined.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG_TIMESHIFT_RESULT_SCREEN")]
	private void Log(string message)
	{
	}

	public void ClickMainMenu()
	{
        Singleton<BunnersManager>.Instance.ShowAds(() => SingletonManual<GameOverManager>.Instance.OnButtonPressed(ResultScreen.Buttons.MainMenu), false);
	}

	/// <summary>
	/// Runs three count-ups one after another: XP, then gold, then denarii. Each one ends by arming
	/// the next, and the last one clears m_needAnimate.
	/// </summary>
	void AnimateParam()
	{
		if(!m_needAnimate)
		{
            return;
		}
		
		if(m_startXpAnimate)
		{
			if(m_addedXp<m_winXp)
			{
				// The step scales with frame time. If it passes the target, the excess is taken
				// off. For example, with a target of 100, 98 added and a step of 4, added becomes
				// 102, the step drops to 2, and the current value ends at exactly 100.
				float tempDelta = m_deltaXp*Time.deltaTime;
				m_addedXp+=tempDelta;
				if(m_addedXp>m_winXp)
				{
					tempDelta-=(m_addedXp-m_winXp);
				}
				m_currentXP+=tempDelta;
				// The progress bar gets the whole-number XP counted so far, not the profile's
				// total experience.
				m_progressBar.UpdateProgressBar((int)m_currentXP);
			}
			else
			{
				m_startXpAnimate = false;
				
				// Gold is armed here whatever the match outcome. A zero gold target makes this
				// phase a no-op.
				m_startGoldAnimate = true;
			}
		}
		else
		{
			if(m_startGoldAnimate)
			{
				if(m_addedGold<m_winGold)
				{
					float tempDelta = m_deltaGold*Time.deltaTime;
					m_addedGold+=tempDelta;
					if(m_addedGold>m_winGold)
					{
						tempDelta-=(m_addedGold-m_winGold);
					}
					m_currentGold+=tempDelta;
				}
				else
				{
					m_startGoldAnimate = false;
					
					m_startDinariusAnimate = true;
				}
			}
			else
			{
				if(m_startDinariusAnimate)
				{
					if(m_addedDinarius<m_winDinarius)
					{
						float tempDelta = m_deltaDinarius*Time.deltaTime;
						m_addedDinarius+=tempDelta;
						if(m_addedDinarius>m_winDinarius)
						{
							tempDelta-=(m_addedDinarius-m_winDinarius);
						}
						m_currentDinarius+=tempDelta;
					}
					else
					{
						m_startDinariusAnimate = false;
						
						m_needAnimate = false;
					}
				}
			}
		}
	}
}
