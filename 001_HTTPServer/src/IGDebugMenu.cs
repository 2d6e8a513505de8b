/*
 * Builds an in-game debug menu tree for a Unity game and defines the menu items whose actions
 * change the running scene. Init creates the top-level entries in a fixed sequence. Each Build
 * method creates a DebugSubMenu, attaches it to m_root or to a parent it is given, and fills it
 * with DebugMenuItem subclasses or with label-and-action delegate pairs. Most actions reach game
 * systems through singleton accessors. Several visibility toggles change renderers or flags and
 * then set m_reset on every ShowFPS component in the scene.
 */
using System.Collections.Generic;
using UnityEngine;

public class IGDebugMenu : DebugMenu<IGDebugMenu>
{
    /// <summary>
    /// Style handed to the progress, statistic and server-selection submenus through ButtonStyle.
    /// </summary>
    [SerializeField]
    protected GUIStyle m_buttonStyle;
    /// <summary>
    /// Refresh interval passed to the achievement submenus and the promotions item. It defaults to
    /// 0.5 and can be overridden in the inspector.
    /// </summary>
    [SerializeField]
    private float m_progressUpdateTime                          = 0.5f;
    /// <summary>
    /// Cached lazily by HoFSunshaftsChangeEnabled. It stays null until the first toggle finds the
    /// camera.
    /// </summary>
    private SunShafts m_sunShaftComponent;
    
    /// <summary>
    /// Looks up the hall camera by its full hierarchy path only while the cache is empty, so later
    /// toggles skip the scene search. If the object or its SunShafts component is missing, it logs
    /// an error and returns without toggling anything.
    /// </summary>
    private void HoFSunshaftsChangeEnabled()
    {
        if (m_sunShaftComponent == null)
        {
            GameObject goFound = GameObject.Find("fe_hall_camera_parent/fe_camera_animation/fe_hall_camera");
            if (goFound != null)
                m_sunShaftComponent = goFound.GetComponent<SunShafts>();
        }
        if (m_sunShaftComponent == null)
        {
            Debug.LogError("Not found " + m_sunShaftComponent);
            return;
        }
        m_sunShaftComponent.enabled = !m_sunShaftComponent.enabled;
    }

    private string GetCurLightsQuality()
    {
        // Stays "unknown" when no QualityManager exists yet, so the label can be drawn before the
        // manager is created.
        string ret = "unknown";
        if (SingletonGameObject<QualityManager>.TryInstance != null)
        {
            QualityManager.Quality curQuality = SingletonGameObject<QualityManager>.Instance.GetQuality();
            ret = curQuality.m_useHardShadows.ToString();
        }
        return "Use HardShadows " + ret;
    }
    /// <summary>
    /// Flips m_useHardShadows and pushes the new value to every Light in the scene. For example, if
    /// the flag was false it becomes true and every light gets LightShadows.Hard. The next press
    /// sets every light to None.
    /// </summary>
    private void ChangeCurLights()
    {
        // Uses Instance without the TryInstance check that the label getter makes.
        QualityManager.Quality curQuality = SingletonGameObject<QualityManager>.Instance.GetQuality();
        curQuality.m_useHardShadows = !curQuality.m_useHardShadows;

        bool bShadow = curQuality.m_useHardShadows;
        
        List<Light> lightsInScene = Utils.GetAllComponentsInScene<Light>();
        foreach(Light light in lightsInScene)
        {
            light.shadows = bShadow ? LightShadows.Hard : LightShadows.None;
        }
    }
    
    /// <summary>
    /// Gives submenus read access to the serialized button style.
    /// </summary>
    protected GUIStyle ButtonStyle
    {
        get { return m_buttonStyle; }
        private set { m_buttonStyle = value; }
    }
    
    /// <summary>
    /// The Build calls run in this sequence, which is the order their entries are added to m_root.
    /// The frontend and debug-utility submenus take m_root explicitly as their parent.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        
        m_root.Add(new PasswordFieldItem(this));
        BuildPromotionsInfo();
        BuildAchievementProgress();
        BuildStatisticProgress();
        BuildStory();
        BuildOptimization();
        BuildOptions();
        BuildInApps();

