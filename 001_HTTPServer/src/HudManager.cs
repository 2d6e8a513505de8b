/*
 * Owns the in-game HUD widgets and drives them through Init, Tick, Draw, Draw2 and DeInit,
 * choosing which screens to set up, update and draw from the game mode read once in Init. Init
 * must run before the per-frame calls, because it binds the joystick processor, registers each
 * screen's selectable items with it and caches the mode. The per-frame passes share the enable
 * flags: the public setters and OnPlayerDead change them, and Tick, Draw and Draw2 read them.
 * DeInit follows the same mode branches as Init, so the cached mode must not change between the
 * two.
 */
using System;
using UnityEngine;

[System.Serializable]
public class HudManager : SingletonManual<HudManager>
{
	/// <summary>
	/// Master switch. While false, Tick and Draw still handle the accelerate button, black screen
	/// and pause menu, and Draw2 draws nothing.
	/// </summary>
	public bool m_enabled = false;

	public BlackScreen m_blackScreen = new BlackScreen();

	//Elements which are singletons (no instance).
	public BloodSpots m_bloodSpots = null;
	public ComboCounter m_comboCounter = null;
	public EnemyHealthBar m_enemyHealthbar = null;
	public PlayerHealthBar m_playerHealthBar = null;
	[SerializeField]
	 private MainButton m_mainButton = null;
	public MenuButton m_menuButton = null;
	public RecordReplayButton m_recordButton = null;
	public ShowReplayButton m_recordEditButtonRTRating = null;
	public PauseMenu m_pauseMenu = null;
	public StaminaBar m_staminaBar = null;
	public TipButtons m_tipButtons = null;
	public Wreath m_wreath = null;
	public Timer m_timer = null;
	public MaclerScreen m_maclerScreen = null;
	public ResultScreen m_resultScreen = null;
	public TimeshiftResultScreen m_timeshiftResultScreen = null;
	[SerializeField]
	private TutorialResultScreenFree m_tutorialResultScreenFree = new TutorialResultScreenFree();
	[SerializeField]
	private TimeShiftResultSceenFree m_timeshiftResultScreenFree = null;
	[SerializeField]
	private SurvivalMaclerScreen m_survivalMaclerScreen = new SurvivalMaclerScreen();
	public HealthIndicatorEffect m_healthEffect = null;
	public TestSceneButtons m_testSceneButtons = null;
	[SerializeField]
	private Atlas m_atlas = null;
	[SerializeField]
	private Atlas m_atlasGamepad = null;
	[SerializeField]
	private Atlas m_atlasKeyboard = null;
	[SerializeField]
	private QualityManager.TexturePreference m_texturePreference = new QualityManager.TexturePreference { m_useManualSettings = true, m_highTexture = false };
	[SerializeField]
	private CreditsScreen m_creditsScreen = null;
	[SerializeField]
	private HUDMultiPlayer m_HUDMultiplayer = null;

	//Flags for enabling/disabling some elements.
	private bool m_comboCounterEnabled = true;
	/// <summary>
	/// These flags are changed only by the setters and by OnPlayerDead. Most of them hide an
	/// element in Draw while it still ticks; the run and tip button flags also stop their Tick.
	/// </summary>
	private bool m_healthEnabled = true;
	private bool m_healthEffectsEnabled = true;
	private bool m_runButtonEnabled = true;
	private bool m_tipButtonsEnabled = true;
	private bool m_enemyHealthEnabled = true;
	private bool m_hudMultiplayerEnabled = true;

	// Current game mode
	private GameManager.State m_gameMode = GameManager.State.Number;

	/// <summary>
	/// Shared by the pause menu and the mode screens for joystick selection; Init binds it to the
	/// input controller before any screen registers items.
	/// </summary>
	private UIJoystickProcessor m_joystickProcessor = new UIJoystickProcessor();

