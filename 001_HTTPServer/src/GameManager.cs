/*
 * Drives the game's top-level flow as a singleton that spans scenes. The Play methods set the
 * level, mode flags and State, arm a one-shot resolution change and ask LoadingScreen for a scene;
 * OnLevelLoaded then runs BeginGame, which opens a GameSession and raises EventGameBegin. EndGame
 * closes that session, logs analytics, advances story progress on a win at the frontier level and
 * saves the Profile. Methods that leave a running match first force EndGame with a defeat event,
 * so m_gameEnded stays in step. Cutscenes chain through FinishCutscene, and a scene opened outside
 * this flow is recognized by CheckingEntryState while State is still Number.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.SceneManagement;


public class GameManager : SingletonGameObject<GameManager>
{
    #region Fields and Properties

    /// <summary>
    /// Scene names indexed by story level: PlayLevel runs index 0 as Tutorial and loads
    /// m_scenes[level] through QualityManager.GetLevelName, and the last index counts as the final
    /// battle.
    /// </summary>
    [SerializeField] private List<string>  m_scenes = new List<string>();
    /// <summary>
    /// Passed to ExperienceCollector.Init in BeginGame; PlayLevel and SetHandfightWithSpiculus set
    /// it, the benchmark, multiplayer and time-shift starts clear it, and RestartCurrentLevel
    /// clears it for the final battle.
    /// </summary>
    private bool m_handfight = false;
    /// <summary>
    /// Starts true so that a first PlayMainMenu or restart does not try to end a match that never
    /// began; BeginGame clears it and EndGame sets it again.
    /// </summary>
    private bool m_gameEnded = true;
    /// <summary>
    /// Number means no state has been chosen yet, which is what CheckingEntryState looks for on
    /// every Update.
    /// </summary>
    private State m_state = State.Number;
    /// <summary>
    /// Number here means no cutscene has been chosen, and FinishCutscene's switch rejects it.
    /// </summary>
    private Cutscenes m_curCutscene = Cutscenes.Number;
    /// <summary>
    /// Holds a session only between BeginGame and EndGame of a non-tutorial match; it stays null
    /// during tutorial and test scenes.
    /// </summary>
    private GameSession m_currentSession = null;
    /// <summary>
    /// Created only for single-mode matches and never reset to null here, so afterwards it still
    /// refers to the last single-mode collector.
    /// </summary>
    private ExperienceCollector m_experience = null;
    /// <summary>
    /// Story level index into m_scenes; PlayTimeShift sets it to -1, and the benchmark and
    /// multiplayer starts set it to 0.
    /// </summary>
    private int m_currentLevel = 0;
    private bool m_isTournament;
	
	/// <summary>
	/// Keep the arguments of the last StartReolutionChanging call until LoadingScreen raises
	/// EventStartLoadingEmptyScene, where OnStartLoadingEmptyScene applies them.
	/// </summary>
	private bool m_resolutionChangeHalf;
	private bool m_resolutionChangeFaked;

    public bool IsGameEnded
    {
        get { return m_gameEnded; }
    }

    #endregion Fields and Properties
    #region Events

    /// <summary>
    /// Raised from EndGame only outside tutorial mode, before StarCollector, the experience
    /// collector and the session handle the end.
    /// </summary>
    public event System.Action<GameEndOptions> EventGameEnded = null;
    /// <summary>
    /// Raised from BeginGame only outside tutorial mode, after the session, the experience
    /// collector and the achievements are set up.
    /// </summary>
    public event System.Action<GameOptions> EventGameBegin = null;

    #endregion Events
    #region System methods

	/// <summary>
	/// Calls to Log are removed at compile time unless DEBUG_GAME_MANAGER is defined, so their
	/// argument strings are never built in other builds.
	/// </summary>
	[Conditional("DEBUG_GAME_MANAGER")]
	private void Log(string msg)
	{
	}

    protected override void Init()
    {
        CrashReporter.InitInstance();
        PredictionManager.InitInstance();
        DebugMenu<IGDebugMenu>.InitInstance();
        JoystickInputController.InitInstance();

        // Checked only when a signature is already stored, so from here CheckDebugMenu always
        // takes its local verification branch and never asks the server.
        if (Profile.Instance.GetCurrentSettings().GetDebugMenuSign().Length != 0)
            CheckDebugMenu();

        SNManager.Instance.CancelLocalNotifications();
        ParseHelper.InitInstance();
    }

    /// <summary>
    /// Only the joystick controller is freed here; the other singletons created in Init are not
    /// touched.
    /// </summary>
    protected override void DeInit()
    {
        JoystickInputController.FreeInstance();
    }

    #endregion System methods
    #region Custom methods

    /// <summary>
    /// Starts a match once its scene is ready: OnLevelLoaded calls it after a Play load, and
    /// CheckingEntryState schedules it when a battle scene was opened directly.
    /// </summary>
    private void BeginGame()
    {
        SceneHelper.Instance.ScheduleAction(() => CursorController.Instance.IsNeedShowCursor = false, 0f, SceneHelper.ActionType.Simple);

        if (IsSingleMode())
            Flurry.LogEvent("BeginGame_OnArena_" + GetScenes()[GetCurrentLevel()]);

        // Cleared before any listener runs, so code reacting to GameBegin already sees IsGameEnded
        // as false.
        m_gameEnded = false;

        ScenarioManager.Instance.Events.GameBegin();

        CurrentSettings userSettings = Profile.Instance.GetCurrentSettings();
        // Counts started matches for the rate message and saves at once, so the count is kept even
        // if the match never reaches EndGame.
        int counter = userSettings.GetCounterLevelToShowRateMessage();
        userSettings.SetCounterLevelToShowRateMessage(++counter);
        Profile.Instance.SaveAll();

        // Outside tutorial the crowd reward area follows the story level; the tutorial branch
        // further down takes it from the begin event instead.
        if (!IsTutorial())
        {
            // Область получения наград
            CrowdManager.Instance.m_crowdAward.SetAreaLevel(m_currentLevel);

            // Flurry
            if (IsSingleMode() && Profile.Instance.GetStoryProgress().IsFirstLaunch(GetCurrentLevel()))
            {
                // Logged only the first time this level is launched in single mode, as two events:
                // character stats first, then money and equipment, with "none" for an empty hand.
                Profile profile = Profile.Instance;
                CharacterHuman player = CharacterManager.Instance.GetPlayer();

                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("Level", profile.GetExperience().GetLevel().ToString());
                parameters.Add("RPGHealth", profile.GetSkills().GetHealth().ToString());
                parameters.Add("RPGDeffence", profile.GetSkills().GetDefence().ToString());
                parameters.Add("RPGStamina", profile.GetSkills().GetStamina().ToString());
                parameters.Add("RPGAttack", profile.GetSkills().GetAttack().ToString());
                parameters.Add("Experience", profile.GetExperience().GetExperience().ToString());
                Flurry.LogParams("OnStartArena_" + GetScenes()[GetCurrentLevel()] + "_1", parameters);

                // The dictionary is reused for the second event and Dictionary.Add throws on a key
                // that is already present, so it must be cleared first.
                parameters.Clear();
                parameters.Add("Denarius", profile.GetMoney().GetDenarius().ToString());
                parameters.Add("Gold", profile.GetMoney().GetGold().ToString());
                parameters.Add("WeaponLeft", player.GetWeaponLeft() == null ? "none" : player.GetWeaponLeft().GetName());
                parameters.Add("WeaponRight", player.GetWeaponRight() == null ? "none" : player.GetWeaponRight().GetName());
                parameters.Add("Armor", player.GetArmorName());
                parameters.Add("Helmet", player.GetHelmetName());
                Flurry.LogParams("OnStartArena_" + GetScenes()[GetCurrentLevel()] + "_2", parameters);
            }
        }

        // Every non-tutorial mode gets a GameSession, but only single mode gets an experience
        // collector and Macler items, which EndGame's single-mode branches then read.
        if (!IsTutorial())
        {
            m_currentSession = new GameSession();
            // The session is initialized before EventGameBegin fires, so listeners calling
            // GetCurrentSession get the new session.
            m_currentSession.Init();

            if (IsSingleMode())
            {
                m_experience = new ExperienceCollector();
                m_experience.Init(IsHandfight());

                ShopManager.Instance.InitMaclerItems();
            }

            AchievementManager.Instance.OnGameBegin();

            if (EventGameBegin != null)
                EventGameBegin(ScenarioManager.Instance.Events.GetGameBeginEvent());
        }
        else
        {
            // Tutorial and test scenes get no session; only the crowd reward area is set, from the
            // begin event's area level.
            CrowdManager.Instance.m_crowdAward.SetAreaLevel(ScenarioManager.Instance.Events.GetGameBeginEvent().GetAreaLevel());
        }
    }

    /// <summary>
    /// Finishes the running match: marks it ended, notifies listeners and the session, logs
    /// analytics, advances the story on a win at the frontier, then saves and refreshes
    /// leaderboards. Callers that abandon a match pass a defeat event typed MainMenu or Restart and
    /// call GameOverManager.OnGameEnded first.
    /// </summary>
    public void EndGame(GameEndOptions gameEndOptions)
    {
        // Marked ended before any notification, so listeners checking IsGameEnded see the final
        // state.
        CursorController.Instance.IsNeedShowCursor = true;
        m_gameEnded = true;

        if (IsSingleMode())
            Flurry.LogEvent(gameEndOptions.GetEndType() + "_OnArena_" + GetScenes()[GetCurrentLevel()]);

        // Shared by the finish-arena logs below; it may still hold the single-mode finish entries
        // when the first-win block clears it.
        Dictionary<string, string> parameters = new Dictionary<string, string>();
		
		if (!IsTutorial())
		{
            // Listeners run before StarCollector, the experience collector and the session settle
            // the match, so they see values from before settlement.
            if (EventGameEnded != null)
                EventGameEnded(gameEndOptions);

            if (IsSingleMode())
            {
                StarCollector.Instance().SessionEnd(gameEndOptions);
                m_experience.EndGame(gameEndOptions);
            }

            m_currentSession.GameEnd(gameEndOptions);
            AchievementManager.Instance.OnGameEnd();

            if (IsSingleMode())
            {
                // Replay money is logged on a defeat or on a win below the story frontier. With
                // frontier 7, winning level 5 logs it, winning level 7 does not, and losing level
                // 7 does.
                if (!gameEndOptions.IsVictory() || GetCurrentLevel() < Profile.Instance.GetStoryProgress().GetCurrentLevel())
                    parameters.Add("EarnedForReplayments", m_experience.GetGameEndMoney().ToString());

                parameters.Add("RentedForSum", HudManager.Instance.m_maclerScreen.GetRentedForSum().ToString());
                parameters.Add("AccomplishedLaurelChallenges", Profile.Instance.GetStoryProgress().GetLevelProgress(GetCurrentLevel()).GetStarsCount().ToString());
                // Whole seconds since the session started; it is read before DeInit and the null
                // assignment below drop the session.
                parameters.Add("PlayTime", ((int)(UnityEngine.Time.time - m_currentSession.GetStartTime())).ToString());
                Flurry.LogParams("OnFinishArena_" + GetScenes()[GetCurrentLevel()], parameters);
            }

            // Released and dropped here, so the next BeginGame always builds a fresh session.
            m_currentSession.DeInit();
            m_currentSession = null;
		}
        
        if (IsSingleMode() || IsTutorial() )
        {
            // Only a win on the current frontier level advances the story; replaying an earlier
            // level leaves progress unchanged. A tutorial win at the frontier advances it too, but
            // skips the analytics.
            if (gameEndOptions.IsVictory() && GetCurrentLevel() == Profile.Instance.GetStoryProgress().GetCurrentLevel())
            {
                if (!IsTutorial())
                {
                    Profile profile = Profile.Instance;
                    CharacterHuman player = CharacterManager.Instance.GetPlayer();
                    parameters.Clear();

                    parameters.Add("Level", profile.GetExperience().GetLevel().ToString());
                    parameters.Add("RPGHealth", profile.GetSkills().GetHealth().ToString());
                    parameters.Add("RPGDeffence", profile.GetSkills().GetDefence().ToString());
                    parameters.Add("RPGStamina", profile.GetSkills().GetStamina().ToString());
                    parameters.Add("RPGAttack", profile.GetSkills().GetAttack().ToString());
                    parameters.Add("Experience", profile.GetExperience().GetExperience().ToString());
                    parameters.Add("CurrentHealthInPercent", ((int)player.GetHealth().GetCurrentHealthInPercent()).ToString());
                    Flurry.LogParams("OnFinishArena_" + GetScenes()[GetCurrentLevel()] + "_1", parameters);

                    parameters.Clear();
                    parameters.Add("Denarius", profile.GetMoney().GetDenarius().ToString());
                    parameters.Add("Gold", profile.GetMoney().GetGold().ToString());
                    parameters.Add("WeaponLeft", player.GetWeaponLeft() == null ? "none" : player.GetWeaponLeft().GetName());
                    parameters.Add("WeaponRight", player.GetWeaponRight() == null ? "none" : player.GetWeaponRight().GetName());
                    parameters.Add("Armor", player.GetArmorName());
                    parameters.Add("Helmet", player.GetHelmetName());
                    parameters.Add("StarsCompleted", profile.GetStoryProgress().GetLevelProgress(GetCurrentLevel()).GetStarsCount().ToString());
                    parameters.Add("DenariiPurchasedForRealMoney", HudManager.Instance.m_maclerScreen.GetDenariiPurchasedForReal().ToString());
                    parameters.Add("GoldPurchasedForRealMoney", HudManager.Instance.m_maclerScreen.GetGoldPurchasedForReal().ToString());
                    Flurry.LogParams("OnFinishArena_" + GetScenes()[GetCurrentLevel()] + "_2", parameters);
                }

                // Moves the frontier on; PlayStory later reads the story progress's current level
                // back into m_currentLevel.
                Profile.Instance.GetStoryProgress().UpdateNextLevel();
            }
        }

        // Saved in every state, including tutorial and multiplayer matches.
        Profile.Instance.SaveAll();

        LeaderbordsManager.Instance.FillLeaderboards();

        // IsTutorial is also true for TestScene, so a test-scene win starts this cutscene as well;
        // it opens the chain that FinishCutscene walks.
        if (IsTutorial() && gameEndOptions.IsVictory())
            PlayCutscene(Cutscenes.DeathFromSpiculus);
    }

    private void UnloadUnusedAssets()
    {
        ResourcesProvider.UnloadUnusedAssets();
    }

    /// <summary>
    /// Called when a cutscene ends or is skipped (OnBack passes true). It logs the outcome, resets
    /// slow motion and the sleep timeout, then picks the next step from m_curCutscene.
    /// </summary>
    public void FinishCutscene(bool skip)
    {
        Flurry.LogEvent(m_curCutscene + (skip ? "Skiped" : "Viewed"));
        SlowmotionManager.Instance.Reset();
        // Undoes the NeverSleep that PlayCutscene set.
        Screen.sleepTimeout = SleepTimeout.SystemSetting;

        switch (m_curCutscene)
        {
            case Cutscenes.Opening:
                FrontendAsyncLoad loader = GameObject.Find("AsyncLoad").GetComponent<FrontendAsyncLoad>();

                // A skip uses the sword-down exit and unloads unused assets at once; a full
                // viewing uses the idle exit and schedules the unload 2 seconds later.
                if (skip)
                {
                    loader.SetExit(FrontendManager.AnimationType.SwordDown);
                    UnloadUnusedAssets();
                }
                else
                {
                    loader.SetExit(FrontendManager.AnimationType.SwordIdle);
                    SceneHelper.Instance.ScheduleAction(new System.Action(UnloadUnusedAssets), 2f, SceneHelper.ActionType.Simple);
                }

                SetState(State.MainMenu);
                break;
            case Cutscenes.BeforeEnteringTheArena:
                // withCutscenes is false, so PlayLevel loads the arena instead of choosing this
                // cutscene again.
                PlayLevel(m_currentLevel, false, true, false, IsTournament());
                break;
            case Cutscenes.DeathFromSpiculus:
                // Watched in full, the chain plays DeathFromSpiculus, MercuryAndPluto and
                // MercuryAndPluto2 in turn; skipping any of them goes straight to AfterCutscene.
                if (skip)
                    AfterCutscene();
                else
                    PlayCutscene(Cutscenes.MercuryAndPluto);
                break;
            case Cutscenes.MercuryAndPluto:
                if (skip)
                    AfterCutscene();
                else
                    PlayCutscene(Cutscenes.MercuryAndPluto2);
                break;
            case Cutscenes.MercuryAndPluto2:
                AfterCutscene();
                break;
            case Cutscenes.BeforeTheFinal:
                PlayLevel(m_currentLevel, false, true, false, IsTournament());
                break;
            default:
                Assert.Throw("Unknown cutscene '" + m_curCutscene + "'");
                break;
        }
    }

    /// <summary>
    /// Increments the level, for example from tutorial level 0 to 1, and opens the Macler screen,
    /// where the player goes on to that level.
    /// </summary>
    private void AfterCutscene()
    {
        ++m_currentLevel;
        PlayMacler();
    }

    /// <summary>
    /// Like IsStoneCutter and IsTimeBatle below, this reads the current begin event from
    /// ScenarioManager.
    /// </summary>
    public bool GetAllowBribe()                            { return ScenarioManager.Instance.Events.GetGameBeginEvent().GetAllowBribe(); }
    public int GetCurrentLevel()                           { return m_currentLevel;                                                      }
    public GameSession GetCurrentSession()                 { return m_currentSession;                                                    }
    public ExperienceCollector GetExperienceCollector()    { return m_experience;                                                        }
    public List<string> GetScenes()                        { return m_scenes;                                                            }
    public State GetState()                                { return m_state;                                                             }
    public bool IsCutscene()                               { return m_state == State.Cutscene;                                           }
    public bool IsMainMenu()                               { return m_state == State.MainMenu;                                           }
    public bool IsMPRealTimeMode()                         { return m_state == State.MPRealTimeMode;                                     }
    public bool IsSingleMode()                             { return m_state == State.SingleMode;                                         }
    public bool IsTestScene()                              { return m_state == State.TestScene;                                          }

    public bool IsMPTimeShiftMode()                        { return m_state == State.MPTimeShiftMode;                                    }
    /// <summary>
    /// Survival and glory are decided by the game mode of whichever multiplayer manager matches
    /// State; any other state answers false.
    /// </summary>
    public bool IsSurvival()
    {
        if (IsMPTimeShiftMode())
            return EnumHelpers.IsSurvival(TimeShiftManager.Instance.GetGameMode());

        if (IsMPRealTimeMode())
            return EnumHelpers.IsSurvival(MultiPlayerManager.Instance.GetGameMode());

        return false;
    }

    public bool IsGlory()
    {
        if (IsMPTimeShiftMode())
            return EnumHelpers.IsGlory(TimeShiftManager.Instance.GetGameMode());

        if (IsMPRealTimeMode())
            return EnumHelpers.IsGlory(MultiPlayerManager.Instance.GetGameMode());

        return false;
    }

    /// <summary>
    /// Only real-time multiplayer can be PvP; time-shift and every other state answer false.
    /// </summary>
    public bool IsPvP()
    {
        if (IsMPRealTimeMode())
            return EnumHelpers.IsPvP(MultiPlayerManager.Instance.GetGameMode());

        return false;
    }

    public bool IsHandfight()                              { return m_handfight;                                                         }
    /// <summary>
    /// Gore on the player is allowed solely in real-time multiplayer.
    /// </summary>
    public bool IsPossibleGorePlayer()                     { return IsMPRealTimeMode();                                                  }
    /// <summary>
    /// StoneCutterTime counts both as stone cutter and as a timed battle.
    /// </summary>
    public bool IsStoneCutter()
    {
        return ScenarioManager.Instance.Events.GetGameBeginEvent().GetGameType() == GameOptions.GameType.StoneCutter ||
               ScenarioManager.Instance.Events.GetGameBeginEvent().GetGameType() == GameOptions.GameType.StoneCutterTime;
    }
    public bool IsTimeBatle()
    {
        return ScenarioManager.Instance.Events.GetGameBeginEvent().GetGameType() == GameOptions.GameType.StandartTime ||
               ScenarioManager.Instance.Events.GetGameBeginEvent().GetGameType() == GameOptions.GameType.StoneCutterTime;
    }
    /// <summary>
    /// True at the last scene index; with 21 scenes that is level 20.
    /// </summary>
    public bool IsFinalBattle()                            { return m_currentLevel == m_scenes.Count - 1;                                }
    public bool IsTournament()                             { return m_isTournament;                                                      }
    /// <summary>
    /// TestScene counts as tutorial wherever this is used: no session, no story analytics, and
    /// RestartCurrentLevel never takes its Macler path.
    /// </summary>
    public bool IsTutorial()                               { return m_state == State.Tutorial || m_state == State.TestScene;             }

    /// <summary>
    /// One-shot handler: each Play method subscribes it right before a load, and it unsubscribes
    /// after BeginGame so later loads do not start the match again.
    /// </summary>
    private void OnLevelLoaded(string name)
    {
        BeginGame();
        SingletonGameObject<LoadingScreen>.Instance.EventLevelLoad -= OnLevelLoaded;
    }

    private void OnApplicationPause(bool pause)
    {
        SNManager.Instance.OnPause(pause);
    }

    /// <summary>
    /// Back handling runs in a fixed order: a visible action screen, a load in progress or an
    /// active waiting indicator swallow the key; an open message board or keyboard is closed; only
    /// then does State choose the action.
    /// </summary>
    public void OnBack(string data)
    {
        if (ActionsScreen.TryInstance != null && ActionsScreen.Instance.IsVisible())
            return;

        if (LoadingScreen.Instance.IsLoading())
            return;

        if (WaitingManager.Instance.IsActive())
            return;

        if (MessageBoardManager.Instance.IsActive())
        {
            MessageBoardManager.Instance.ClickCancel(false);
            return;
        }

        if (KeyboardManager.TryInstance != null && KeyboardManager.Instance.IsKeyboardActive())
        {
            KeyboardManager.Instance.HideKeyboard();
            return;
        }

        switch (m_state)
        {
            case State.SingleMode:
            case State.MPTimeShiftMode:
                // Inside a match the frontend takes the key when present. Otherwise the first open
                // screen, in the order Macler, survival Macler, result screen, is closed or
                // continued, and pause is toggled only when none is open.
                if (FrontendManager.TryInstance() != null)
                {
                    FrontendManager.Instance().Back();
                }
                else if (PauseManager.TryInstance != null && HudManager.TryInstance != null)
                {
                    if (HudManager.Instance.MaclerScreen.IsEnabled())
                    {
                        HudManager.Instance.MaclerScreen.OnClose();
                    }
                    else if (HudManager.Instance.SurvivalMaclerScreen.IsEnabled())
                    {
                        HudManager.Instance.SurvivalMaclerScreen.OnClose();
                    }
                    else if (IsSingleMode() && HudManager.Instance.m_resultScreen.IsEnabled())
                    {
                        HudManager.Instance.m_resultScreen.ClickContinue();
                    }
                    else if (IsMPTimeShiftMode() && HudManager.Instance.m_timeshiftResultScreen.IsEnabled())
                    {
                        HudManager.Instance.m_timeshiftResultScreen.ClickMainMenu();
                    }
                    else
                    {
                        // The pause state and the pause menu are switched together, so the menu
                        // matches PauseManager afterwards.
                        PauseManager.Instance.SetPause(!PauseManager.Instance.IsPause());

                        if (PauseManager.Instance.IsPause())
                            HudManager.Instance.m_pauseMenu.Enable();
                        else
                            HudManager.Instance.m_pauseMenu.Disable();
                    }
                }
                break;

            case State.TestScene:
                if (HudManager.TryInstance != null)
                    HudManager.Instance.m_testSceneButtons.SkipTestScene();
                break;

            case State.Tutorial:
                if (PauseManager.TryInstance != null && HudManager.TryInstance != null)
                {
                    PauseManager.Instance.SetPause(!PauseManager.Instance.IsPause());

                    if (PauseManager.Instance.IsPause())
                        HudManager.Instance.m_pauseMenu.Enable();
                    else
                        HudManager.Instance.m_pauseMenu.Disable();
                }
                break;

            case State.MainMenu:
                if (FrontendManager.TryInstance() != null)
                {
                    FrontendManager.Instance().Back();
                }
                break;

            // Back during a cutscene counts as a skip.
            case State.Cutscene:
                FinishCutscene(true);
                break;

            // In real-time multiplayer back only shows or hides the pause menu without calling
            // PauseManager, and is ignored while pregame screens are up and their wait is over.
            case State.MPRealTimeMode:
                if (HudManager.TryInstance != null && HudManager.Instance.m_menuButton.IsAvailableForSelect())
                {
                    HudManager mgr = HudManager.Instance;
                    var hudPvpMode = mgr.HUDMultiPlayerElement.HUDPvPMode;
                    if (hudPvpMode.IsPregameScreens && hudPvpMode.IsWaitingOver)
                        break;

                    if (!HudManager.Instance.m_pauseMenu.IsEnabled())
                        HudManager.Instance.m_pauseMenu.Enable();
                    else
                        HudManager.Instance.m_pauseMenu.Disable();
                }
                break;

            default:
                // ABDownload and Number reach this branch.
                Assert.Throw("Unknown state " + m_state.ToString());
                break;
        }
    }

    /// <summary>
    /// Acts only when called with false: the match is then paused and the pause menu shown, unless
    /// it is real-time multiplayer, the game is over, a menu, Macler screen or message board is
    /// open, the frontend object exists, streaming needs a pause, or this is the test scene.
    /// </summary>
    public void PauseIngameApplication(bool pause)
    {
        if (!pause &&
            !IsMPRealTimeMode() &&
            !GameOverManager.Instance.IsGameOver() &&
            !HudManager.Instance.m_pauseMenu.IsEnabled() &&
            !HudManager.Instance.m_maclerScreen.IsEnabled() &&
            !HudManager.Instance.SurvivalMaclerScreen.IsEnabled() &&
            !MessageBoardManager.Instance.IsActive() &&
            GameObject.Find("/fe_FrontendManager") == null &&
            !StreamingManager.Instance.StreamingRequirePause() &&
            IsTestScene() == false)
        {
            PauseManager.Instance.SetPause(true);
            HudManager.Instance.m_pauseMenu.Enable();
        }
    }

    /// <summary>
    /// Starts the graphics test scene at level 0 with handfight and tournament cleared; half
    /// resolution is armed without faking.
    /// </summary>
    public void PlayBenchmark()
    {
        m_currentLevel = 0;
        m_handfight = false;
        m_isTournament = false;

        SetState(State.TestScene);
		
		StartReolutionChanging(true, false);
        LoadingScreen.Instance.EventLevelLoad += OnLevelLoaded;
        LoadingScreen.Instance.Load(QualityManager.Instance.GetLevelName("TestGraphics"));
    }

    /// <summary>
    /// At experience level 1 the first level-up prompt is flagged before the character screen
    /// opens.
    /// </summary>
    public void PlayCharacter()
    {
        if (SingletonGameObject<Profile>.Instance.GetExperience().GetLevel() == 1)
            SingletonGameObject<Profile>.Instance.GetCurrentSettings().NeedShowFirstLevelUpPlayer = true;

        PlayMainMenu(FrontendManager.Panels.IngameCharacterScreen);
    }

    /// <summary>
    /// Loads the cutscene scene by number: Opening (1) gives cs01 and MercuryAndPluto (4) gives
    /// cs04, while MercuryAndPluto2 and BeforeTheFinal use cs04a and cs11. Half resolution is
    /// rolled back, and the screen stays awake until FinishCutscene.
    /// </summary>
    public void PlayCutscene(Cutscenes cutscene)
    {
        SetState(State.Cutscene);

        m_curCutscene = cutscene;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

		StartReolutionChanging(false, false);

        if (m_curCutscene == Cutscenes.MercuryAndPluto2)
            LoadingScreen.Instance.Load("cs04a");
        else if (m_curCutscene == Cutscenes.BeforeTheFinal)
            LoadingScreen.Instance.Load("cs11", false);
        else
            LoadingScreen.Instance.Load("cs0" + (int)m_curCutscene);
    }

    /// <summary>
    /// Entry point for story levels: with withCutscenes true, level 0 or the final level first
    /// plays its intro cutscene, and FinishCutscene calls back here with false. Otherwise level 0
    /// runs as Tutorial and any other level as SingleMode.
    /// </summary>
    public void PlayLevel(int level, bool handfight, bool showSplash = true, bool withCutscenes = true, bool isTournament = false)
    {
        m_currentLevel = level;
        m_handfight = handfight;
        m_isTournament = isTournament;

        if (withCutscenes && m_currentLevel == 0)
        {
            PlayCutscene(Cutscenes.BeforeEnteringTheArena);
        }
        else if (withCutscenes && IsFinalBattle())
        {
            PlayCutscene(Cutscenes.BeforeTheFinal);
        }
        else
        {
            if (m_currentLevel == 0)
                SetState(State.Tutorial);
            else
                SetState(State.SingleMode);

			// The faked flag is the inverse of showSplash, so a load without splash asks
			// ApplyHalfResolution for a faked change.
			StartReolutionChanging(true, !showSplash);
            // Subscribed for this one load; OnLevelLoaded removes it again.
            LoadingScreen.Instance.EventLevelLoad += OnLevelLoaded;
            LoadingScreen.Instance.Load(QualityManager.Instance.GetLevelName(m_scenes[m_currentLevel]), showSplash);
        }
    }

    /// <summary>
    /// Plays the lite tutorial scene without changing m_currentLevel.
    /// </summary>
    public void PlayTutorialFree()
    {
        // We can call it from Main Menu (menuRoot) and from Main Menu (frontend)
        if (GetState() == State.MainMenu)
        {
            FrontendManager.Instance().UnloadUnused();
            FrontendManager.Instance().DeInitPregameMacler();
        }

        SetState(State.Tutorial);
		
		StartReolutionChanging(true, false);
        LoadingScreen.Instance.EventLevelLoad += OnLevelLoaded;
        LoadingScreen.Instance.Load(QualityManager.Instance.GetLevelName("Tutorial_Lite"));
    }

    /// <summary>
    /// Ends any running match as a main-menu defeat, moves the story frontier to the chosen level
    /// and opens it through PlayStory, which goes to the Macler screen first.
    /// </summary>
    public void PlayLevelFromDebugMenu(int level)
    {
        if (FrontendManager.TryInstance() != null)
            FrontendManager.Instance().UnloadUnused();

        if (!m_gameEnded)
        {
            GameEndOptions gameEndOptions = ScenarioManager.Instance.Events.GetDefeatEvent();
            gameEndOptions.SetEndType(GameEndOptions.EndType.MainMenu);
            GameOverManager.Instance.OnGameEnded(gameEndOptions);
            EndGame(gameEndOptions);
        }

        Profile.Instance.GetStoryProgress().SetNextLevel(level);
        PlayStory();
    }

    public void PlayMacler()
    {
        PlayMainMenu(FrontendManager.Panels.Macler);
    }

    /// <summary>
    /// Ends a running match before leaving, so EndGame runs once per match; nextScreen is passed to
    /// the loader as an int to pick the frontend panel.
    /// </summary>
    public void PlayMainMenu(FrontendManager.Panels nextScreen)
    {
        if (!m_gameEnded)
        {
            GameEndOptions gameEndOptions = ScenarioManager.Instance.Events.GetDefeatEvent();
            gameEndOptions.SetEndType(GameEndOptions.EndType.MainMenu);
            GameOverManager.Instance.OnGameEnded(gameEndOptions);
            EndGame(gameEndOptions);
        }

        SetState(State.MainMenu);

		StartReolutionChanging(false, false);
        LoadingScreen.Instance.Load("MainMenu", true, (int)nextScreen, 0);
    }

    /// <summary>
    /// Like PlayMainMenu, but the frontend is unloaded when coming from the main menu, and no
    /// resolution change is armed for the ABDownload state.
    /// </summary>
    public void PlayAssetBundleDownloader()
    {
        if (!m_gameEnded)
        {
            GameEndOptions gameEndOptions = ScenarioManager.Instance.Events.GetDefeatEvent();
            gameEndOptions.SetEndType(GameEndOptions.EndType.MainMenu);
            GameOverManager.Instance.OnGameEnded(gameEndOptions);
            EndGame(gameEndOptions);
        }

        if (GetState() == State.MainMenu)
            FrontendManager.Instance().UnloadUnused();

        SetState(State.ABDownload);

        LoadingScreen.Instance.Load("ABDownloader", true);
    }

    /// <summary>
    /// The level name comes from the current MultiPlayerManager session and is loaded with the same
    /// false second argument PlayLevel uses for no splash; the level index is reset to 0.
    /// </summary>
    public void PlayMultiPlayer()
    {
        m_currentLevel = 0;
        m_handfight = false;
        m_isTournament = false;

        SetState(State.MPRealTimeMode);

        StartReolutionChanging(true, false);
        LoadingScreen.Instance.EventLevelLoad += OnLevelLoaded;
        LoadingScreen.Instance.Load(QualityManager.Instance.GetLevelName(MultiPlayerManager.Instance.GetCurSession().GetCurLevelName()), false);
    }

    /// <summary>
    /// Advances one level; a level-up or all stars achieved leads to the character screen, anything
    /// else to Macler.
    /// </summary>
    public void PlayNextLevel(bool levelUp)
    {
        ++m_currentLevel;

        if (levelUp || StarCollector.Instance().IsAchievedAllStars())
            PlayCharacter();
        else
            PlayMacler();
    }

    /// <summary>
    /// Resumes the story at the saved frontier level through the Macler screen rather than loading
    /// the arena directly.
    /// </summary>
    public void PlayStory()
    {
        m_currentLevel = Profile.Instance.GetStoryProgress().GetCurrentLevel();
        PlayMacler();
    }

    /// <summary>
    /// Sets the level to -1, since no story level is active. For a survival session the checkpoint
    /// is restored from the profile's progress for this level type before loading. The load's
    /// second argument is !withMacler, so a restart, which passes false, sends true.
    /// </summary>
    public void PlayTimeShift(LevelType levelType, bool withMacler = true)
    {
        m_currentLevel = -1;
        m_handfight = false;
        m_isTournament = false;

        SetState(State.MPTimeShiftMode);
		
		// Time-shift always arms a faked half-resolution change.
		StartReolutionChanging(true, true);
        LoadingScreen.Instance.EventLevelLoad += OnLevelLoaded;

        var session = TimeShiftManager.Instance.CurSession;
        var session_survival = session as TimeShiftSessionSurvival;
        if (session_survival != null)
        {
            var survivalProgress = Profile.Instance.GetTimeShiftSettings().GetSurvivalProgress(
                TimeShiftManager.Instance.IsStartedAsOnline(), levelType);
            session_survival.CurCheckPoint = survivalProgress.CurCheckPoint;
        }

        LoadingScreen.Instance.Load(QualityManager.Instance.GetLevelName(TimeShiftManager.Instance.CurSession.GetCurSceneName()), !withMacler);
    }

    public void PlayWorkshop()
    {
        Profile.Instance.GetCurrentSettings().SetNeedWorkShopScreenDropList(true);
        PlayMainMenu(FrontendManager.Panels.IngameWorkshopScreen);
    }

    /// <summary>
    /// Ends a running match as a Restart defeat. With withMacler outside tutorial, defeat wins over
    /// levelUp: a defeat goes to the workshop, a level-up to the character screen, anything else to
    /// Macler. Without it the same level reloads and its intro cutscene is skipped.
    /// </summary>
    public void RestartCurrentLevel(bool withMacler = false, bool levelUp = false, bool defeat = false)
    {
        if (!m_gameEnded)
        {
            GameEndOptions gameEndOptions = ScenarioManager.Instance.Events.GetDefeatEvent();
            gameEndOptions.SetEndType(GameEndOptions.EndType.Restart);
            GameOverManager.Instance.OnGameEnded(gameEndOptions);
            EndGame(gameEndOptions);
        }

        if (withMacler && !IsTutorial())
        {
            if (defeat)
                PlayWorkshop();
            else if (levelUp)
                PlayCharacter();
            else
                PlayMacler();
        }
        else
        {
            // The final battle is always replayed without handfight.
            if (IsFinalBattle())
                m_handfight = false;

            // Any other state, TestScene included, reloads nothing here.
            switch (m_state)
            {
                case State.SingleMode:
                case State.Tutorial:
                    PlayLevel(GetCurrentLevel(), IsHandfight(), true, false, IsTournament());
                    break;
                case State.MPTimeShiftMode:
                {
                    PlayTimeShift(GetLevelType(), false);
                    break;
                }
            }
        }
    }

    public void SetHandfightWithSpiculus(bool val)
    {
        m_handfight = val;
    }

    /// <summary>
    /// Every state change goes through here, so the registration flag follows State and is set only
    /// while EnumHelpers.IsMainMenu holds.
    /// </summary>
    private void SetState(State val)
    {
        m_state = val;

        if (EnumHelpers.IsMainMenu(m_state))
            ThumzapSDK.setRegistrationFlag(true);
        else
            ThumzapSDK.setRegistrationFlag(false);
    }

    /// <summary>
    /// The game always opens with the Opening cutscene, and FinishCutscene then leads to the main
    /// menu.
    /// </summary>
    public void StartGame()
    {
        PlayCutscene(Cutscenes.Opening);
    }

    /// <summary>
    /// Arms a one-shot resolution change for the next load: the flags are stored now and applied
    /// when LoadingScreen raises EventStartLoadingEmptyScene.
    /// </summary>
    private void StartReolutionChanging(bool half, bool faked)
    {
		m_resolutionChangeHalf = half;
		m_resolutionChangeFaked = faked;
        LoadingScreen.Instance.EventStartLoadingEmptyScene += OnStartLoadingEmptyScene;
    }
	
    private void OnStartLoadingEmptyScene()
    {
		if (m_resolutionChangeHalf)
            QualityManager.Instance.ApplyHalfResolution(m_resolutionChangeFaked);
		else
			QualityManager.Instance.RollbackHalfResolution();
			
        // Unsubscribes so the change is applied once; the next Play call arms it again with its
        // own flags.
        LoadingScreen.Instance.EventStartLoadingEmptyScene -= OnStartLoadingEmptyScene;
    }

    #endregion Custom methods
    #region Debug menu

    /// <summary>
    /// Enables the debug menu only when a signature over the device identifier verifies. With none
    /// stored it requests one from the server, showing the waiting indicator until
    /// OnDebugSignLoaded runs.
    /// </summary>
    public void CheckDebugMenu()
    {
        if (Profile.Instance.GetCurrentSettings().GetDebugMenuSign().Length == 0)
        {
            WaitingManager.Instance.SetActive(true);
            HTTPServer.Misc.GetDebugSign(SecurityManager.GetDeviceUniqueIdentifier(), OnDebugSignLoaded);
        }
        else
        {
            string sign = Profile.Instance.GetCurrentSettings().GetDebugMenuSign();

            // The device id, as UTF-8 bytes, is checked against the Base64-decoded signature, the
            // same check OnDebugSignLoaded makes.
            if (IGCryptoUtils.VerifySign(SecurityManager.GetDeviceUniqueIdentifier().ToBytesFromUTF8(), sign.ToBytesFromBase64(),
                    IGCryptoUtils.DataType.ServerConfig, string.Empty))
            {
                IGDebugMenu.Instance.enabled = true;
            }
        }
    }

    /// <summary>
    /// The waiting indicator is hidden whatever the result. The signature is saved only when the
    /// server marks it valid and it also verifies locally, so later starts take the local branch.
    /// </summary>
    private void OnDebugSignLoaded(bool isValid, string sign)
    {
        WaitingManager.Instance.SetActive(false);

        if (isValid && IGCryptoUtils.VerifySign(SecurityManager.GetDeviceUniqueIdentifier().ToBytesFromUTF8(), sign.ToBytesFromBase64(),
                IGCryptoUtils.DataType.ServerConfig, string.Empty))
        {
            // Let's save correct signature in preferences
            Profile.Instance.GetCurrentSettings().SetDebugMenuSign(sign);
            IGDebugMenu.Instance.enabled = true;
        }
    }

    #endregion

    /// <summary>
    /// Values start at 1 so PlayCutscene can build scene names from the number; Number marks that
    /// no cutscene is set.
    /// </summary>
    public enum Cutscenes
    {
        Opening = 1,
        BeforeEnteringTheArena,
        DeathFromSpiculus,
        MercuryAndPluto,
        MercuryAndPluto2,
        BeforeTheFinal,
        Number,
    }

    /// <summary>
    /// Number is the starting "unknown" value that CheckingEntryState replaces on the first Update.
    /// </summary>
    public enum State
    {
        SingleMode,
        MPTimeShiftMode,
        MPRealTimeMode,
        MainMenu,           // FrontendManager, PlayMainMenu, OnBack
        Tutorial,           // OnBack
        Cutscene,           // Play cutscene, Skip cutscene
        TestScene,
        ABDownload,
        Number,
    }

    /// <summary>
    /// The order matters: GetLevelTypeSingleMode computes an index into the first four values, and
    /// the TS scene parser maps a one-based number onto them.
    /// </summary>
    public enum LevelType
    {
        Forest,
        Desert,
        Mountain,
        City,
        Number,
    }

    /// <summary>
    /// Rebuilds state when a scene was loaded without a Play method. It runs every Update but works
    /// only while State is Number, and every branch except the BuildLoader assertion sets State, so
    /// later frames skip it.
    /// </summary>
    public void CheckingEntryState()
    {
        if (m_state == State.Number)
        {
            // Quality suffixes are stripped so a scene loaded as its _L, _M or _H variant matches
            // its base name.
            string currentSceneName = Application.loadedLevelName.DeleteSuffix("_L").DeleteSuffix("_M").DeleteSuffix("_H");

            if (currentSceneName == "BuildLoader")
            {
                Assert.Throw("m_state == State.Number on scene BuildLoader - it's imposible!");
                return;
            }

            if (currentSceneName == "MainMenu")
            {
                SetState(State.MainMenu);
                Profile.Instance.GetCurrentSettings().SetLoadType(FrontendManager.AnimationType.SwordIdle);
            }
            else if (currentSceneName == "Cs01")
            {
                SetState(State.Cutscene);
                m_curCutscene = Cutscenes.Opening;
            }
            else if (currentSceneName == "cs02")
            {
                SetState(State.Cutscene);
                m_curCutscene = Cutscenes.BeforeEnteringTheArena;
            }
            else if (currentSceneName == "cs03")
            {
                SetState(State.Cutscene);
                m_curCutscene = Cutscenes.DeathFromSpiculus;
            }
            else if (currentSceneName == "cs04")
            {
                SetState(State.Cutscene);
                m_curCutscene = Cutscenes.MercuryAndPluto;
            }
            else if (currentSceneName == "cs04a")
            {
                SetState(State.Cutscene);
                m_curCutscene = Cutscenes.MercuryAndPluto2;
            }
            else if (currentSceneName == "cs11")
            {
                // The final cutscene leads into the last story scene, so the level is set to the
                // last index for PlayLevel to load afterwards.
                m_currentLevel = m_scenes.Count - 1;
                SetState(State.Cutscene);
                m_curCutscene = Cutscenes.BeforeTheFinal;
            }
            else if (currentSceneName == "TestGraphics")
            {
                m_currentLevel = 0;
                SetState(State.TestScene);
                // BeginGame is scheduled through SceneHelper instead of called inside this Update.
                SceneHelper.Instance.ScheduleAction(new System.Action(BeginGame), 0f, SceneHelper.ActionType.Simple);
            }
            else if (currentSceneName.StartsWith("TS_Def_0"))
            {
                // The name layout is TS_Def_TT_CC, with a one-based level type at character 7 and
                // a one-based checkpoint at character 10; TS_Def_02_03 gives type 1 (Desert) and
                // checkpoint 2.
                m_currentLevel = 0;
                SetState(State.MPTimeShiftMode);

                string level_str = currentSceneName.Substring("TS_Def_".Length, 2);
                int _level_type = System.Convert.ToInt32(level_str) - 1;

                level_str = currentSceneName.Substring("TS_Def_01_".Length, 2);
                int _level_checkpoint = System.Convert.ToInt32(level_str) - 1;

                TimeShiftManager.Instance.UpdateGameMode(TimeShiftManager.GameMode.Survival, false);
                TimeShiftManager.Instance.GetSessionSurvival().CurCheckPoint = _level_checkpoint;
                TimeShiftManager.Instance.GetSessionSurvival().LevelType = (GameManager.LevelType) _level_type;

                TimeShiftSettings settings = Profile.Instance.GetTimeShiftSettings();
                settings.GetSurvivalProgress(false, (LevelType) _level_type).CurCheckPoint = _level_checkpoint;

                var items_weapons = ShopManager.Instance.GetItems<ShopItemWeaponSet>();
                // Drops sets not available at this checkpoint in place; i advances only when an
                // item is kept, so the element shifted into slot i is not skipped. The random pick
                // below needs at least one set left.
                for (int i = 0; i < items_weapons.Count;)
                {
                    if (items_weapons[i].IsAvailableForCheckpoint(_level_checkpoint) == false)
                        items_weapons.RemoveAt(i);
                    else
                        ++i;
                }
                // Unity's integer Random.Range excludes its maximum, so the pick covers exactly
                // the indices of the filtered list.
                settings.WeaponSetID = items_weapons[Random.Range(0, items_weapons.Count)].m_id;

                var items_armors = ShopManager.Instance.GetItems<ShopItemArmorSet>();
                for (int i = 0; i < items_armors.Count; )
                {
                    if (items_armors[i].IsAvailableForCheckpoint(_level_checkpoint) == false)
                        items_armors.RemoveAt(i);
                    else
                        ++i;
                }
                settings.ArmorSetID = items_armors[Random.Range(0, items_armors.Count)].m_id;

                TimeShiftManager.Instance.FindOpponent();
                SceneHelper.Instance.ScheduleAction(new System.Action(BeginGame), 0f, SceneHelper.ActionType.Simple);
            }
            else if (currentSceneName.StartsWith("TS_Glory_0"))
            {
                // Glory scene names carry only a one-based level type after TS_Glory_, and weapon
                // and armor sets are picked from all items without checkpoint filtering.
                m_currentLevel = 0;
                SetState(State.MPTimeShiftMode);

                string level_str = currentSceneName.Substring("TS_Glory_".Length, 2);
                int _level_type = System.Convert.ToInt32(level_str) - 1;

                TimeShiftManager.Instance.UpdateGameMode(TimeShiftManager.GameMode.Glory, false);
                TimeShiftManager.Instance.GetSessionGlory().LevelType = (GameManager.LevelType)_level_type;

                TimeShiftSettings settings = Profile.Instance.GetTimeShiftSettings();

                var items_weapons = ShopManager.Instance.GetItems<ShopItemWeaponSet>();
                settings.WeaponSetID = items_weapons[Random.Range(0, items_weapons.Count)].m_id;

                var items_armors = ShopManager.Instance.GetItems<ShopItemArmorSet>();
                settings.ArmorSetID = items_armors[Random.Range(0, items_armors.Count)].m_id;

                TimeShiftManager.Instance.FindOpponent();
                SceneHelper.Instance.ScheduleAction(new System.Action(BeginGame), 0f, SceneHelper.ActionType.Simple);
            }
            else 
            {
                // Any other scene is looked up in m_scenes; FindIndex gives -1 when it is missing,
                // which is reported and then treated as tutorial level 0.
                m_currentLevel = m_scenes.FindIndex(delegate (string i) { return i == currentSceneName; });

                if (m_currentLevel == -1)
                {
                    Assert.Throw("Unknown battle scene '" + currentSceneName + "'!");
                    m_currentLevel = 0;
                }

                if (m_currentLevel == 0)
                    SetState(State.Tutorial);
                else
                {
                    //
                    // Every time we get into battle, we reset garlic, adjust it a little to prices.
                    //
                    HudManager.Instance.m_maclerScreen.DefineGarlicPrices();
                    SetState(State.SingleMode);
                }

                SceneHelper.Instance.ScheduleAction(new System.Action(BeginGame), 0f, SceneHelper.ActionType.Simple);
            }
        }
    }

    /// <summary>
    /// Unity also reports the Android back button as Escape, so both reach OnBack.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            this.OnBack("back");
        }

        CheckingEntryState();
    }

    /// <summary>
    /// Test scenes always use Desert; Tutorial, MainMenu, Cutscene and other states hit the
    /// assertion and return Forest if it returns.
    /// </summary>
    public LevelType GetLevelType()
    {
        switch (m_state)
        {
            case State.SingleMode:
                return GetLevelTypeSingleMode(GetCurrentLevel());

            case State.TestScene:
                return LevelType.Desert;

            case State.MPTimeShiftMode:
                return TimeShiftManager.Instance.CurSession.LevelType;

            case State.MPRealTimeMode:
                return MultiPlayerManager.Instance.GetCurSession().LevelType;

            default:
                Assert.Throw("Unknown game state " + m_state.ToString());
                return LevelType.Forest;
        }
    }

    public LevelType GetLevelTypeSingleMode(int currentLevel)
    {
        // Four levels per type, cycling through the four types: levels 1 to 4 give Forest, 5 to 8
        // Desert, 9 to 12 Mountain, 13 to 16 City, and 17 is Forest again. For level 0, (0 - 1) /
        // 4 truncates to 0 in C#, so Forest.
        return (GameManager.LevelType)((currentLevel - 1) / 4 % 4);
    }

    /// <summary>
    /// Returns level number WITH tutorial
    /// </summary>
    /// <returns></returns>
    public int GetLevelNumber()
    {
        // Position inside a 20-level chapter: level 20 gives 20 and level 21 gives 1; level 0
        // gives 0, because C# keeps the sign of -1 % 20.
        return (GetCurrentLevel() - 1) % 20 + 1;
    }

    public int GetLevelChapter()
    {
        // Chapter of 20 levels: levels 1 to 20 give 1 and level 21 gives 2; level 0 gives 1, since
        // -1 / 20 truncates to 0.
        return (GetCurrentLevel() - 1) / 20 + 1;
    }

    /// <summary>
    /// BunnersManager and SNManager get a pause call and the profile is saved before
    /// Application.Quit, so progress is written before the process ends.
    /// </summary>
    public void QuitApplication()
    {
        BunnersManager.Instance.OnPause(true);
        SNManager.Instance.OnPause(true);
        Profile.Instance.SaveAll();
        Application.Quit();
    }
}