        BuildFrontendUtils(m_root);
        BuildSelectCamera();
        BuildDebugUtils(m_root);

        BuildExit();

        // Subscribes to the sync results that the Detect Ping action produces. DeInit removes the
        // same handler, so the two must stay paired.
        MultiPlayerAsync.SyncGameTimeController.EventSyncGameTimeResults    += OnSyncGameTimeResults;
    }

    protected override void DeInit()
    {
        base.DeInit();

        MultiPlayerAsync.SyncGameTimeController.EventSyncGameTimeResults    -= OnSyncGameTimeResults;
    }
    
    /// <summary>
    /// Creates one achievement submenu per category. Each one gets that category's list from
    /// AchievementManager, the shared button style and m_progressUpdateTime.
    /// AchievementManager.Instance must already exist when Init runs.
    /// </summary>
    public void BuildAchievementProgress()
    {
        DebugSubMenu sub                                                = new DebugSubMenu(this, "Achievement Progress");
        m_root.Add(sub);

        AchievementManager mgr                                          = SingletonGameObject<AchievementManager>.Instance;
        
        DebugAchievementsSubMenu prog;

        prog                                                            = new DebugAchievementsSubMenu(this, "Boss Achievements", 
                                                                            mgr.BossAchievements.GetAchiements(), ButtonStyle, m_progressUpdateTime);
        sub.Add(prog);

        prog                                                            = new DebugAchievementsSubMenu(this, "Fighting Achievements", 
                                                                            mgr.FightingAchievements.GetAchiements(), ButtonStyle, m_progressUpdateTime);
        sub.Add(prog);

        prog                                                            = new DebugAchievementsSubMenu(this, "Game End Achievements",   
                                                                            mgr.GameEndAchievements.GetAchiements(), ButtonStyle, m_progressUpdateTime);
        sub.Add(prog);

        prog                                                            = new DebugAchievementsSubMenu(this, "Killing Achievements",    
                                                                            mgr.KillingAchievements.GetAchiements(), ButtonStyle, m_progressUpdateTime);
        sub.Add(prog);

        prog                                                            = new DebugAchievementsSubMenu(this, "Progress Achievements",   
                                                                            mgr.ProgressAchievements.GetAchiements(), ButtonStyle, m_progressUpdateTime);
        sub.Add(prog);

        prog                                                            = new DebugAchievementsSubMenu(this, "Special Achievements",
                                                                            mgr.SpecialAchievements.GetAchiements(), ButtonStyle, m_progressUpdateTime);
        sub.Add(prog);

        prog                                                            = new DebugAchievementsSubMenu(this, "Trap Achievements",
                                                                            mgr.TrapAchievements.GetAchiements(), ButtonStyle, m_progressUpdateTime);
        sub.Add(prog);
    }

    /// <summary>
    /// Creates one DebugStatisticSubMenu per statistic key enum. The generic argument and the
    /// typeof argument name the same enum type each time.
    /// </summary>
    public void BuildStatisticProgress()
    {
        DebugSubMenu sub                                                = new DebugSubMenu(this, "Statistic Progress");
        m_root.Add(sub);

        DebugStatisticSubMenu<StChain.Key>                               statChain           = new DebugStatisticSubMenu<StChain.Key>(this, "StChain", typeof(StChain.Key), ButtonStyle);
        sub.Add(statChain);
        DebugStatisticSubMenu<StGeneral.Key>                             statGeneral         = new DebugStatisticSubMenu<StGeneral.Key>(this, "StGeneral", typeof(StGeneral.Key), ButtonStyle);
        sub.Add(statGeneral);
        DebugStatisticSubMenu<StGoodFighting.Key>                        statGoodFighting    = new DebugStatisticSubMenu<StGoodFighting.Key>(this, "StGoodFighting", typeof(StGoodFighting.Key), ButtonStyle);
        sub.Add(statGoodFighting);
        DebugStatisticSubMenu<StBadFighting.Key>                         statBadFighting     = new DebugStatisticSubMenu<StBadFighting.Key>(this, "StBadFighting", typeof(StBadFighting.Key), ButtonStyle);
        sub.Add(statBadFighting);
        DebugStatisticSubMenu<StCrowd.Key>                               statCrowd           = new DebugStatisticSubMenu<StCrowd.Key>(this, "StCrowd", typeof(StCrowd.Key), ButtonStyle);
        sub.Add(statCrowd);
        DebugStatisticSubMenu<StInventory.Key>                           statInventory       = new DebugStatisticSubMenu<StInventory.Key>(this, "StInventory", typeof(StInventory.Key), ButtonStyle);
        sub.Add(statInventory);
        DebugStatisticSubMenu<StTraps.Key>                               statTraps           = new DebugStatisticSubMenu<StTraps.Key>(this, "StTraps", typeof(StTraps.Key), ButtonStyle);
        sub.Add(statTraps);
        DebugStatisticSubMenu<StInventory.WeaponKey>                     statWeapons         = new DebugStatisticSubMenu<StInventory.WeaponKey>(this, "StInventory", typeof(StInventory.WeaponKey), ButtonStyle);
        sub.Add(statWeapons);
    }
    /// <summary>
    /// Shows "NULL" until HoFSunshaftsChangeEnabled has found the component, because only the
    /// toggle performs the lookup.
    /// </summary>
    private string HoFSunshaftsEnabled()
    {
        return "HoF SunShafts enabled " + (m_sunShaftComponent == null ? "NULL" : m_sunShaftComponent.enabled.ToString());
    }
    
    private void BuildOptimization()
    {
        DebugSubMenu sub = new DebugSubMenu(this, "Optimization");
        m_root.Add(sub);

        // This overload pairs a label getter with an action. The label text is produced by calling
        // the getter, and the action runs when the entry is used.
        sub.Add(HoFSunshaftsEnabled, HoFSunshaftsChangeEnabled);
        sub.Add(GetCurLightsQuality, ChangeCurLights);
        sub.Add(new ChangeHudEnableItem(this, "HUD"));
        sub.Add(new CharactersHideItem(this, "CHARS"));
        sub.Add(new MessageManEnableItem(this, "Messages"));

        sub.Add(new DetectLeaksItem(this, "ON/OFF Dump"));

        // Takes a snapshot of the groups present when Init runs, adding one toggle item per ObjGr
        // across every ObjectsGrouping in the scene. Groupings created later get no item.
        List<ObjectsGrouping> allObjectsGrouping = Utils.GetAllComponentsInScene<ObjectsGrouping>();
        foreach (ObjectsGrouping objectsGr in allObjectsGrouping)
        {
            foreach(ObjectsGrouping.ObjGr objGr in objectsGr.m_groups)
            {
                sub.Add(new ChangeEnableObjectItem(this, objGr.m_name, objGr.m_objects));
            }
        }

        // Nests the profiler submenu as the last entry of Optimization.
        BuildProfiler(sub);
    }

    private void BuildDetectLeaks()
    {
        DetectLeaksItem sub = new DetectLeaksItem(this, "ON/OFF Dump");
        m_root.Add(sub);
    }
    
    private void BuildDebugUtils(DebugSubMenu parent)
    {
        // Every button here acts on a singleton through a lambda when pressed. Nothing runs while
        // the menu is being built.
        DebugSubMenu sub                                                                        = new DebugSubMenu(this, "Debug utils");
        parent.Add(sub);
        
        // Sets the unspent skill points to 0. The next button resets the skills already chosen.
        sub.Add(new ButtonItem(this, "Clear free skillPoints", () => { SingletonGameObject<Profile>.Instance.GetExperience().SetSkillPoints(0); }));
        sub.Add(new ButtonItem(this, "Clear chosen skillPoints", () => { SingletonGameObject<Profile>.Instance.GetSkills().Reset(); }));

        sub.Add(new ButtonItem(this, "Reset local Hall of fame data", () => { SingletonGameObject<Profile>.Instance.GetOnlineSetting().GetHallOfFame().Reset(); }));

        sub.Add(new ButtonItem(this, "Start record", () => { Singleton<EveryplayManager>.Instance.StartRecording(); }));
        sub.Add(new ButtonItem(this, "Stop progress", () => { Singleton<EveryplayManager>.Instance.StopRecording(); }));
        sub.Add(new ButtonItem(this, "Shop everyplay", () => { Singleton<EveryplayManager>.Instance.ShowEveryplay(); }));
        sub.Add(new ButtonItem(this, "Share replay", () => { Singleton<EveryplayManager>.Instance.ShowSharingModal(); }));

        sub.Add(new ButtonItem(this, "Show all Storage log", () => { Singleton<StorageLogger>.Instance.ShowAllLoadedLog(); }));
        // Throws from inside the button callback on purpose, to test how an unhandled exception is
        // reported.
        sub.Add(new ButtonItem(this, "Do Crash!", () => { throw new System.Exception("Test exception"); }));
    }
    
    private void BuildFrontendUtils(DebugSubMenu parent)
    {
        DebugSubMenu sub                                                            = new DebugSubMenu(this, "Frontend utils");
        parent.Add(sub);

        // Switches straight to the main menu panel without changing the multiplayer mode.
        sub.Add(new FrontendScreenItem(this, "Move to MainMenu screen", FrontendManager.Panels.MainMenu));
        // Sets PvP mode and the Friends game type before opening the friends-match panel.
        sub.Add(new FriendsScreenItem(this, "Move to FriendsMatch screen (PvP)", FrontendManager.Panels.FriendsMatchScreen, MultiPlayerManager.GameMode.PvP, MultiPlayerManager.GameType.Friends));
    }

    private void BuildProfiler(DebugSubMenu parent)
    {
        DebugSubMenu sub                                                = new DebugSubMenu(this, "Profiler");
        parent.Add(sub);
        
        // The four fixed control items come before the per-sample items.
        sub.Add(new ProfilerVisibleItem(this, "Visible"));
        sub.Add(new ProfilerResetItem(this, "Reset"));
        sub.Add(new ProfilerDumpItem(this, "Dump"));
        sub.Add(new ProfilerDumpAllItem(this, "DumpAll"));

        // Starts at value 0 and steps by one per loop. The count of 106 with a post-decrement
        // check runs exactly 106 times, creating items for sample values 0 through 105.
        IGProfiler.Sample sample                                    = 0;
        int count                                                   = 106; 
        while (count-- > 0)
        {
            sub.Add(new ProfilerSampleItem(this, sample));
            sample++;
        }
    }

    private void BuildStory()
    {
        DebugSubMenu sub                                                            = new DebugSubMenu(this, "Story");
        m_root.Add(sub);

        sub.Add(new StoryItem(this, "Play"));
        sub.Add(new StoryResetItem(this, "Reset Story"));
        sub.Add(new ResetAllItem(this, "Reset All"));
    }

    private void BuildPromotionsInfo()
    {
        PromotionsItem promInfo     = new PromotionsItem(this, "Balance/Promotions/Server Info", ButtonStyle, m_progressUpdateTime);
        m_root.Add(promInfo);
    }

    private void BuildSelectCamera()
    {
        DebugSubMenu sub                                                            = new DebugSubMenu(this, "Select Camera");
        SelectCameraItem item                                                       = new SelectCameraItem(this, "CameraFree");

        m_root.Add(sub);
        sub.Add(item);
    }

    private void BuildOptions()
    {
        DebugSubMenu sub                                                            = new DebugSubMenu(this, "Options");
        m_root.Add(sub);

        // A read-only label whose text is rebuilt from the getter, showing the current on-screen
        // keyboard visibility.
        sub.Add(new LabelItem.DataGetter(() => { return "TouchScreenKeyboard.visible = " + TouchScreenKeyboard.visible; }));
        
        SelectHttpServerSubMenu httpSubMneu     = new SelectHttpServerSubMenu(this, "Select Http server", ButtonStyle);
        SelectMSServerSubMenu msSubMenu         = new SelectMSServerSubMenu(this, "Select MS server", ButtonStyle);

        // Turns MPLog info output on. It does not toggle, so pressing it again keeps it on.
        DebugMenuItem logItem                   = new ButtonItem(this, "Enable MPLog", () => { SingletonGameObject<MPLogFilter>.Instance.EnabledInfo = true; });
        DebugMenuItem commandsItem              = new ButtonItem(this, "Enable All MPCommands", () => { SingletonGameObject<MPLogFilter>.Instance.EnableAllCommands(); });
        
        sub.Add(logItem);
        sub.Add(commandsItem);
        sub.Add(httpSubMneu);
        sub.Add(msSubMenu);
        
        // Makes three checks in order: a GameManager exists, the game is in real-time multiplayer
        // mode, and this side is not a client. Any failed check logs an error and returns.
        DebugMenuItem pingItem                  = new ButtonItem(this, "Detect Ping", () => 
        {
            if (SingletonGameObject<GameManager>.TryInstance == null)
            {
                Debug.LogError("GameManager not detected!");
                return;
            }

            if (!SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
            {
                Debug.LogError("Only for RealTime mode!");
                return;
            }

            MultiPlayerManager mgr                      = SingletonGameObject<MultiPlayerManager>.Instance;

            if (mgr.IsClient())
            {
                Debug.LogError("Only for Server!");
                return;
            }
            
            // Adds one SyncGameTimeController per neighbour player in the room to the current
            // session's async container. Each one reports through EventSyncGameTimeResults, which
            // Init subscribed to.
            List<int> players                           = mgr.GetPlayers(SM_NetworkCore.CmdSendMode.neighborsInRoom);
            MultiPlayerSessionBase session              = mgr.GetCurSession();
            foreach (int player in players)
            {
                session.AsyncContainer.AddAsyncController(new MultiPlayerAsync.SyncGameTimeController(player, 5));
            }
        } );

        sub.Add(pingItem);

        // The label shows "NOT DEFINED" when no Profile exists. The action sets the notification
        // hours to 1 without checking for the Profile.
        sub.Add(
            () => { return "Local notification time " + (SingletonGameObject<Profile>.TryInstance == null ? "NOT DEFINED": SingletonGameObject<Profile>.Instance.GetCurrentSettings().GetLocalNotificationHours().ToString()); },
            () => { SingletonGameObject<Profile>.Instance.GetCurrentSettings().SetLocalNotificationHours(1); });

        // Passes InitInstance as a method group, so the action creates the console singleton. The
        // label then reports true.
        sub.Add(
            () => { return "Console Inited " + (SingletonGameObject<Console>.TryInstance != null); },
            SingletonGameObject<Console>.InitInstance);

        // Flips MailConfirmed by reading and writing the same property on the profile's online
        // settings.
        sub.Add(
            () => { return "Mail confirmed " + SingletonGameObject<Profile>.Instance.GetOnlineSetting().MailConfirmed; },
            () => { SingletonGameObject<Profile>.Instance.GetOnlineSetting().MailConfirmed = !SingletonGameObject<Profile>.Instance.GetOnlineSetting().MailConfirmed; });
    }
    
    private void BuildInApps()
    {
        DebugSubMenu sub                                                            = new DebugSubMenu(this, "InApps");
        m_root.Add(sub);

        // The product ids are Android in-app billing static test ids, each asking the store for a
        // fixed outcome. Only the "by Thumzap" variant passes true as the second argument.
        DebugMenuItem buyRefundImem                                                 = new ButtonItem(this, "Buy refunded",              () => { Singleton<StoreManager>.Instance.BuyProduct("android.test.refunded", false); });
        DebugMenuItem buyRefundByThumzapImem                                        = new ButtonItem(this, "Buy refunded by Thumzap",   () => { Singleton<StoreManager>.Instance.BuyProduct("android.test.refunded", true); });
        DebugMenuItem buyCancelImem                                                 = new ButtonItem(this, "Buy canceled",              () => { Singleton<StoreManager>.Instance.BuyProduct("android.test.canceled", false); });
        DebugMenuItem buyPurchasedImem                                              = new ButtonItem(this, "Buy purchased",             () => { Singleton<StoreManager>.Instance.BuyProduct("android.test.purchased", false); });
        DebugMenuItem buyUnavailImem                                                = new ButtonItem(this, "Buy item_unavailable",      () => { Singleton<StoreManager>.Instance.BuyProduct("android.test.item_unavailable", false); });
        
        // Entries are added in a different order from the one they were created in, so the Thumzap
        // variant appears first.
        sub.Add(buyRefundByThumzapImem);
        sub.Add(buyRefundImem);
        sub.Add(buyCancelImem);
        sub.Add(buyPurchasedImem);
        sub.Add(buyUnavailImem);
        // The button labels pair mode index 1 with Glory and index 0 with Survival. Both pass
        // "debug_menu" as the source string.
        sub.Add(new ButtonItem(this, "Unlock Glory", () => { SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().SetModeUnlocked(1, "debug_menu"); }));
        sub.Add(new ButtonItem(this, "Unlock Survival", () => { SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().SetModeUnlocked(0, "debug_menu"); }));
    }

    /// <summary>
    /// A serializable node for a nested name tree edited in the inspector. A node with no child
    /// elements counts as a scene leaf.
    /// </summary>
    [System.Serializable]
    public class SelectMenuItem
    {
        [SerializeField]
        public string                   m_name;
        [SerializeField]
        public SelectMenuItem[]         m_elements;

        public bool IsScene()
        {
            // Counts only an empty array as a leaf. Any child makes the node a branch.
            return m_elements.Length == 0;
        }
        public string GetName()
        {
            return m_name;
        }
        public SelectMenuItem[] GetElements()
        {
            return m_elements;
        }
    }

    private void OnSyncGameTimeResults(int playerId, float avgPing, float avgDeltaTime)
    {
    }
}