    public void Init()
    {
		// Must come first: the InitSelectableItems calls below register items with this processor.
		m_joystickProcessor.Init(SingletonGameObject<JoystickInputController>.Instance, new SimpleDirectionSelector());
		m_joystickProcessor.EventItemChanged += OnSelectedItemChanged;
		SingletonGameObject<JoystickInputController>.Instance.InitVibrate();

		m_gameMode = SingletonGameObject<GameManager>.Instance.GetState();

		// GetAtlas also initializes on demand, so the atlas is set up only once, whichever of the
		// two runs first.
		if(!m_atlas.IsInited())
		{
			m_atlas.Init(m_texturePreference);
		}

		m_bloodSpots.Init();
		m_comboCounter.Init();
		m_playerHealthBar.Init();
		m_mainButton.Init();
		m_menuButton.Init();
		m_recordButton.Init();
		m_recordEditButtonRTRating.Init(m_atlas);
		m_pauseMenu.Init();
		m_pauseMenu.InitSelectableItems(m_joystickProcessor);
		m_staminaBar.Init();
		m_tipButtons.Init();
		m_wreath.Init();
		m_timer.Init();
		m_healthEffect.Init();
		m_blackScreen.Init();
		m_testSceneButtons.Init();

		SingletonManual<SoundManager>.Instance.ApplySoundSettings();

		// Per-mode screens. Time-shift uses the survival screen, the time-shift result screen and
		// the multiplayer HUD, with no enemy health bar. Single, tutorial and cutscene modes use
		// the standard screens and the enemy bar. Real-time multiplayer uses the survival screen,
		// the standard result screen, the enemy bar and the multiplayer HUD. A test scene gets
		// only the enemy bar.
		if(EnumHelpers.IsMPTimeShiftMode(m_gameMode))
		{
			m_survivalMaclerScreen.Init();
			m_survivalMaclerScreen.InitSelectableItems(m_joystickProcessor);
			m_timeshiftResultScreen.Init();
			m_timeshiftResultScreen.InitSelectableItems(m_joystickProcessor);
			m_HUDMultiplayer.Init(m_atlas, m_gameMode);
			m_HUDMultiplayer.InitSelectableItems(m_joystickProcessor);
		}
		else if(EnumHelpers.IsSingleMode(m_gameMode) || EnumHelpers.IsTutorial(m_gameMode) || EnumHelpers.IsCutscene(m_gameMode))
		{
			m_maclerScreen.Init();
			m_maclerScreen.InitSelectableItems(m_joystickProcessor);
			m_resultScreen.Init();
			m_resultScreen.InitSelectableItems(m_joystickProcessor);
			m_enemyHealthbar.Init(m_atlas);
			
		}
		else if(EnumHelpers.IsMPRealTimeMode(m_gameMode))
		{			
			m_survivalMaclerScreen.Init();
			m_survivalMaclerScreen.InitSelectableItems(m_joystickProcessor);
			m_resultScreen.Init();
			m_resultScreen.InitSelectableItems(m_joystickProcessor);
			m_enemyHealthbar.Init(m_atlas);
			m_HUDMultiplayer.Init(m_atlas, m_gameMode);
			m_HUDMultiplayer.InitSelectableItems(m_joystickProcessor);

			// Removed again in the real-time branch of DeInit, which looks up the player through
			// the same GetPlayer call.
			SingletonManual<CharacterManager>.Instance.GetPlayer().EventCharacterDead += OnPlayerDead;
		}
		else if(EnumHelpers.IsTestScene(m_gameMode))
		{
			m_enemyHealthbar.Init(m_atlas);
		}
    }

