/*
 * Runs the menu scene: it builds and registers each assigned screen under one or more Panels
 * values, keeps the current and pending panel, and ticks and draws only the current panel besides
 * the message board. A move goes through OnButtonPressed (sound, store m_nextPanel, hide the
 * current panel) and then OnPanelSwitch (move joystick selection from the old panel to the new
 * one, record where it came from, start it). Start initialises the atlases before the screens and
 * then starts the first panel. It also plays menu sounds and music on its AudioSource and forwards
 * fight starts to GameManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The main menu scene's conductor. It holds the frontend panels by their Panels value, shows one
/// at a time, and moves between them when a panel reports a button press: the sound of the move
/// plays, the current panel hides, and when its hiding ends (OnPanelSwitch) the next one starts.
/// </summary>
public class FrontendManager : MonoBehaviour, IFrontendButtonListener
{
    /// <summary>
    /// Values up to Macler name screens; Default and Stay are move requests, and Number doubles as
    /// "none" for the current and pending panel.
    /// </summary>
    public enum Panels
    {
        MainMenu,
        MainMenuFree,
        BunnerScreenFree,
        Single,
        EquipmentMenu,
        Workshop,
        IngameWorkshopScreen,
        CharacterScreen,
        IngameCharacterScreen,
        SkillsScreen,
        Options,
        Graphics,
        Credits,
        HelpScreen,
        Multiplayer,
        RealtimeScreen,
        TimeshiftScreen,
        LeaderBoardScreen,
        LeaderBoardScreenFree,
        HallOfFame,
        FriendsScreen,
        FriendsMatchScreen,
        GiftsScreen,
        InviteScreen,
        Macler,
        /// <summary>
        /// No move: only the sound of the press plays.
        /// </summary>
        Default,
        /// <summary>
        /// No move and no panel change at all.
        /// </summary>
        Stay,
        /// <summary>
        /// Never a real panel: StartFrontend, OnButtonPressed and OnPanelSwitch all treat it as
        /// nothing requested.
        /// </summary>
        Number,
    }

    public enum SoundType
    {
        MoveForward,
        MoveBack,
        LettersOut,
        ButtonClick,
        MoneySound,
        Number,
    }

    /// <summary>
    /// How the sword of the main menu moves when the scene opens.
    /// </summary>
    public enum AnimationType
    {
        Default,
        SwordIdle,
        SwordDown,
        SwordUp,
        SwordUpAndDown,
    }

    [Serializable]
    public class TexturePreference : QualityManager.TexturePreference
    {
    }

    [Serializable]
    public class SoundSetup
    {
        public SoundType m_type;
        public AudioClip m_clip;
    }

    /// <summary>
    /// Set in Awake and cleared in OnDestroy only if it still points to this manager.
    /// </summary>
    private static FrontendManager sm_instance;

    [SerializeField]
    private List<SoundSetup> m_sounds = new List<SoundSetup>();
    [SerializeField]
    private TexturePreference m_texturePreference = new TexturePreference();
    [SerializeField]
    private Camera m_camera;
    [SerializeField]
    private Panels m_firstPanel = Panels.MainMenu;
    [SerializeField]
    private Atlas m_baseAtlas = new Atlas();
    [SerializeField]
    private Atlas m_newAtlas = new Atlas();
    [SerializeField]
    private AudioClip m_mainTheme;

    /// <summary>
    /// Several keys can share one panel object, for example Options, Graphics and Credits.
    /// </summary>
    private readonly Dictionary<Panels, FrontendPanel> m_panels = new Dictionary<Panels, FrontendPanel>();
    /// <summary>
    /// Number until the first OnPanelSwitch; until then GetCurrentPanel returns null.
    /// </summary>
    private Panels m_curPanel = Panels.Number;
    /// <summary>
    /// The panel to start once the current one has hidden; reset to Number as soon as it starts.
    /// </summary>
    private Panels m_nextPanel = Panels.Number;
    /// <summary>
    /// Copied from GameManager in Start; Number before that.
    /// </summary>
    private GameManager.State m_playMode = GameManager.State.Number;
    private UIJoystickProcessor m_joystickProcessor = new UIJoystickProcessor();

    public event Action<bool> OnPauseEvent;

    /// <summary>
    /// Falls back to a scene search when Awake has not yet run and caches what it finds; the result
    /// is still null when the scene has no manager.
    /// </summary>
    public static FrontendManager Instance()
    {
        if (sm_instance == null)
        {
            sm_instance = FindObjectOfType(typeof(FrontendManager)) as FrontendManager;
        }
        return sm_instance;
    }

    /// <summary>
    /// No search: null before Awake or after OnDestroy.
    /// </summary>
    public static FrontendManager TryInstance()
    {
        return sm_instance;
    }

    public void Awake()
    {
        sm_instance = this;
    }

    /// <summary>
    /// Loads the atlases, builds the screens and starts the panel the loading screen was asked
    /// for.
    /// </summary>
    public void Start()
    {
        // The atlases are initialised before InitScreens because each screen's Init receives them.
        m_baseAtlas.Init(m_texturePreference);
        m_newAtlas.Init(m_texturePreference);
        m_joystickProcessor.Init(SingletonGameObject<JoystickInputController>.Instance, new SimpleDirectionSelector());
        m_playMode = SingletonGameObject<GameManager>.Instance.GetState();
        InitScreens(m_baseAtlas, m_newAtlas);
        // The loading screen's first parameter is cast to Panels; Default, Stay or Number there
        // fall back to m_firstPanel in StartFrontend.
        StartFrontend((Panels)SingletonGameObject<LoadingScreen>.Instance.GetParam(0));
    }

    public void OnDestroy()
    {
        m_joystickProcessor.DeInit();
        if (sm_instance == this)
        {
            sm_instance = null;
        }
    }

    public UIJoystickProcessor JoystickProcessor
    {
        get { return m_joystickProcessor; }
    }

    public Panels NextPanel
    {
        get { return m_nextPanel; }
    }

    /// <summary>
    /// Adds a panel under its Panels value; the manager listens to its button presses.
    /// </summary>
    public void RegisterPanel(Panels type, FrontendPanel panel)
    {
        if (panel == null)
        {
            return;
        }
        // The indexer replaces an earlier panel under the same value instead of throwing.
        m_panels[type] = panel;
        // Called once per registration, so a panel registered under several values is passed this
        // manager once for each.
        panel.GetListeners().AddListener(this);
    }

    public FrontendPanel GetPanel(Panels type)
    {
        FrontendPanel panel;
        return m_panels.TryGetValue(type, out panel) ? panel : null;
    }

    public FrontendPanel GetCurrentPanel()
    {
        return GetPanel(m_curPanel);
    }

    public TexturePreference GetTexturePreference()
    {
        return m_texturePreference;
    }

    public GameManager.State GetPlayMode()
    {
        return m_playMode;
    }

    public Camera GetCurrentCamera()
    {
        return m_camera != null ? m_camera : Camera.main;
    }

    /// <summary>
    /// Starts the first panel: the one the loading screen was asked for, else the designed one.
    /// </summary>
    public void StartFrontend(Panels firstPanel)
    {
        // Example: a request of Default (25) or Stay (26) starts m_firstPanel, which is MainMenu
        // unless set otherwise on the component.
        if (firstPanel == Panels.Default || firstPanel == Panels.Stay || firstPanel == Panels.Number)
        {
            firstPanel = m_firstPanel;
        }
        m_nextPanel = firstPanel;
        // The switch runs directly, without hiding any current panel first.
        OnPanelSwitch();
    }

    public void PlaySound(SoundType type)
    {
        // The first setup of the type that has a clip wins; a type without one plays nothing.
        foreach (SoundSetup sound in m_sounds)
        {
            if (sound.m_type == type && sound.m_clip != null)
            {
                AudioSource source = GetComponent<AudioSource>();
                if (source != null)
                {
                    // The same AudioSource plays the main theme, so a sound replaces the theme's
                    // clip and turns looping off.
                    source.clip = sound.m_clip;
                    source.loop = false;
                    source.Play();
                }
                break;
            }
        }
    }

    /// <summary>
    /// A panel's button was pressed: the sound plays, and unless nextPanel is Default or Stay the
    /// current panel hides (if it has not begun to already); the next one starts when the hiding
    /// ends.
    /// </summary>
    public void OnButtonPressed(Panels nextPanel, SoundType soundType)
    {
        // Stay is the only request that stays silent.
        if (nextPanel != Panels.Stay)
        {
            PlaySound(soundType);
        }
        if (nextPanel == Panels.Default || nextPanel == Panels.Stay || nextPanel == Panels.Number)
        {
            return;
        }
        m_nextPanel = nextPanel;
        FrontendPanel current = GetCurrentPanel();
        // With nothing shown the move is immediate; while the panel is already hiding only
        // m_nextPanel changes, so the last press before the hide ends decides where the menu goes.
        if (current == null)
        {
            OnPanelSwitch();
        }
        else if (!current.IsHiding())
        {
            current.Hide();
        }
    }

    /// <summary>
    /// The hiding panel is done: the next panel starts, remembering where it came from.
    /// </summary>
    public void OnPanelSwitch()
    {
        // Nothing pending: a repeated call after the switch, or a forced switch to Number, changes
        // nothing.
        if (m_nextPanel == Panels.Number)
        {
            return;
        }
        Panels prev = m_curPanel;
        FrontendPanel old = GetPanel(prev);
        if (old != null)
        {
            // Joystick selection leaves the old panel before the new panel registers its items;
            // with a shared object, such as Options to Graphics, the same panel is deinitialised,
            // reinitialised and started again.
            old.DeInitSelectableItems(m_joystickProcessor);
        }
        m_curPanel = m_nextPanel;
        // Cleared before Start, so a move that the new panel requests while starting is kept.
        m_nextPanel = Panels.Number;
        FrontendPanel panel = GetPanel(m_curPanel);
        if (panel != null)
        {
            // prev is Number on the very first start, which Back treats as having nowhere to go.
            panel.SetPrevPanel(prev);
            panel.InitSelectableItems(m_joystickProcessor);
            panel.Start();
        }
    }

    /// <summary>
    /// Switches at once, without the hiding time and without a sound.
    /// </summary>
    public void ForceSwitchPanel(Panels panel)
    {
        FrontendPanel current = GetCurrentPanel();
        if (current != null)
        {
            // The current panel is hidden at once, then OnPanelSwitch is called here directly
            // instead of waiting for a hide to finish.
            current.ForceHideWithoutOnPanelSwitch();
        }
        m_nextPanel = panel;
        OnPanelSwitch();
    }

    /// <summary>
    /// The back key: the panel handles it itself, or the manager goes back to the panel the
    /// current one came from.
    /// </summary>
    public void Back()
    {
        FrontendPanel current = GetCurrentPanel();
        if (current == null || current.Back())
        {
            return;
        }
        Panels prev = current.GetPrevPanel();
        // Back is refused when the current panel came from nowhere, from its own value or from an
        // unregistered one; otherwise it is a normal move with the MoveBack sound. Example:
        // Graphics started from Options goes back to Options.
        if (prev != Panels.Number && prev != m_curPanel && GetPanel(prev) != null)
        {
            OnButtonPressed(prev, SoundType.MoveBack);
        }
    }

    public void OnButtonsShow()
    {
    }

    public void OnPanelStartWithNotSword()
    {
    }

    public void OnPlayTournament(int level)
    {
        OnStopMusic();
        SingletonGameObject<GameManager>.Instance.PlayLevel(level, false, true, false, true);
    }

    /// <summary>
    /// The trader screen before a fight is done: the fight of its mode loads.
    /// </summary>
    public void OnMaclerStartLoading(int level, bool isHandfight, bool showSplash, GameManager.State gameMode = GameManager.State.SingleMode)
    {
        // The menu music stops first. The level number is cast to LevelType for the time shift
        // mode and is not used by the realtime and tutorial cases; any other mode, SingleMode by
        // default, plays it as a level.
        OnStopMusic();
        GameManager gameManager = SingletonGameObject<GameManager>.Instance;
        switch (gameMode)
        {
            case GameManager.State.MPTimeShiftMode:
                gameManager.PlayTimeShift((GameManager.LevelType)level, false);
                break;
            case GameManager.State.MPRealTimeMode:
                gameManager.PlayMultiPlayer();
                break;
            case GameManager.State.Tutorial:
                gameManager.PlayTutorialFree();
                break;
            default:
                gameManager.PlayLevel(level, isHandfight, showSplash, true, false);
                break;
        }
    }

    public void PlayMainTheme()
    {
        AudioSource source = GetComponent<AudioSource>();
        if (source != null && m_mainTheme != null)
        {
            source.clip = m_mainTheme;
            // Loops, unlike PlaySound, which turns looping off on the same source.
            source.loop = true;
            source.Play();
        }
    }

    /// <summary>
    /// The menu music follows the music switch of the settings.
    /// </summary>
    public void ApplySoundSettings()
    {
        AudioSource source = GetComponent<AudioSource>();
        if (source != null)
        {
            // Mute rather than stop, so the clip keeps its place and is heard again when music is
            // switched back on.
            source.mute = !SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsMusicOn();
        }
    }

    public void OnStopMusic()
    {
        AudioSource source = GetComponent<AudioSource>();
        if (source != null)
        {
            source.Stop();
        }
    }

    public void OnMaclerDestroy()
    {
        DeInitPregameMacler();
    }

    public void UnloadUnused()
    {
        ResourcesProvider.UnloadUnusedAssets();
    }

    public void Update()
    {
        // Tick takes the delta as a parameter; Update feeds it the frame's Time.deltaTime.
        Tick(Time.deltaTime);
    }

    public void Tick(float delta)
    {
        // The message board is ticked before the panel, and only when it exists and is active.
        if (SingletonGameObject<MessageBoardManager>.TryInstance != null && SingletonGameObject<MessageBoardManager>.Instance.IsActive())
        {
            SingletonGameObject<MessageBoardManager>.Instance.Tick();
        }
        FrontendPanel panel = GetCurrentPanel();
        if (panel != null)
        {
            panel.Tick(delta);
        }
    }

    public void OnGUI()
    {
        FrontendPanel panel = GetCurrentPanel();
        // The panel is drawn first and the message board last, so under Unity's immediate mode GUI
        // the board lands on top; the board is drawn whenever it exists, active or not.
        if (panel != null)
        {
            panel.Draw();
        }
        if (SingletonGameObject<MessageBoardManager>.TryInstance != null)
        {
            SingletonGameObject<MessageBoardManager>.Instance.Draw(true);
        }
    }

    public void OnApplicationPause(bool pause)
    {
        // Unity calls this when the app pauses or resumes; listeners receive true on pause.
        OnPauseEvent.SafeInvoke(pause);
    }

    /// <summary>
    /// Screens assigned in the scene; InitScreens registers only those that are set, and a value
    /// whose screen is unset has no panel.
    /// </summary>
    [SerializeField]
    private FEMainMenu m_mainMenu;
    [SerializeField]
    private FEMainMenuFree m_mainMenuFree;
    [SerializeField]
    private FEBunnerScreenFree m_bunnerScreenFree;
    [SerializeField]
    private CharacterScreen m_characterScreen;
    [SerializeField]
    private OptionsMenu m_optionsMenu;
    [SerializeField]
    private HelpScreen m_helpScreen;
    [SerializeField]
    private MultiplayerMenu m_multiplayerMenu;
    [SerializeField]
    private RealtimeMenu m_realtimeMenu;
    [SerializeField]
    private TimeshiftMenu m_timeshiftMenu;
    [SerializeField]
    private LeaderBoardScreen m_leaderBoardScreen;
    [SerializeField]
    private LeaderBoardScreenFree m_leaderBoardScreenFree;
    [SerializeField]
    private HallOfFameScreen m_hallOfFameScreen;
    [SerializeField]
    private FacebookFriendsScreen m_friendsScreen;
    [SerializeField]
    private FacebookGifts m_giftsScreen;
    [SerializeField]
    private FacebookInviteScreen m_inviteScreen;
    [SerializeField]
    private FriendsMatchScreen m_friendsMatchScreen;
    [SerializeField]
    private PregameMacler m_pregameMacler;
    [SerializeField]
    private WorkshopScreen m_workshopScreen;
    [SerializeField]
    private EquipmentMenu m_equipmentMenu;
    [SerializeField]
    private SkillsScreen m_skillsScreen;
    [SerializeField]
    private TournamentMenu m_tournamentMenu;

    private void InitScreens(Atlas baseAtlas, Atlas newAtlas)
    {
        // Each screen is initialised before it is registered; those whose Init takes newAtlas also
        // receive the second atlas.
        if (m_mainMenu != null) { m_mainMenu.Init(baseAtlas, newAtlas); RegisterPanel(Panels.MainMenu, m_mainMenu); }
        if (m_mainMenuFree != null) { m_mainMenuFree.Init(baseAtlas, newAtlas); RegisterPanel(Panels.MainMenuFree, m_mainMenuFree); }
        if (m_bunnerScreenFree != null) { m_bunnerScreenFree.Init(baseAtlas); RegisterPanel(Panels.BunnerScreenFree, m_bunnerScreenFree); }
        if (m_characterScreen != null)
        {
            // One screen object serves both the menu value and the in-game value; likewise Options
            // serves Graphics and Credits, and the workshop serves its in-game value.
            m_characterScreen.Init(baseAtlas);
            RegisterPanel(Panels.CharacterScreen, m_characterScreen);
            RegisterPanel(Panels.IngameCharacterScreen, m_characterScreen);
        }
        if (m_optionsMenu != null)
        {
            m_optionsMenu.Init(baseAtlas, newAtlas);
            RegisterPanel(Panels.Options, m_optionsMenu);
            RegisterPanel(Panels.Graphics, m_optionsMenu);
            RegisterPanel(Panels.Credits, m_optionsMenu);
        }
        if (m_helpScreen != null) { m_helpScreen.Init(baseAtlas); RegisterPanel(Panels.HelpScreen, m_helpScreen); }
        if (m_multiplayerMenu != null) { m_multiplayerMenu.Init(baseAtlas); RegisterPanel(Panels.Multiplayer, m_multiplayerMenu); }
        if (m_realtimeMenu != null) { m_realtimeMenu.Init(baseAtlas, newAtlas); RegisterPanel(Panels.RealtimeScreen, m_realtimeMenu); }
        if (m_timeshiftMenu != null) { m_timeshiftMenu.Init(baseAtlas, newAtlas); RegisterPanel(Panels.TimeshiftScreen, m_timeshiftMenu); }
        if (m_leaderBoardScreen != null) { m_leaderBoardScreen.Init(baseAtlas); RegisterPanel(Panels.LeaderBoardScreen, m_leaderBoardScreen); }
        if (m_leaderBoardScreenFree != null) { m_leaderBoardScreenFree.Init(baseAtlas); RegisterPanel(Panels.LeaderBoardScreenFree, m_leaderBoardScreenFree); }
        if (m_hallOfFameScreen != null) { m_hallOfFameScreen.Init(baseAtlas, newAtlas); RegisterPanel(Panels.HallOfFame, m_hallOfFameScreen); }
        if (m_friendsScreen != null) { m_friendsScreen.Init(baseAtlas); RegisterPanel(Panels.FriendsScreen, m_friendsScreen); }
        if (m_giftsScreen != null) { m_giftsScreen.Init(baseAtlas); RegisterPanel(Panels.GiftsScreen, m_giftsScreen); }
        if (m_inviteScreen != null) { m_inviteScreen.Init(baseAtlas); RegisterPanel(Panels.InviteScreen, m_inviteScreen); }
        if (m_friendsMatchScreen != null) { m_friendsMatchScreen.Init(baseAtlas, newAtlas); RegisterPanel(Panels.FriendsMatchScreen, m_friendsMatchScreen); }
        if (m_pregameMacler != null) { m_pregameMacler.Init(baseAtlas); RegisterPanel(Panels.Macler, m_pregameMacler); }
        if (m_workshopScreen != null)
        {
            m_workshopScreen.Init(baseAtlas);
            RegisterPanel(Panels.Workshop, m_workshopScreen);
            RegisterPanel(Panels.IngameWorkshopScreen, m_workshopScreen);
        }
        if (m_equipmentMenu != null)
        {
            m_equipmentMenu.Init(baseAtlas, newAtlas);
            RegisterPanel(Panels.EquipmentMenu, m_equipmentMenu);
        }
        if (m_skillsScreen != null) { m_skillsScreen.Init(baseAtlas); RegisterPanel(Panels.SkillsScreen, m_skillsScreen); }
        // The tournament menu is registered under Single.
        if (m_tournamentMenu != null) { m_tournamentMenu.Init(baseAtlas); RegisterPanel(Panels.Single, m_tournamentMenu); }
    }

    public FEMainMenu MainMenu
    {
        get { return m_mainMenu; }
    }

    public OptionsMenu GetOptionsMenu()
    {
        return m_optionsMenu;
    }

    public RealtimeMenu GetRealTimeScreen()
    {
        return m_realtimeMenu;
    }

    public HallOfFameScreen GetHallOfFameScreen()
    {
        return m_hallOfFameScreen;
    }

    public CharacterScreen GetCharacterScreen()
    {
        return m_characterScreen;
    }

    public WorkshopScreen GetWorkshopScreen()
    {
        return m_workshopScreen;
    }

    public void AddKollhidSwordInShopScreen()
    {
        if (m_workshopScreen != null)
        {
            m_workshopScreen.AddKollhidSword();
        }
    }

    public void AddShopItemInInventoryInShopScreen(int itemId)
    {
        if (m_workshopScreen != null)
        {
            m_workshopScreen.AddShopItemInInventory(itemId);
        }
    }

    public void SynchronizeAfterProfileLoaded()
    {
        if (m_optionsMenu != null)
        {
            m_optionsMenu.SynchronizeAfterProfileLoaded();
        }
    }

    public void DeInitPregameMacler()
    {
        if (m_pregameMacler != null)
        {
            m_pregameMacler.DeInit();
        }
    }

    /// <summary>
    /// A realtime fight starts from the menu: the trader screen opens for the arena first.
    /// </summary>
    public void OnPlayRealTime(GameManager.LevelType levelType)
    {
        // Without a trader screen the realtime fight starts directly and the level type is not
        // used.
        if (m_pregameMacler == null)
        {
            SingletonGameObject<GameManager>.Instance.PlayMultiPlayer();
            return;
        }
        // The trader gets the arena and the mode before the move, so it holds them when it starts.
        m_pregameMacler.SetLevel((int)levelType, GameManager.State.MPRealTimeMode);
        OnButtonPressed(Panels.Macler, SoundType.MoveForward);
    }

    /// <summary>
    /// The hall of fame opens when the player's hall waits for its upgrade.
    /// </summary>
    public void CheckHallOfFame()
    {
        // The move happens only when the hall waits for its upgrade and the hall screen is
        // assigned.
        if (SingletonGameObject<Profile>.Instance.GetOnlineSetting().GetHallOfFame().IsNeedUpgrade && m_hallOfFameScreen != null)
        {
            OnButtonPressed(Panels.HallOfFame, SoundType.MoveForward);
        }
    }

    /// <summary>
    /// Asks for a rating once the settings say it is time.
    /// </summary>
    public void CheckRateMessageShow()
    {
        CurrentSettings settings = SingletonGameObject<Profile>.Instance.GetCurrentSettings();
        if (settings.GetNeedShowRateMessage())
        {
            // Cleared before the board opens, so the request is made once whatever the answer; Ok
            // in OnRateUs clears it again.
            settings.SetNeedShowRateMessage(false);
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.RateUs, 0, 0, OnRateUs);
        }
    }

    private void OnRateUs(MessageBoardManager.Messages message, MessageBoardManager.MessageBoardState state)
    {
        if (state == MessageBoardManager.MessageBoardState.Ok)
        {
            SingletonGameObject<Profile>.Instance.GetCurrentSettings().SetNeedShowRateMessage(false);
        }
    }

    /// <summary>
    /// The answer to the trial's "buy the full game" board: yes opens the purchase.
    /// </summary>
    public void OnTrialBuyFullGamePressed(MessageBoardManager.Messages message, MessageBoardManager.MessageBoardState state)
    {
        if (state == MessageBoardManager.MessageBoardState.Ok)
        {
            TrialApplicationManager.PurchaseApp();
        }
    }

    /// <summary>
    /// The main menu cutscene is over: the first panel shows with its buttons.
    /// </summary>
    public void ActiveFromCutscene()
    {
        OnButtonsShow();
        // Starts the first panel only when none has started yet, so a call after Start's
        // StartFrontend changes nothing.
        if (m_curPanel == Panels.Number)
        {
            StartFrontend(m_firstPanel);
        }
    }
}