/// <summary>
/// Toggles rendering for one named group of GameObjects. The first renderer found decides the new
/// state for all of them.
/// </summary>
public class ChangeEnableObjectItem : DebugMenuItem
{
    GameObject[]                m_objects;

    public ChangeEnableObjectItem(IDebugMenu root, string name, GameObject[] objects) : base(root, name)
    {
        m_objects                       = objects;
    }

    /// <summary>
    /// needInit records whether the target state has been chosen yet. The first renderer's enabled
    /// value is inverted to give initFlag, and every renderer afterwards is set to initFlag, so
    /// mixed states become uniform. For example, if the first renderer is on, every renderer in the
    /// group is turned off.
    /// </summary>
    protected override void OnAction()
    {
        bool needInit = false;
        bool initFlag = false;
        foreach(GameObject go in m_objects)
        {
            Renderer[] renderers                        = go.gameObject.GetComponents<Renderer>();
            foreach(Renderer renderer in renderers)
            {
                if (!needInit)
                {
                    initFlag = !renderer.enabled;
                    needInit = true;
                }
                renderer.enabled                        = initFlag;
            }

            // In Unity, GetComponentsInChildren also returns the object's own components, so the
            // root renderers are set a second time to the same value.
            renderers                                   = go.gameObject.GetComponentsInChildren<Renderer>();
            foreach(Renderer renderer in renderers)
            {
                if (!needInit)
                {
                    initFlag = !renderer.enabled;
                    needInit = true;
                }
                renderer.enabled                        = initFlag;
            }
        }
        // Sets the reset flag on every ShowFPS even when no renderer was found.
        List<ShowFPS> componentFpsList = Utils.GetAllComponentsInScene<ShowFPS>();
        foreach(ShowFPS component in componentFpsList)
        {
            component.m_reset                           = true;
        }
    }
}