	/// <summary>
	/// Selectable items are deregistered before each owner's DeInit. The processor is torn down
	/// last, once no screen still holds items in it.
	/// </summary>
	public void DeInit()
    {
		m_wreath.DeInit();
		m_tipButtons.DeInit();
		m_staminaBar.DeInit();
		m_pauseMenu.DeInitSelectableItems(m_joystickProcessor);
		m_pauseMenu.DeInit();
		m_menuButton.DeInit();
		m_recordButton.DeInit();
		m_recordEditButtonRTRating.DeInit();
		m_mainButton.DeInit();
		m_playerHealthBar.DeInit();
		m_comboCounter.DeInit();
		m_bloodSpots.DeInit();
		m_timer.DeInit();
		m_healthEffect.DeInit();
		m_blackScreen.DeInit();
		m_testSceneButtons.DeInit();

		if(EnumHelpers.IsMPTimeShiftMode(m_gameMode))
		{
			m_survivalMaclerScreen.DeInitSelectableItems(m_joystickProcessor);
			m_survivalMaclerScreen.DeInit();
			m_timeshiftResultScreen.DeInitSelectableItems(m_joystickProcessor);
			m_timeshiftResultScreen.DeInit();
			m_HUDMultiplayer.DeInitSelectableItems(m_joystickProcessor);
			m_HUDMultiplayer.DeInit();
		}
		else if (EnumHelpers.IsMPRealTimeMode(m_gameMode))
		{
			SingletonManual<CharacterManager>.Instance.GetPlayer().EventCharacterDead -= OnPlayerDead;

			m_HUDMultiplayer.DeInitSelectableItems(m_joystickProcessor);
			m_HUDMultiplayer.DeInit();
			m_survivalMaclerScreen.DeInitSelectableItems(m_joystickProcessor);
			m_survivalMaclerScreen.DeInit();
			m_enemyHealthbar.DeInit();
			m_resultScreen.DeInitSelectableItems(m_joystickProcessor);
			m_resultScreen.DeInit();
		}
		else if(EnumHelpers.IsSingleMode(m_gameMode) || EnumHelpers.IsTutorial(m_gameMode) || EnumHelpers.IsCutscene(m_gameMode))
		{
			m_maclerScreen.DeInitSelectableItems(m_joystickProcessor);
			m_maclerScreen.DeInit();
			m_resultScreen.DeInitSelectableItems(m_joystickProcessor);
			m_resultScreen.DeInit();
			m_enemyHealthbar.DeInit();
		}

		SingletonGameObject<JoystickInputController>.Instance.DeInitVibrate();
		// Unsubscribed before the processor's DeInit so that no change event reaches this handler
		// during teardown.
		m_joystickProcessor.EventItemChanged -= OnSelectedItemChanged;
		m_joystickProcessor.DeInit();
    }

	/// <summary>
	/// Any selection change, on any screen, plays the MoveForward sound through the pause menu.
	/// </summary>
	private void OnSelectedItemChanged(ISelectableItem item)
	{
		m_pauseMenu.OnButtonPressed(FrontendManager.SoundType.MoveForward);
	}

	/// <summary>
	/// In real-time multiplayer, the player's death hides the combo counter, health, stamina and
	/// wreath, enemy health and boosters, and stops the run and tip buttons both ticking and
	/// drawing.
	/// </summary>
	private void OnPlayerDead(Character c, CharacterDeadInfo info)
	{
		SetComboCounter(false);
		SetHealth(false);
		SetRunButton(false);
		SetTipButtons(false);
		SetEnemyHealth(false);
		HUDMultiPlayerElement.SetShowBoostersEnabled(false);
	}

	public void Disable()
	{
		m_enabled = false;
	}

	public void Enable()
	{
		m_enabled = true;
	}

	public void Tick()
	{
		m_tipButtons.TickAccelerateButton();
		m_blackScreen.Tick();
		m_testSceneButtons.Tick();

		// While the HUD is disabled, only the pause menu keeps updating, so it can still be used.
		if(!m_enabled)
		{
			m_pauseMenu.Tick();
			return;
		}

		if(SingletonGameObject<MessageBoardManager>.Instance.IsActive())
		{
			SingletonGameObject<MessageBoardManager>.Instance.Tick();
		}
		// After game over, only the pause menu, the mode's result screen and the end-game wreath
		// and health effect update.
		if(SingletonManual<GameOverManager>.Instance.IsGameOver())
		{
			m_pauseMenu.Tick();
			if(EnumHelpers.IsMPTimeShiftMode(m_gameMode))
			{
				m_timeshiftResultScreen.Tick();
			}
			else
			{
				m_resultScreen.Tick();
			}
			m_healthEffect.TickGameEnd();
			m_wreath.TickGameEnd();
		}
		else
		{
			if(EnumHelpers.IsMPRealTimeMode(m_gameMode))
			{
				m_survivalMaclerScreen.Tick();
				if(!m_survivalMaclerScreen.IsEnabled())
				{
					m_HUDMultiplayer.Tick();
				}
				// During pregame screens only a reduced set of elements updates, and the return
				// skips the bars, counters and buttons below.
				if(m_HUDMultiplayer.HUDPvPMode.IsPregameScreens)
				{
					m_menuButton.Tick();
					m_pauseMenu.Tick();
					m_bloodSpots.Tick();
					m_healthEffect.Tick();
					if(!m_pauseMenu.IsEnabled())
					{
						m_recordEditButtonRTRating.Tick();
					}
					return;
				}
				else
				{
					m_enemyHealthbar.Tick();
				}
			}
			else if(EnumHelpers.IsMPTimeShiftMode(m_gameMode))
			{
				m_survivalMaclerScreen.Tick();
				if(!m_survivalMaclerScreen.IsEnabled())
				{
					m_HUDMultiplayer.Tick();
				}
			}
			else
			{
				m_maclerScreen.Tick();
				m_enemyHealthbar.Tick();
				m_timer.Tick();
			}

			// Record button choice: outside real-time mode, always the plain record button. In
			// real-time mode it is the rating edit button while pregame screens are up and the
			// pause menu is closed, otherwise the plain button unless IsRaitingTableOnly is set.
			if(!EnumHelpers.IsMPRealTimeMode(m_gameMode))
			{
				m_recordButton.Tick();
			}
			else if(m_HUDMultiplayer.HUDPvPMode.IsPregameScreens && m_pauseMenu.IsEnabled() == false)
			{
				m_recordEditButtonRTRating.Tick();
			}
			else if(m_HUDMultiplayer.HUDPvPMode.IsRaitingTableOnly == false)
			{
				m_recordButton.Tick();
			}

			m_bloodSpots.Tick();
			m_playerHealthBar.Tick();
			m_staminaBar.Tick();
			m_wreath.Tick();
			m_comboCounter.Tick();
			if(m_tipButtonsEnabled)
			{
				m_tipButtons.Tick();
			}
			if(m_healthEffectsEnabled)
			{
				m_healthEffect.Tick();
			}
			m_pauseMenu.Tick();
			if(m_runButtonEnabled)
			{
				m_mainButton.Tick();
			}
			// The menu button is inactive while either macler screen is shown.
			if(m_maclerScreen.IsEnabled() == false && m_survivalMaclerScreen.IsEnabled() == false)
			{
				m_menuButton.Tick();
			}

			m_tipButtons.TickSkipButton();
		}
	}