public class ChangeHudEnableItem : DebugMenuItem
{
    public ChangeHudEnableItem(IDebugMenu root, string name) : base(root, name)
    {
    }

    /// <summary>
    /// Does nothing at all, not even the ShowFPS reset, when HudManager has no instance.
    /// </summary>
    protected override void OnAction()
    {
        HudManager hud = SingletonManual<HudManager>.Instance;
        if (hud != null)
        {
            hud.m_enabled = !hud.m_enabled;

            List<ShowFPS> componentFpsList = Utils.GetAllComponentsInScene<ShowFPS>();
            foreach (ShowFPS component in componentFpsList)
            {
                component.m_reset = true;
            }
        }
    }
}

public class CharactersHideItem : DebugMenuItem
{
    public CharactersHideItem(IDebugMenu root, string name) : base(root, name)
    {
    }

    /// <summary>
    /// Uses the same first-renderer rule as ChangeEnableObjectItem, but across every character the
    /// CharacterManager returns. One press therefore shows or hides all characters together.
    /// </summary>
    protected override void OnAction()
    {
        bool needInit = false;
        bool initFlag = false;

        if (SingletonManual<CharacterManager>.Instance != null)
        {
            List<Character> chars = SingletonManual<CharacterManager>.Instance.GetCharacters();
            foreach (Character character in chars)
            {
                Renderer[] renderers = character.GetComponents<Renderer>();
                foreach (Renderer renderer in renderers)
                {
                    if (!needInit)
                    {
                        initFlag = !renderer.enabled;
                        needInit = true;
                    }
                    renderer.enabled = initFlag;
                }

                renderers = character.GetComponentsInChildren<Renderer>();
                foreach (Renderer renderer in renderers)
                {
                    if (!needInit)
                    {
                        initFlag = !renderer.enabled;
                        needInit = true;
                    }
                    renderer.enabled = initFlag;
                }
            }
        }
        // Runs whether or not a CharacterManager exists, unlike the HUD toggle.
        List<ShowFPS> componentFpsList = Utils.GetAllComponentsInScene<ShowFPS>();
        foreach (ShowFPS component in componentFpsList)
        {
            component.m_reset = true;
        }
    }
}