	public void Draw()
    {
		bool timeshiftResultScreenEnabled = m_timeshiftResultScreen.IsEnabled();
		// Because of short-circuit evaluation, MessageBoardManager.Draw(true) runs only when no
		// macler, pause or result screen is enabled. The checks after it only decide whether its
		// result is acted on, and in real-time mode the board is still drawn but its answer is
		// ignored.
		if(!m_maclerScreen.IsEnabled() && !m_pauseMenu.IsEnabled() && !m_resultScreen.IsEnabled()  && SingletonGameObject<MessageBoardManager>.Instance.Draw(true) && !timeshiftResultScreenEnabled && !m_survivalMaclerScreen.IsEnabled() && !EnumHelpers.IsMPRealTimeMode(m_gameMode))
		{
			bool ok = SingletonGameObject<MessageBoardManager>.Instance.GetMessageState() == MessageBoardManager.MessageBoardState.Ok;
			switch(SingletonGameObject<MessageBoardManager>.Instance.GetMessageType())
			{
			case MessageBoardManager.Messages.HandfightWithSpiculus:
				if(ok == true)
				{
					SingletonGameObject<GameManager>.Instance.SetHandfightWithSpiculus(ok);
					// Removes every weapon that is not a handfight weapon. i moves on only past
					// kept weapons, so after a destroy the same index is read again, and the loop
					// ends only if DestroyWeapon shrinks the list. Example: [sword, fist, shield]
					// becomes [fist, shield], i moves to 1, then shield is destroyed, leaving
					// [fist].
					for(int i=0;i<SingletonManual<WeaponManager>.Instance.GetWeapons().Count;)
					{
						if(SingletonManual<WeaponManager>.Instance.GetWeapons()[i].IsHandfight())
						{
							++i;
							continue;
						}

						SingletonManual<WeaponManager>.Instance.DestroyWeapon(SingletonManual<WeaponManager>.Instance.GetWeapons()[i], true, false);						
						continue;
					}
				}
				break;

			
			case MessageBoardManager.Messages.RateUs:
				break;

			case MessageBoardManager.Messages.MPKickedFromServer:
			case MessageBoardManager.Messages.MPTryRestoreConnection:
				break;

			// Any message type not listed triggers an assert.
			default:
				Assert.Throw("Unknown MessageBoard type " + SingletonGameObject<MessageBoardManager>.Instance.GetMessageType());
				break;
			}
		}

		m_tipButtons.DrawAccelerateButton();
		m_blackScreen.Draw();

		// Disabled HUD: only the pause menu is drawn, matching Tick.
		if(!m_enabled)
		{
			m_pauseMenu.Draw();
			return;
		}

        if(SingletonManual<GameOverManager>.Instance.IsGameOver())
        {
			m_pauseMenu.Draw();
			if(EnumHelpers.IsMPTimeShiftMode(m_gameMode))
			{
				m_timeshiftResultScreen.Draw();
			}
			else
			{
				m_resultScreen.Draw();
			}

			if(EnumHelpers.IsMPTimeShiftMode(m_gameMode))
			{
				m_HUDMultiplayer.HUDSurvivalMode.DrawGameEnd();
			}
			m_wreath.DrawGameEnd();
			m_healthEffect.DrawGameEnd();
			m_creditsScreen.DrawInGame();
        }
		else
		{
			// A fully opaque black screen hides the rest of the HUD, and the return also skips the
			// test-scene buttons at the end.
			if(m_blackScreen.IsFullFilled())
			{
				return;
			}

			if(m_maclerScreen.IsEnabled() == false && m_survivalMaclerScreen.IsEnabled() == false)
			{
				if(m_comboCounterEnabled)
				{
					m_comboCounter.Draw();
				}
				if(m_runButtonEnabled)
				{
					m_mainButton.Draw();
				}
				if(m_tipButtonsEnabled)
				{
					m_tipButtons.Draw();
				}
			}
			// The enemy health bar and timer are not drawn in time-shift mode or while a macler
			// screen covers the view. m_enemyHealthEnabled hides the bar only.
			if(!EnumHelpers.IsMPTimeShiftMode(m_gameMode) && m_maclerScreen.IsEnabled() == false && m_survivalMaclerScreen.IsEnabled() == false)
			{
				if(m_enemyHealthEnabled)
				{
					m_enemyHealthbar.Draw();
				}
				m_timer.Draw();
			}
			if(m_pauseMenu.IsEnabled() == false)
			{
				// Both multiplayer modes draw the survival variant; every other mode draws the
				// standard macler screen.
				if(EnumHelpers.IsMPTimeShiftMode(m_gameMode) || EnumHelpers.IsMPRealTimeMode(m_gameMode))
				{
					m_survivalMaclerScreen.Draw();
				}
				else
				{
					m_maclerScreen.Draw();
				}
				if(m_healthEnabled)
				{
					m_playerHealthBar.Draw();
					m_staminaBar.Draw();
					m_wreath.Draw();
				}
			}
			if(m_maclerScreen.IsEnabled() == false && m_survivalMaclerScreen.IsEnabled() == false)
			{
				m_menuButton.Draw();
				if(m_healthEffectsEnabled)
				{
					m_healthEffect.Draw();
				}
			}
			if(!EnumHelpers.IsMPRealTimeMode(m_gameMode))
			{
				m_recordButton.Draw();
			}
			else if(m_HUDMultiplayer.HUDPvPMode.IsPregameScreens && m_pauseMenu.IsEnabled() == false)
			{
				m_recordEditButtonRTRating.Draw();
			}
			else if(m_HUDMultiplayer.HUDPvPMode.IsRaitingTableOnly == false)
			{
				m_recordButton.Draw();
			}
			m_tipButtons.DrawSkipButton();
			m_bloodSpots.Draw();
			m_pauseMenu.Draw();
		}

		if(SingletonGameObject<GameManager>.Instance.IsTestScene())
		{
			m_testSceneButtons.Draw();
		}
	}

	/// <summary>
	/// A second draw pass, used only for the multiplayer HUD. It skips drawing when the HUD is
	/// disabled, after game over or under a full black screen. Real-time mode gates it on
	/// m_hudMultiplayerEnabled, time-shift mode on m_healthEnabled.
	/// </summary>
	public void Draw2()
	{
		if(!m_enabled)
		{
			return;
		}

		if(SingletonManual<GameOverManager>.Instance.IsGameOver())
        {
        }
		else
		{
			if(m_blackScreen.IsFullFilled())
			{
				return;
			}

			if(EnumHelpers.IsMPRealTimeMode(m_gameMode))
			{
				if(m_hudMultiplayerEnabled)
				{
					m_HUDMultiplayer.Draw();
				}
			}
			else if(EnumHelpers.IsMPTimeShiftMode(m_gameMode) && m_healthEnabled)
			{
				m_HUDMultiplayer.Draw();
			}
		}
	}

	/// <summary>
	/// Sends the request to the time-shift result screen or the standard one, matching the screen
	/// Init set up for the cached mode.
	/// </summary>
	public void SetActiveResultScreen(bool active, GameEndOptions e = null)
	{
		if(EnumHelpers.IsMPTimeShiftMode(m_gameMode))
		{
			m_timeshiftResultScreen.SetActive(active, e);
		}
		else
		{
			m_resultScreen.SetActive(active, e);
		}
	}

	public void SetActiveCredits()
	{
		m_creditsScreen.Init(true);
		m_creditsScreen.Appear();
	}

	public void SkipCutsceneEnabled(bool enable)
	{
		m_tipButtons.SkipCutsceneEnabled(enable);
	}

	/// <summary>
	/// Each call advances the credits screen through TickInGame, so the query also updates it; its
	/// result is returned unchanged.
	/// </summary>
	public bool IsNotActiveCredits()
	{
		return m_creditsScreen.TickInGame();
	}

#region Setters

	public TestSceneButtons GetTestSceneButtons()
	{
		return m_testSceneButtons;
	}

	public void SetComboCounter(bool enabled)
	{
		m_comboCounterEnabled = enabled;
	}

	public void SetHealth(bool enabled)
	{
		m_healthEnabled = enabled;
	}

	/// <summary>
	/// Unlike the other setters, this one also applies the state to the effect itself right away.
	/// </summary>
	public void SetHealthEffects(bool enabled)
	{
		m_healthEffectsEnabled = enabled;
		m_healthEffect.SetActive(enabled);
	}

	/// <summary>
	/// No flag here; visibility is set directly on the button, which keeps ticking and drawing
	/// under its own control.
	/// </summary>
	public void SetMenuButton(bool enabled)
    {
		m_menuButton.SetVisible(enabled);
    }

	public void SetRunButton(bool enabled)
	{
		m_runButtonEnabled = enabled;
	}

	public void SetTipButtons(bool enabled)
	{
		m_tipButtonsEnabled = enabled;
	}

	public void SetEnemyHealth(bool enabled)
	{
		m_enemyHealthEnabled = enabled;
	}

	public void SetHudMultiplayerEnabled(bool enabled)
	{
		m_hudMultiplayerEnabled = enabled;
	}

	/// <summary>
	/// Lazy initialization lets callers get a ready atlas even before Init. The gamepad and
	/// keyboard atlases below are returned as they are, with no initialization.
	/// </summary>
	public Atlas GetAtlas()
	{
		if (!m_atlas.IsInited())
		{
			m_atlas.Init(m_texturePreference);
		}

		return m_atlas;
	}

	public Atlas GetAtlasGamepad()
	{
		return m_atlasGamepad;
	}

	public Atlas GetAtlasKeyboard()
	{
		return m_atlasKeyboard;
	}
#endregion


	public BlackScreen GetBlackScreen() { return m_blackScreen; }
	public HUDMultiPlayer HUDMultiPlayerElement{get { return m_HUDMultiplayer; }}
	public MainButton MainButton {get { return m_mainButton; }}
	public TimeShiftResultSceenFree TimeShiftResultSceenFree {get { return m_timeshiftResultScreenFree; }}
	public SurvivalMaclerScreen SurvivalMaclerScreen {get { return m_survivalMaclerScreen; }}
	public MaclerScreen MaclerScreen {get { return m_maclerScreen; }}

	public UIJoystickProcessor JoystickProcessor
	{
		get { return m_joystickProcessor; }
	}
}