public class DetectLeaksItem : DebugMenuItem
{
    public DetectLeaksItem(IDebugMenu root, string name) : base(root, name)
    {
    }

    /// <summary>
    /// Inverts the DetectLeaks active state on each press.
    /// </summary>
    protected override void OnAction()
    {
        DetectLeaks instance = DetectLeaks.Instance();
        if (instance.GetActive())
            instance.SetActive(false);
        else
            instance.SetActive(true);
    }
}
public class FrontendScreenItem : DebugMenuItem
{
    private FrontendManager.Panels m_panel;

    public FrontendScreenItem(IDebugMenu root, string name, FrontendManager.Panels panel) : base(root, name)
    {
        m_panel = panel;
    }

    /// <summary>
    /// Uses ForceSwitchPanel to change to the stored panel.
    /// </summary>
    protected override void OnAction()
    {
        FrontendManager.Instance().ForceSwitchPanel(m_panel);
    }
}

public class FriendsScreenItem : FrontendScreenItem
{
    MultiPlayerManager.GameMode                 m_mode;
    MultiPlayerManager.GameType                 m_type;
    
    public FriendsScreenItem(IDebugMenu root, string name, FrontendManager.Panels panel, MultiPlayerManager.GameMode mode, MultiPlayerManager.GameType type) : base(root, name, panel)
    {
        m_mode      = mode;
        m_type      = type;
    }

    /// <summary>
    /// Sets the game mode and type before the base class switches the panel, so both are in place
    /// when the switch happens.
    /// </summary>
    protected override void OnAction()
    {
        SingletonGameObject<MultiPlayerManager>.Instance.SetGameMode(m_mode, m_type);
        base.OnAction();
    }
}

/// <summary>
/// Applies a fixed god-mode value instead of toggling. Switching it on and off needs one item built
/// with true and another built with false.
/// </summary>
public class GodModeItem : DebugMenuItem
{
    private bool m_godMode;

    public GodModeItem(IDebugMenu root, string name, bool godMode) : base(root, name)
    {
        m_godMode = godMode;
    }

    protected override void OnAction()
    {
        SingletonManual<CharacterManager>.Instance.GetPlayer().SetGodMode(m_godMode);
    }
}

public class MessageManEnableItem : DebugMenuItem
{
    public MessageManEnableItem(IDebugMenu root, string name) : base(root, name)
    {
    }

    /// <summary>
    /// Reads the MessageManager's current active state and sets the opposite.
    /// </summary>
    protected override void OnAction()
    {
        SingletonGameObject<MessageManager>.Instance.SetActive(!SingletonGameObject<MessageManager>.Instance.IsActive());
    }
}
