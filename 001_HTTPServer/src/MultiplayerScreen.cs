/*
 * Drives a frontend multiplayer panel that runs in one of two layouts chosen by GameState:
 * time-shift, with four arena buttons, or real-time, with a single enter button. The owner sets
 * GameState and the modes, calls Init and InitPictures, then supplies results through
 * OnConnectionSuccess or OnConnectionFailed, which fill the season, winner and player score labels
 * from server data or local profile progress. In each Draw call, a clicked arena becomes a pending
 * choice in m_choosedArena, and later in the same call that choice is passed to TryPlay. TryPlay
 * may first go through the rename box, the account info board or the waiting indicator, and play
 * ends by raising EventOnHide with the next panel.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using HTTPServer;

[System.Serializable]
class MultiplayerScreen : FrontendSubpanel
{
    [SerializeField]
    private HUDTextureWH m_infoIcon = new HUDTextureWH("info_icon");
    [SerializeField]
    private HUDTextureWH m_deco = new HUDTextureWH("Survival_board_03_deco_01");
    /// <summary>
    /// Given as fractions of the screen size; RecalcRect turns it into m_realMirrorDeco, a pixel
    /// rect flipped vertically, so m_deco is drawn a second time as its mirror image.
    /// </summary>
    [SerializeField]
    private Rect m_mirrorDeco;
    [SerializeField]
    private HUDTextureWH m_leadersTable;
    [SerializeField]
    private HUDTextureWH m_playerTable;
    [SerializeField]
    private HUDTextureWH m_arenasTable;
    [SerializeField]
    private HUDTextureWH m_rtArenaTable;
    /// <summary>
    /// Holds two entries set by UpdaterRegionButtonsText: index 0 is the world list and index 1 the
    /// player's own region. Draw maps the picked index onto m_isWorld.
    /// </summary>
    [SerializeField]
    private FrontendRadioButton m_regionButtons;
    /// <summary>
    /// Drawn in place of the region buttons while m_isOnline is false.
    /// </summary>
    [SerializeField]
    private HUDLabel m_internetMessage;

    [SerializeField]
    private HUDLabel m_prevSeason;
    [SerializeField]
    private HUDLabel m_prevBestShotResult;
    [SerializeField]
    private HUDLabel m_prevMarathonResult;
    [SerializeField]
    private HUDLabel m_prevBestShotWinner;
    [SerializeField]
    private HUDLabel m_prevMarathonWinner;

    [SerializeField]
    private HUDLabel m_curSeason;
    [SerializeField]
    private HUDLabel m_curBestShotResult;
    [SerializeField]
    private HUDLabel m_curMarathonResult;
    [SerializeField]
    private HUDLabel m_curBestShotWinner;
    [SerializeField]
    private HUDLabel m_curMarathonWinner;

    [SerializeField]
    private HUDLabel m_playerNickname;
    [SerializeField]
    private HUDLabel m_playerBestShot;
    [SerializeField]
    private HUDLabel m_playerMarathon;

    [SerializeField]
    private HUDLabelWithShadow m_forestArenaScore;
    [SerializeField]
    private HUDLabelWithShadow m_forestArenaFight;
    [SerializeField]
    private HUDLabelWithShadow m_forestArenaCheckpoint;
    [SerializeField]
    private HUDLabelWithShadow m_desertArenaScore;
    [SerializeField]
    private HUDLabelWithShadow m_desertArenaFight;
    [SerializeField]
    private HUDLabelWithShadow m_desertArenaCheckpoint;
    [SerializeField]
    private HUDLabelWithShadow m_mountainArenaScore;
    [SerializeField]
    private HUDLabelWithShadow m_mountainArenaFight;
    [SerializeField]
    private HUDLabelWithShadow m_mountainArenaCheckpoint;
    [SerializeField]
    private HUDLabelWithShadow m_cityArenaScore;
    [SerializeField]
    private HUDLabelWithShadow m_cityArenaFight;
    [SerializeField]
    private HUDLabelWithShadow m_cityArenaCheckpoint;
    /// <summary>
    /// Drawn only in time-shift mode; InitLabels sets its text to the translated label id followed
    /// by a colon.
    /// </summary>
    [SerializeField]
    private HUDLabel m_selectArenaLabel = new HUDLabel();
    /// <summary>
    /// Drawn as part of the real-time button, which gets it as its first and only attached item in
    /// InitArenaButtons.
    /// </summary>
    [SerializeField]
    private HUDLabel m_enterArenaLabel = new HUDLabel();
    [SerializeField]
    private ArenaButton m_forestArenaButton;
    [SerializeField]
    private ArenaButton m_desertArenaButton;
    [SerializeField]
    private ArenaButton m_mountainArenaButton;
    [SerializeField]
    private ArenaButton m_cityArenaButton;
    [SerializeField]
    private ArenaButton m_rtArenaButton;

    /// <summary>
    /// Highlight backing drawn behind the first attached item of the real-time button while that
    /// button is selected; see ArenaButton.Draw.
    /// </summary>
    [SerializeField]
    private HUDTextureWH m_rtArenaButtonSelectedBack;
    /// <summary>
    /// One highlight backing shared by all four time-shift arena buttons.
    /// </summary>
    [SerializeField]
    private HUDTextureWH m_tsArenaButtonSelectedBack;

    [SerializeField]
    private FriendsMatchScreen.FrontendFrame m_rtButtonFrame = new FriendsMatchScreen.FrontendFrame();

    [SerializeField]
    private ButtonWithBack m_leaderBoard;

    [SerializeField]
    private ButtonWithBack m_infoButton;

    [SerializeField]
    private RenameBox m_renameBox;

    [SerializeField]
    private HUDFrame m_unlockArenasFrame = new HUDFrame();

    [SerializeField]
    private HUDLabel m_unlockSurvivalArenasText = new HUDLabel();

    [SerializeField]
    private HUDLabel m_unlockGloryArenasText = new HUDLabel();

    [SerializeField]
    private FrontendButton m_unlockNowButton = new FrontendButton();

    /// <summary>
    /// Set from AppearWithOnlineValue on appearing, true after OnConnectionSuccess, and false after
    /// OnConnectionFailed or a cancelled rename. It decides between online and offline progress and
    /// whether the region buttons are shown.
    /// </summary>
    private bool m_isOnline;
    /// <summary>
    /// Second atlas received in InitPictures; it is also passed to the victory board in
    /// TryShowVictoryMessageBoard.
    /// </summary>
    private Atlas m_atlas2;
    private Rect m_realMirrorDeco;

    /// <summary>
    /// True shows world season results and false the player's region; reset to true on every
    /// appearing.
    /// </summary>
    private bool m_isWorld = true;
    /// <summary>
    /// LevelType.Number serves as the "no pending choice" value; any other value makes Draw call
    /// TryPlay and then clear it.
    /// </summary>
    private GameManager.LevelType m_choosedArena = GameManager.LevelType.Number;

    /// <summary>
    /// Raised with the panel to switch to: the leaderboard, the equipment menu after a time-shift
    /// pick, or the default panel after a real-time pick.
    /// </summary>
    public event Action<FrontendManager.Panels> EventOnHide;
    /// <summary>
    /// Raised when the app resumes from pause. It carries the current mode as an int, TSMode in
    /// time-shift and RTMode otherwise, so the listener can fetch fresh data.
    /// </summary>
    public event Action<int> EventGetData;
    /// <summary>
    /// Reset to State.Number in Init. Every mode branch here tests it through EnumHelpers, and
    /// GetStartSelectableItem asserts on any state that is neither time-shift nor real-time.
    /// </summary>
    public GameManager.State GameState { get; set; }

    private TimeShiftManager.GameMode m_TSMode = TimeShiftManager.GameMode.Number;
    public TimeShiftManager.GameMode TSMode
    {
        get
        {
            return m_TSMode;
        }
        set
        {
            // Unlock state is re-evaluated only when the mode actually changes, not when the same
            // value is set again.
            if (m_TSMode != value)
            {
                m_TSMode = value;
                DetectModeUnLocked();
            }
        }
    }

    public MultiPlayerManager.GameMode RTMode { get; set; }

    /// <summary>
    /// Because of the Conditional attribute, calls to this method are kept only where the
    /// DEBUG_SURVIVAL_SCREEN symbol is defined.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG_SURVIVAL_SCREEN")]
    public void Log(string msg)
    {
    }

    /// <summary>
    /// Sets up only the widgets that use the first atlas; the table pictures wait for InitPictures.
    /// Region texts are read from the profile here and again after each successful connection.
    /// </summary>
    public override void Init(Atlas atlas)
    {
        m_regionButtons.Init(atlas);
        m_rtArenaButtonSelectedBack.Init(atlas);
        m_tsArenaButtonSelectedBack.Init(atlas);
        UpdaterRegionButtonsText();
        InitLabels();
        InitArenaLabels();
        // Attaches the fight, score and checkpoint labels to their arena buttons, so each button
        // draws its labels together with itself.
        InitArenaButtons();
        m_infoButton.Init(atlas);
        m_leaderBoard.Init(atlas);
        m_renameBox.Init(atlas);

        // Both start at the Number value, which matches no mode branch, until the owner assigns
        // real values.
        GameState = GameManager.State.Number;
        RTMode = MultiPlayerManager.GameMode.Number;
        // Uses the screen size at this moment; nothing shown here recomputes the mirrored rect
        // later.
        RecalcRect();

        m_unlockArenasFrame.Init(atlas);
        m_unlockNowButton.Init(atlas);
    }

    public void DeInit()
    {
    }

    /// <summary>
    /// Rename box items are registered after the base items and removed before them, so
    /// registration is undone in reverse order.
    /// </summary>
    public override void InitSelectableItems(UIJoystickProcessor processor)
    {
        base.InitSelectableItems(processor);
        m_renameBox.InitSelectableItems(processor);
    }

    public override void DeInitSelectableItems(UIJoystickProcessor processor)
    {
        m_renameBox.DeInitSelectableItems(processor);
        base.DeInitSelectableItems(processor);
    }

    /// <summary>
    /// All five arena buttons are listed whatever the mode, because OnAppearingStart deactivates
    /// the ones that do not apply. The region entries are added last.
    /// </summary>
    public override List<ISelectableItem> GetSelectableItems()
    {
        List<ISelectableItem> list = base.GetSelectableItems();
        list.Add(m_forestArenaButton);
        list.Add(m_desertArenaButton);
        list.Add(m_mountainArenaButton);
        list.Add(m_cityArenaButton);
        list.Add(m_rtArenaButton);
        list.Add(m_infoButton);
        list.Add(m_leaderBoard);
        List<FrontendCombobox> costists = m_regionButtons.GetItems();
        foreach (FrontendCombobox costist in costists)
        {
            list.Add(costist);
        }

        return list;
    }

    /// <summary>
    /// Picks the first focused item by mode: the forest arena in time-shift or the enter button in
    /// real-time. Any other state asserts and returns null.
    /// </summary>
    public override ISelectableItem GetStartSelectableItem()
    {
        if (EnumHelpers.IsMPTimeShiftMode(GameState))
        {
            return m_forestArenaButton;
        }
        else if (EnumHelpers.IsMPRealTimeMode(GameState))
        {
            return m_rtArenaButton;
        }
        Assert.Throw("Unknown GameMode " + GameState);
        return null;
    }

    /// <summary>
    /// The start button always focuses the real-time enter button, in either mode.
    /// </summary>
    public override ISelectableItem GetItemForButtonStart()
    {
        return m_rtArenaButton;
    }

    /// <summary>
    /// Called separately from Init, with the second atlas. The info icon takes the info button's
    /// percent rect, the same placement that RecalcRect applies.
    /// </summary>
    public void InitPictures(Atlas atlas)
    {
        m_atlas2 = atlas;
        m_leadersTable.Init(m_atlas2);
        m_playerTable.Init(m_atlas2);
        m_arenasTable.Init(m_atlas2);
        m_rtArenaTable.Init(m_atlas2);
        m_rtButtonFrame.Init(m_atlas2);

        Rect infoButtonRect = m_infoButton.GetRectPercent();
        m_infoIcon.SetRect(infoButtonRect.x,infoButtonRect.y,infoButtonRect.width, infoButtonRect.height);
        m_infoIcon.Init(m_atlas2);
        m_deco.Init(m_atlas2);
    }

    /// <summary>
    /// The fight label is added first to each arena button, so it is item 1, the one that
    /// ArenaButton.Draw highlights and scales when the button is selected. The score and checkpoint
    /// labels follow unscaled. The real-time button carries only m_enterArenaLabel.
    /// </summary>
    private void InitArenaButtons()
    {
        // Forest
        m_forestArenaButton.TextureBackForSelectableState = m_tsArenaButtonSelectedBack;
        m_forestArenaButton.Init();
        m_forestArenaButton.AddDrawObject(m_forestArenaFight);
        m_forestArenaButton.AddDrawObject(m_forestArenaScore);
        m_forestArenaButton.AddDrawObject(m_forestArenaCheckpoint);

        // Desert
        m_desertArenaButton.TextureBackForSelectableState = m_tsArenaButtonSelectedBack;
        m_desertArenaButton.Init();
        m_desertArenaButton.AddDrawObject(m_desertArenaFight);
        m_desertArenaButton.AddDrawObject(m_desertArenaScore);
        m_desertArenaButton.AddDrawObject(m_desertArenaCheckpoint);

        // Mountain
        m_mountainArenaButton.TextureBackForSelectableState = m_tsArenaButtonSelectedBack;
        m_mountainArenaButton.Init();
        m_mountainArenaButton.AddDrawObject(m_mountainArenaFight);
        m_mountainArenaButton.AddDrawObject(m_mountainArenaScore);
        m_mountainArenaButton.AddDrawObject(m_mountainArenaCheckpoint);

        // City
        m_cityArenaButton.TextureBackForSelectableState = m_tsArenaButtonSelectedBack;
        m_cityArenaButton.Init();
        m_cityArenaButton.AddDrawObject(m_cityArenaFight);
        m_cityArenaButton.AddDrawObject(m_cityArenaScore);
        m_cityArenaButton.AddDrawObject(m_cityArenaCheckpoint);


        // RT
        m_rtArenaButton.TextureBackForSelectableState = m_rtArenaButtonSelectedBack;
        m_rtArenaButton.Init();
        m_rtArenaButton.AddDrawObject(m_enterArenaLabel);
    }

    private void InitLabels()
    {
        m_internetMessage.Init();
        m_prevSeason.Init();
        m_prevBestShotResult.Init();
        m_prevMarathonResult.Init();
        m_prevBestShotWinner.Init();
        m_prevMarathonWinner.Init();
        m_curSeason.Init();
        m_curBestShotResult.Init();
        m_curMarathonResult.Init();
        m_curBestShotWinner.Init();
        m_curMarathonWinner.Init();
        m_playerNickname.Init();
        m_playerBestShot.Init();
        m_playerMarathon.Init();
        m_selectArenaLabel.Init();
        m_selectArenaLabel.SetText(m_selectArenaLabel.GetID().Translate() + ":");
        m_enterArenaLabel.Init();
    }

    private void InitArenaLabels()
    {
        m_forestArenaScore.Init();
        m_desertArenaScore.Init();
        m_mountainArenaScore.Init();
        m_cityArenaScore.Init();
        m_forestArenaCheckpoint.Init();
        m_desertArenaCheckpoint.Init();
        m_mountainArenaCheckpoint.Init();
        m_cityArenaCheckpoint.Init();
        m_forestArenaFight.Init();
        m_desertArenaFight.Init();
        m_mountainArenaFight.Init();
        m_cityArenaFight.Init();
    }
    /// <summary>
    /// Places the y origin at the rect's bottom edge and makes the height negative, which flips the
    /// drawn texture vertically. Example: m_mirrorDeco (0.1, 0.2, 0.3, 0.4) on a 1000 by 500 screen
    /// gives x 100, y (0.2 + 0.4) * 500 = 300, width 300 and height -200.
    /// </summary>
    private void RecalcRect()
    {
        m_realMirrorDeco.Set(m_mirrorDeco.x * Screen.width,
                           (m_mirrorDeco.y + m_mirrorDeco.height) * Screen.height,
                           m_mirrorDeco.width * Screen.width,
                           -m_mirrorDeco.height * Screen.height);
        Rect infoButtonRect = m_infoButton.GetRectPercent();
        m_infoIcon.SetRect(infoButtonRect.x, infoButtonRect.y, infoButtonRect.width, infoButtonRect.height);
    }

    /// <summary>
    /// An open rename box is modal: only it ticks, and false is returned without calling base.Tick.
    /// While the waiting indicator is active nothing ticks at all. Otherwise only the buttons of
    /// the current mode tick.
    /// </summary>
    public override bool Tick(float delta)
    {
        if (m_renameBox.IsVisible())
        {
            m_renameBox.Tick();
            return false;
        }

        if (SingletonGameObject<WaitingManager>.Instance.IsActive())
        {
            return false;
        }

        m_regionButtons.Tick();
        m_infoButton.Tick();
        m_leaderBoard.Tick();
        if (EnumHelpers.IsMPTimeShiftMode(GameState))
        {
            TickArenaButtons(delta);
        }
        else if (EnumHelpers.IsMPRealTimeMode(GameState))
        {
            m_rtArenaButton.Tick();
        }
        return base.Tick(delta);
    }

    private void TickArenaButtons(float delta)
    {
        // The unlock-now button ticks only while the mode counts as locked.
        if (!m_isModeUnLocked)
        {
            m_unlockNowButton.Tick(delta);
        }
        m_forestArenaButton.Tick();
        m_desertArenaButton.Tick();
        m_mountainArenaButton.Tick();
        m_cityArenaButton.Tick();
    }

    /// <summary>
    /// Order matters here. DrawArenaButtons turns a click into m_choosedArena, which is acted on
    /// further down in the same call. The rename box and the waiting indicator are drawn last so
    /// they sit over the rest of the panel.
    /// </summary>
    public override void Draw()
    {
        if (m_leaderBoard.Draw())
        {
            EventOnHide.SafeInvoke(FrontendManager.Panels.LeaderBoardScreen);
        }

        if (m_infoButton.Draw())
        {
            if (EnumHelpers.IsMPTimeShiftMode(GameState))
            {
                SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.TimeshiftSurvivalMessage);
            }
            else if (EnumHelpers.IsMPRealTimeMode(GameState))
            {
                SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.MultiplayerScrollMessage);
            }
        }

        DrawPictures();

        // Region choice is offered only online. A result of -1 means nothing new was picked; 0
        // selects world results and any other index the region.
        if (m_isOnline)
        {
            int regionSelected = -1;
            regionSelected = m_regionButtons.Draw();

            if (regionSelected != -1)
            {
                m_isWorld = regionSelected == 0;
                UpdateSeasonLabels();
            }
        }
        else
        {
            m_internetMessage.Draw();
        }

        DrawArenaButtons();
        DrawLabels();

        // A pending arena waits while the account info board is showing, because closing that
        // board calls Play through OnInfoAboutAccount. With any other board, or no board, TryPlay
        // runs and the choice is then cleared.
        if (m_choosedArena != GameManager.LevelType.Number)
        {
            if (!SingletonGameObject<MessageBoardManager>.Instance.IsActive() ||
                SingletonGameObject<MessageBoardManager>.Instance.GetMessageType() != MessageBoardManager.Messages.InfoAboutAccount)
            {
                TryPlay();
                m_choosedArena = GameManager.LevelType.Number;
            }
        }

        if (m_renameBox.IsVisible())
        {
            m_renameBox.Draw();
        }

        SingletonGameObject<WaitingManager>.Instance.Draw();
    }

    private void DrawPictures()
    {
        m_leadersTable.Draw();
        m_playerTable.Draw();
        m_infoIcon.Draw();
        m_deco.Draw();
        // Draws m_deco a second time, flipped into the mirrored rect built by RecalcRect.
        m_deco.Draw(m_realMirrorDeco);
        if (EnumHelpers.IsMPTimeShiftMode(GameState))
        {
            m_arenasTable.Draw();
        }
        else if (EnumHelpers.IsMPRealTimeMode(GameState))
        {
            m_rtArenaTable.Draw();
            m_rtButtonFrame.Draw();
        }
    }

    private void DrawArenaButtons()
    {
        if (m_forestArenaButton.Draw())
        {
            TrySetChosedArena(GameManager.LevelType.Forest);
        }

        if (m_desertArenaButton.Draw())
        {
            TrySetChosedArena(GameManager.LevelType.Desert);
        }

        if (m_mountainArenaButton.Draw())
        {
            TrySetChosedArena(GameManager.LevelType.Mountain);
        }

        if (m_cityArenaButton.Draw())
        {
            TrySetChosedArena(GameManager.LevelType.City);
        }

        // The real-time button skips m_choosedArena and calls TryPlay at once, so the rename box
        // receives LevelType.Number if it opens.
        if (m_rtArenaButton.Draw())
        {
            TryPlay();
        }
    }

    /// <summary>
    /// While the mode counts as locked, a click starts buying the first unlock product that is
    /// valid for the current GameState and TSMode, and asserts if none matches. Otherwise it
    /// records the arena and its saved checkpoint for PlayTimeshift.
    /// </summary>
    private void TrySetChosedArena(GameManager.LevelType chosedLevel)
    {
        if (!m_isModeUnLocked)
        {
            List<ShopItemModeUnlock> shopItemModeUnlocks = Singleton<ShopManager>.Instance.GetItems<ShopItemModeUnlock>();
            foreach (ShopItemModeUnlock shopItemModeUnlock in shopItemModeUnlocks)
            {
                if (shopItemModeUnlock.IsValid(GameState, (int)TSMode))
                {
                    Singleton<StoreManager>.Instance.BuyProduct(shopItemModeUnlock, SingletonGameObject<Profile>.Instance.GetCurrentSettings().GetAlternativeInApp);
                    return;
                }
            }
            Assert.Throw("Not found product for " + GameState + " and " + TSMode);
        }
        else
        {
            m_choosedArena = chosedLevel;
            TimeShiftSettings st = SingletonGameObject<Profile>.Instance.GetTimeShiftSettings();
            // The checkpoint comes from online or offline progress according to the current
            // connection flag, so the same arena can resume at different stages. Any level other
            // than the four arenas leaves m_currentStage unchanged.
            TimeShiftProgress curProgress = m_isOnline ? st.ProgressOnline : st.ProgressOffline;
            switch (chosedLevel)
            {
                case GameManager.LevelType.Forest:
                    m_currentStage = curProgress.SurvivalArena01.CurCheckPoint;
                    break;
                case GameManager.LevelType.Desert:
                    m_currentStage = curProgress.SurvivalArena02.CurCheckPoint;
                    break;
                case GameManager.LevelType.Mountain:
                    m_currentStage = curProgress.SurvivalArena03.CurCheckPoint;
                    break;
                case GameManager.LevelType.City:
                    m_currentStage = curProgress.SurvivalArena04.CurCheckPoint;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Season and player labels are drawn in both modes; the arena prompt is drawn only in
    /// time-shift.
    /// </summary>
    private void DrawLabels()
    {
        m_prevSeason.Draw();
        m_prevBestShotResult.Draw();
        m_prevMarathonResult.Draw();
        m_prevBestShotWinner.Draw();
        m_prevMarathonWinner.Draw();
        m_curSeason.Draw();
        m_curBestShotResult.Draw();
        m_curMarathonResult.Draw();
        m_curBestShotWinner.Draw();
        m_curMarathonWinner.Draw();
        m_playerNickname.Draw();
        m_playerBestShot.Draw();
        m_playerMarathon.Draw();

        if (EnumHelpers.IsMPTimeShiftMode(GameState))
        {
            m_selectArenaLabel.Draw();
        }
    }

    public bool IsRenameBoxVisible()
    {
        return m_renameBox.IsVisible();
    }

    /// <summary>
    /// Resets the region picker to world, reads the online flag, subscribes to pause and purchase
    /// events (undone in OnHidingStart), and activates only the buttons of the current mode.
    /// Checkpoint labels are shown only for time-shift survival, the one case where
    /// UpdateScoreLabels fills them.
    /// </summary>
    public override void OnAppearingStart()
    {
        base.OnAppearingStart();
        m_regionButtons.SetActive(0);
        m_regionButtons.SetDrawTexture(false);
        m_isWorld = true;
        // A missing delegate makes the panel appear offline.
        m_isOnline = AppearWithOnlineValue != null ? AppearWithOnlineValue() : false;

        FrontendManager.Instance().OnPauseEvent += OnPause;
        DetectModeUnLocked();
        InitStoreCallbacks();

        bool isTSMode = EnumHelpers.IsMPTimeShiftMode(GameState);
        m_forestArenaButton.SetActive(isTSMode);
        m_desertArenaButton.SetActive(isTSMode);
        m_mountainArenaButton.SetActive(isTSMode);
        m_cityArenaButton.SetActive(isTSMode);
        m_rtArenaButton.SetActive(EnumHelpers.IsMPRealTimeMode(GameState));

        bool showChecpoints = isTSMode && EnumHelpers.IsSurvival(TSMode);

        m_forestArenaCheckpoint.SetVisible(showChecpoints);
        m_desertArenaCheckpoint.SetVisible(showChecpoints);
        m_mountainArenaCheckpoint.SetVisible(showChecpoints);
        m_cityArenaCheckpoint.SetVisible(showChecpoints);
    }

    /// <summary>
    /// Acts only on resume, and only while the panel is active and not in the middle of hiding.
    /// </summary>
    private void OnPause(bool pause)
    {
        if (!pause && m_active)
        {
            if (!IsHiding())
            {
                EventGetData.SafeInvoke(EnumHelpers.IsMPTimeShiftMode(GameState) ? (int)TSMode : (int)RTMode);
            }
        }
    }

    /// <summary>
    /// Store callbacks are dropped before the base hiding logic runs; the pause handler is dropped
    /// after it.
    /// </summary>
    public override void OnHidingStart()
    {
        DeInitStoreCallbacks();
        base.OnHidingStart();
        FrontendManager.Instance().OnPauseEvent -= OnPause;
    }

    private void InitStoreCallbacks()
    {
        StoreManager.EventProductBought += OnProductBought;
    }
    private void DeInitStoreCallbacks()
    {
        StoreManager.EventProductBought -= OnProductBought;
    }
    /// <summary>
    /// Compares the bought store id with every unlock product. The first match shows the unlock
    /// board with a translated mode key, for example "btn_glory" for a mode named Glory. Unlock
    /// state is re-checked whether or not anything matched.
    /// </summary>
    private void OnProductBought(string id)
    {
        List<ShopItemModeUnlock> shopItemModeUnlocks = Singleton<ShopManager>.Instance.GetItems<ShopItemModeUnlock>();
        foreach (ShopItemModeUnlock shopItemModeUnlock in shopItemModeUnlocks)
        {
            if (Singleton<StoreManager>.Instance.GetStoreID(shopItemModeUnlock) == id)
            {
                SingletonGameObject<MessageBoardManager>.Instance.SetActiveWithArgs(MessageBoardManager.Messages.TimeShiftModeUnlocked, OnMessageBoard,
                                                                                    StringExt.Translate("btn_" + shopItemModeUnlock.GetTSMode.ToString().ToLower()));
                break;
            }
        }
        DetectModeUnLocked();
    }

    /// <summary>
    /// Season data stored by OnConnectionSuccess and read by the online label updates and the
    /// victory board.
    /// </summary>
    private CurrentSeasonParsingItem m_seasonsInfo;
    /// <summary>
    /// Checkpoint index recorded by TrySetChosedArena and written into the survival session by
    /// PlayTimeshift.
    /// </summary>
    private int m_currentStage;

    /// <summary>
    /// Callback for the boards this panel opens. After a new-season or unlock board, a forced
    /// victory board is tried first; the stored follow-up action runs only if no victory board is
    /// shown.
    /// </summary>
    private void OnMessageBoard(MessageBoardManager.Messages msgType, MessageBoardManager.MessageBoardState msgRes)
    {
        switch (msgType)
        {
            case MessageBoardManager.Messages.TimeshiftGetAward:
                {
                    Assert.Throw("Nothing do in hear");
                    break;
                }
            case MessageBoardManager.Messages.TimeshiftNewSeasonStarted:
            case MessageBoardManager.Messages.TimeShiftModeUnlocked:
                {
                    if (!TryShowVictoryMessageBoard(true))
                    {
                        // The action is taken and cleared before it runs, so a follow-up that the
                        // action itself stores is not wiped afterwards.
                        Action act = m_actionAfterNewSeasonMessage;
                        m_actionAfterNewSeasonMessage = null;
                        act.SafeInvoke();
                    }
                    break;
                }
            default:
                Assert.Throw("Unknown message type " + msgType);
                break;
        }
    }

    /// <summary>
    /// Fills every season label with placeholders. The current season title gets four of them to
    /// fill the same format slots as the online season number, days, hours and minutes. Player
    /// scores come from local offline progress.
    /// </summary>
    private void GetOfflineResults()
    {
        m_prevSeason.SetText(string.Format(m_prevSeason.GetID().Translate(), "---"));
        m_prevBestShotResult.SetText(m_prevBestShotResult.GetID().Translate() + "---");
        m_prevMarathonResult.SetText(m_prevMarathonResult.GetID().Translate() + "---");
        m_prevBestShotWinner.SetText("---");
        m_prevMarathonWinner.SetText("---");

        m_curSeason.SetText(string.Format(m_curSeason.GetID().Translate(), "---", "--", "--", "--"));
        m_curBestShotResult.SetText(m_curBestShotResult.GetID().Translate() + "---");
        m_curMarathonResult.SetText(m_curMarathonResult.GetID().Translate() + "---");
        m_curBestShotWinner.SetText("---");
        m_curMarathonWinner.SetText("---");

        // Offline, the nickname label shows its own translated text in place of a player name.
        m_playerNickname.SetText(m_playerNickname.GetID().Translate());
        if (EnumHelpers.IsMPTimeShiftMode(GameState))
        {
            UpdateScoreLabels(SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().ProgressOffline);
        }
        else if (EnumHelpers.IsMPRealTimeMode(GameState))
        {
            UpdateScoreLabels(SingletonGameObject<Profile>.Instance.GetRealTimeSettings().Progress);
        }
    }

    private void GetOnlineResults()
    {
        // Reads m_seasonsInfo, so OnConnectionSuccess stores it before calling this.
        int seasonNumber = m_seasonsInfo.m_currentSeasonNumber;
        // The previous season number is the current one minus one; UpdateSeasonLabels replaces
        // this title with a placeholder when the current season is the first.
        m_prevSeason.SetText(string.Format(m_prevSeason.GetID().Translate(), seasonNumber - 1));

        TimeSpan seasonTimeLeft = m_seasonsInfo.m_currentSeasonTimeLeft;
        // Days are whole total days, while hours and minutes are TimeSpan components: 2 days, 5
        // hours and 30 minutes left formats as 2, 5, 30.
        m_curSeason.SetText(string.Format(m_curSeason.GetID().Translate(), seasonNumber, (int)seasonTimeLeft.TotalDays, seasonTimeLeft.Hours, seasonTimeLeft.Minutes));

        m_playerNickname.SetText(SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerName);

        UpdateSeasonLabels();

        if (EnumHelpers.IsMPTimeShiftMode(GameState))
        {
            UpdateScoreLabels(SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().ProgressOnline);

            // A season number that differs from the stored one is saved and announced once.
            // OnMessageBoard then chains the victory board or the pending action.
            if (SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().CurrentSeasonNumber != seasonNumber)
            {
                SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().CurrentSeasonNumber = seasonNumber;
                SingletonGameObject<MessageBoardManager>.Instance.SetActiveWithArgs(MessageBoardManager.Messages.TimeshiftNewSeasonStarted, OnMessageBoard, seasonNumber);
            }
        }
        else if (EnumHelpers.IsMPRealTimeMode(GameState))
        {
            UpdateScoreLabels(SingletonGameObject<Profile>.Instance.GetRealTimeSettings().Progress);

            if (SingletonGameObject<Profile>.Instance.GetRealTimeSettings().CurrentSeasonNumber != seasonNumber)
            {
                SingletonGameObject<Profile>.Instance.GetRealTimeSettings().CurrentSeasonNumber = seasonNumber;
                SingletonGameObject<MessageBoardManager>.Instance.SetActiveWithArgs(MessageBoardManager.Messages.TimeshiftNewSeasonStarted, OnMessageBoard, seasonNumber);
            }
        }
    }

    /// <summary>
    /// m_isWorld selects world or region results. Previous season values appear only from season 2
    /// onward, and only when both a winner name and a non-zero result exist. Current season values
    /// need only a non-zero result.
    /// </summary>
    public void UpdateSeasonLabels()
    {
        CurrentSeasonParsingItem.SeasonProgress prevSeason;
        CurrentSeasonParsingItem.SeasonProgress curSeason;

        if (m_isWorld)
        {
            prevSeason = m_seasonsInfo.m_worldPrevSeason;
            curSeason = m_seasonsInfo.m_worldCurSeason;
        }
        else
        {
            prevSeason = m_seasonsInfo.m_regionPrevSeason;
            curSeason = m_seasonsInfo.m_regionCurSeason;
        }
       
        if (m_seasonsInfo.m_currentSeasonNumber > 1)
        {
            if (prevSeason.m_bestShotWinner.Length == 0 || prevSeason.m_bestShotResult == 0)
            {
                m_prevBestShotWinner.SetText("---");
                m_prevBestShotResult.SetText(m_prevBestShotResult.GetID().Translate() + "---");
            }
            else
            {
                m_prevBestShotWinner.SetText(prevSeason.m_bestShotWinner);
                m_prevBestShotResult.SetText(m_prevBestShotResult.GetID().Translate() + prevSeason.m_bestShotResult.FormatNumberByDigitNumber(3));
            }

            if (prevSeason.m_marathonWinner.Length == 0 || prevSeason.m_marathonResult == 0)
            {
                
                m_prevMarathonWinner.SetText("---");
                m_prevMarathonResult.SetText(m_prevMarathonResult.GetID().Translate() + "---");
            }
            else
            {
                m_prevMarathonWinner.SetText(prevSeason.m_marathonWinner);
                m_prevMarathonResult.SetText(m_prevMarathonResult.GetID().Translate() + prevSeason.m_marathonResult.FormatNumberByDigitNumber(3));
            }
        }
        else
        {
            m_prevSeason.SetText(string.Format(m_prevSeason.GetID().Translate(), "---"));
            m_prevBestShotResult.SetText(m_prevBestShotResult.GetID().Translate() + "---");
            m_prevMarathonResult.SetText(m_prevMarathonResult.GetID().Translate() + "---");
            m_prevBestShotWinner.SetText("---");
            m_prevMarathonWinner.SetText("---");
        }

        // Only the result is tested here, so a non-zero result with an empty winner name shows an
        // empty winner label.
        if (curSeason.m_bestShotResult == 0)
        {
            m_curBestShotWinner.SetText("---");
            m_curBestShotResult.SetText(m_curBestShotResult.GetID().Translate() + "---");
        }
        else
        {
            m_curBestShotWinner.SetText(curSeason.m_bestShotWinner);
            m_curBestShotResult.SetText(m_curBestShotResult.GetID().Translate() + curSeason.m_bestShotResult.FormatNumberByDigitNumber(3));
        }

        if (curSeason.m_marathonResult == 0)
        {
            m_curMarathonWinner.SetText("---");
            m_curMarathonResult.SetText(m_curMarathonResult.GetID().Translate() + "---");
        }
        else
        {
            m_curMarathonWinner.SetText(curSeason.m_marathonWinner);
            m_curMarathonResult.SetText(m_curMarathonResult.GetID().Translate() + curSeason.m_marathonResult.FormatNumberByDigitNumber(3));
        }
    }

    /// <summary>
    /// Real-time scores are chosen by RTMode; PvP reads the HotSandals fields. Modes without a case
    /// leave the labels unchanged.
    /// </summary>
    private void UpdateScoreLabels(RealTimeProgress rtp)
    {
        switch (RTMode)
        {
            case MultiPlayerManager.GameMode.Survival:
                m_playerBestShot.SetText(rtp.SurvivalBestShot.FormatNumberByDigitNumber(3));
                m_playerMarathon.SetText(rtp.SurvivalMarathon.FormatNumberByDigitNumber(3));
                break;
            case MultiPlayerManager.GameMode.Glory:
                m_playerBestShot.SetText(rtp.GloryBestShot.FormatNumberByDigitNumber(3));
                m_playerMarathon.SetText(rtp.GloryMarathon.FormatNumberByDigitNumber(3));
                break;
            case MultiPlayerManager.GameMode.PvP:
                m_playerBestShot.SetText(rtp.HotSandalsBestShot.FormatNumberByDigitNumber(3));
                m_playerMarathon.SetText(rtp.HotSandalsMarathon.FormatNumberByDigitNumber(3));
                break;
        }
    }

    /// <summary>
    /// Only Survival fills the checkpoint labels, showing the stored index plus one, so
    /// CurCheckPoint 0 appears as 1. Glory updates scores only, and any other TSMode asserts.
    /// </summary>
    public void UpdateScoreLabels(TimeShiftProgress tsp)
    {
        switch (TSMode)
        {
            case TimeShiftManager.GameMode.Survival:
                m_playerBestShot.SetText(tsp.SurvivalBestShot.FormatNumberByDigitNumber(3));
                m_playerMarathon.SetText(tsp.SurvivalMarathon.FormatNumberByDigitNumber(3));

                m_forestArenaScore.SetText(m_forestArenaScore.GetID().Translate() + tsp.SurvivalArena01.BestScore.FormatNumberByDigitNumber(3));
                m_desertArenaScore.SetText(m_desertArenaScore.GetID().Translate() + tsp.SurvivalArena02.BestScore.FormatNumberByDigitNumber(3));
                m_mountainArenaScore.SetText(m_mountainArenaScore.GetID().Translate() + tsp.SurvivalArena03.BestScore.FormatNumberByDigitNumber(3));
                m_cityArenaScore.SetText(m_cityArenaScore.GetID().Translate() + tsp.SurvivalArena04.BestScore.FormatNumberByDigitNumber(3));

                m_forestArenaCheckpoint.SetText(m_forestArenaCheckpoint.GetID().Translate() + (tsp.SurvivalArena01.CurCheckPoint + 1));
                m_desertArenaCheckpoint.SetText(m_desertArenaCheckpoint.GetID().Translate() + (tsp.SurvivalArena02.CurCheckPoint + 1));
                m_mountainArenaCheckpoint.SetText(m_mountainArenaCheckpoint.GetID().Translate() + (tsp.SurvivalArena03.CurCheckPoint + 1));
                m_cityArenaCheckpoint.SetText(m_cityArenaCheckpoint.GetID().Translate() + (tsp.SurvivalArena04.CurCheckPoint + 1));
                break;
            case TimeShiftManager.GameMode.Glory:
                m_playerBestShot.SetText(tsp.GloryBestShot.FormatNumberByDigitNumber(3));
                m_playerMarathon.SetText(tsp.GloryMarathon.FormatNumberByDigitNumber(3));

                m_forestArenaScore.SetText(m_forestArenaScore.GetID().Translate() + tsp.GloryArena01.BestScore.FormatNumberByDigitNumber(3));
                m_desertArenaScore.SetText(m_desertArenaScore.GetID().Translate() + tsp.GloryArena02.BestScore.FormatNumberByDigitNumber(3));
                m_mountainArenaScore.SetText(m_mountainArenaScore.GetID().Translate() + tsp.GloryArena03.BestScore.FormatNumberByDigitNumber(3));
                m_cityArenaScore.SetText(m_cityArenaScore.GetID().Translate() + tsp.GloryArena04.BestScore.FormatNumberByDigitNumber(3));
                break;
            default:
                Assert.Throw("Unknown Game mode : " + TSMode.ToString());
                break;
        }
    }

    /// <summary>
    /// On a successful rename the arena becomes pending again and the account details board is
    /// shown; closing that board starts play. On cancel the panel drops to offline results and
    /// shows a connection error whose callback reopens the rename box for the same arena.
    /// </summary>
    private void OnRenameClosed(bool renamed, GameManager.LevelType arena)
    {
        if (renamed)
        {
            m_choosedArena = arena;

            OnlineSettings st = SingletonGameObject<Profile>.Instance.GetOnlineSetting();
            SingletonGameObject<MessageBoardManager>.Instance.SetActiveWithArgs(MessageBoardManager.Messages.InfoAboutAccount, OnInfoAboutAccount, st.PlayerName, st.PlayerId, st.PlayerPassword);
        }
        else
        {
            // renamed is false in this branch, so this switches the panel offline.
            m_isOnline = renamed;
            SingletonGameObject<TimeShiftManager>.Instance.UpdateGameMode(TSMode, m_isOnline);
            GetOfflineResults();
            m_choosedArena = GameManager.LevelType.Number;
            SingletonGameObject<ConnectionErrorManager>.Instance.ShowConnectionError(() =>
                {
                    m_renameBox.Show(OnRenameClosed, arena);
                });
        }
    }

    private void OnInfoAboutAccount(MessageBoardManager.Messages msg, MessageBoardManager.MessageBoardState state)
    {
        Play();
    }

    /// <summary>
    /// Does nothing while the rename box is open. A player without an id or a name goes through the
    /// rename box first, and a named player without a token waits on the waiting indicator. Both
    /// checks apply only in real-time, or when the time-shift session started online; otherwise
    /// play starts directly.
    /// </summary>
    private void TryPlay()
    {
        if (!m_renameBox.IsVisible())
        {
            if (SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId < 0 ||
                !SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerNamed)
            {
                if (EnumHelpers.IsMPRealTimeMode(GameState) || SingletonGameObject<TimeShiftManager>.Instance.IsStartedAsOnline())
                {
                    m_renameBox.Show(OnRenameClosed, m_choosedArena);
                    return;
                }
            }

            if (SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId >= 0 &&
                SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerNamed &&
                SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerToken.Length == 0)
            {
                if (EnumHelpers.IsMPRealTimeMode(GameState) || SingletonGameObject<TimeShiftManager>.Instance.IsStartedAsOnline())
                {
                    // Returns without playing; Tick stays blocked while the waiting indicator is
                    // active.
                    SingletonGameObject<WaitingManager>.Instance.SetActive(true);
                    return;
                }
            }

            Play();
        }

    }

    private void Play()
    {
        if (EnumHelpers.IsMPTimeShiftMode(GameState))
        {
            PlayTimeshift();
        }
        else if (EnumHelpers.IsMPRealTimeMode(GameState))
        {
            PlayRealTime();
        }
    }

    /// <summary>
    /// Writes the chosen arena into the current time-shift session and, for survival, the
    /// checkpoint to resume from, then switches to the equipment menu.
    /// </summary>
    private void PlayTimeshift()
    {
        SingletonGameObject<TimeShiftManager>.Instance.CurSession.LevelType = m_choosedArena;
        if (EnumHelpers.IsSurvival(TSMode))
        {
            SingletonGameObject<TimeShiftManager>.Instance.GetSessionSurvival().CurCheckPoint = m_currentStage;
        }

        EventOnHide.SafeInvoke(FrontendManager.Panels.EquipmentMenu);
    }

    private void PlayRealTime()
    {
        EventOnHide.SafeInvoke(FrontendManager.Panels.Default);
    }

    /// <summary>
    /// Index 0 is the translated world label and index 1 the player's region name in lower case;
    /// this order matches the index test in Draw.
    /// </summary>
    private void UpdaterRegionButtonsText()
    {
        var list = new List<string>();
        list.Add("btn_world".Translate());

        list.Add(SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerRegionName.ToLower());

        m_regionButtons.SetText(list);
    }

    /// <summary>
    /// Switches to offline, passes the new state to the time-shift manager, and refills the labels
    /// from local progress.
    /// </summary>
    public void OnConnectionFailed()
    {
        m_isOnline = false;
        SingletonGameObject<TimeShiftManager>.Instance.UpdateGameMode(TSMode, m_isOnline);
        GetOfflineResults();
    }

    /// <summary>
    /// The info is stored before GetOnlineResults, which reads it. The victory board is tried
    /// without forcing, after the labels are filled.
    /// </summary>
    public void OnConnectionSuccess(CurrentSeasonParsingItem result)
    {
        m_isOnline = true;
        m_seasonsInfo = result;
        UpdaterRegionButtonsText();
        GetOnlineResults();
        TryShowVictoryMessageBoard(false);
    }

    /// <summary>
    /// Queried once per appearing to set the initial m_isOnline.
    /// </summary>
    public Func<bool> AppearWithOnlineValue { get; set; }

    /// <summary>
    /// Button that draws its attached labels on top of itself and, while selected, adds a blinking
    /// backing and a scale effect to its first attached item.
    /// </summary>
    [Serializable]
    public class ArenaButton : ButtonOneStateWithoutTexture
    {
        /// <summary>
        /// GUI color saved when the button becomes selected and restored when it returns to idle or
        /// after the highlighted item is drawn.
        /// </summary>
        private Color m_normalColor = Color.white;
        private List<IDrawable> m_drawableItems = new List<IDrawable>();
        /// <summary>
        /// Never changed from identity, so assigning it to GUI.matrix clears any scale before and
        /// after the highlighted item.
        /// </summary>
        private Matrix4x4 m_pushMatrix = Matrix4x4.identity;
        public HUDTextureWH TextureBackForSelectableState { get; set; }

        public override void SetSelectionState(SelectionState state)
        {
            if (state == SelectionState.Idle)
            {
                GUI.color = m_normalColor;
            }
            else if (state == SelectionState.Selected)
            {
                m_normalColor = GUI.color;
            }

            base.SetSelectionState(state);
        }

        /// <summary>
        /// Returns the base click result; attached items are skipped while the button is inactive.
        /// </summary>
        public override bool Draw()
        {
            bool success = base.Draw();

            if (!m_active)
            {
                return success;
            }

            int indx = 0;

            foreach (IDrawable o in m_drawableItems)
            {
                indx++;

                if (m_selectionState == SelectionState.Selected && TextureBackForSelectableState != null && indx == 1)
                {
                    // indx == 1 - it's dirty hack
                    Rect rect = o.GetRect();
                    m_normalColor = GUI.color;
                    Color c = m_normalColor;
                    CurrentSettings curSettings = SingletonGameObject<Profile>.Instance.GetCurrentSettings();
                    float frequency = curSettings.GetSelectionBlinkingFrequency();
                    // PingPong over the frequency, normalised to 0..1: a frequency of 0.5 and a
                    // state time of 0.7 give PingPong 0.3 and a lerp of 0.6.
                    float lerpIndx = Mathf.PingPong(m_timeInCurrentState, frequency) / frequency;
                    c = Color.Lerp(curSettings.GetSelectionColorFrom(), curSettings.GetSelectionColorTo(), lerpIndx);

                    GUI.color = c;

                    Vector2 p = TextureBackForSelectableState.GetPos();
                    Vector2 wh = TextureBackForSelectableState.GetWH();
                    // The backing rect is placed relative to the item's rect: an item at (100, 50,
                    // 200, 40) with pos (-0.1, 0) and size (1.2, 1) gives (80, 50, 240, 40).
                    Rect r = new Rect(rect.x + rect.width * p.x, rect.y + rect.height * p.y, rect.width * wh.x, rect.height * wh.y);

                    TextureBackForSelectableState.Draw(r);
                    GUI.matrix = m_pushMatrix;
                    // The scale is applied around the item's centre, so the label grows in place.
                    GUIUtility.ScaleAroundPivot(Vector2.one * SingletonGameObject<Profile>.Instance.GetCurrentSettings().GetSelectionScale(), rect.center);
                }

                o.Draw();

                // Restores color and scale right after the item, so later items draw normally.
                if (m_selectionState == SelectionState.Selected && TextureBackForSelectableState != null && indx == 1)
                {
                    GUI.color = m_normalColor;
                    GUI.matrix = m_pushMatrix;
                }
            }

            return success;
        }

        /// <summary>
        /// Items draw in the order they are added; the first one added is the one that gets
        /// highlighted.
        /// </summary>
        public void AddDrawObject(IDrawable o)
        {
            m_drawableItems.Add(o);
        }
    }

    /// <summary>
    /// Button whose backing texture appears only while it is active and selected; the backing is
    /// drawn before the base so it sits underneath.
    /// </summary>
    [Serializable]
    public class ButtonWithBack : ButtonOneStateWithoutTexture
    {
        [SerializeField]
        private HUDTextureWH m_backTexture = new HUDTextureWH();

        /// <summary>
        /// Initialises the base button first, then the backing from the given atlas.
        /// </summary>
        public void Init(Atlas atlas)
        {
            Init();
            m_backTexture.Init(atlas);
        }

        public override bool Draw()
        {
            if (m_active && m_selectionState == SelectionState.Selected)
            {
                m_backTexture.Draw();
            }
            return base.Draw();
        }

    }
    /// <summary>
    /// Decides whether arena clicks start a purchase or pick the arena, and whether the unlock-now
    /// button ticks.
    /// </summary>
    private bool m_isModeUnLocked = true;
    /// <summary>
    /// Shows the unlock-now button only while locked, and compares with the previous value so that
    /// OnStart is called only on a step from unlocked to locked.
    /// </summary>
    private void DetectModeUnLocked()
    {
        bool prevUnlocked = m_isModeUnLocked;

        m_isModeUnLocked = true;
        m_unlockNowButton.SetVisible(!m_isModeUnLocked);
        if (!m_isModeUnLocked && prevUnlocked)
        {
            m_unlockNowButton.OnStart();
        }
    }

    /// <summary>
    /// Returns true when the back press was used to cancel an open rename box, and false so the
    /// caller can handle it.
    /// </summary>
    public bool Back()
    {
        if (m_renameBox.IsVisible())
        {
            m_renameBox.Cancel();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Runs only in time-shift mode. When the profile lists TSMode as locked, it shows the waiting
    /// indicator and asks the server for the unlocked modes, passing the player's id and token.
    /// </summary>
    private void CheckForLoadLockedModes()
    {

        if (!EnumHelpers.IsMPTimeShiftMode(GameState))
        {
            return;
        }

        TimeShiftSettings worldGameModesStatuses = SingletonGameObject<Profile>.Instance.GetTimeShiftSettings();

        bool needLoadUnlockStatus = !worldGameModesStatuses.IsModeUnlocked(TSMode);

        if (needLoadUnlockStatus)
        {
            SingletonGameObject<WaitingManager>.Instance.SetActive(true);
            OnlineSettings c = SingletonGameObject<Profile>.Instance.GetOnlineSetting();
            int id = c.PlayerId;
            string token = c.PlayerToken;
            AOF.GetUnlockedModes(id, token, OnGetUnlockedModes);
        }
    }

    /// <summary>
    /// Hides the waiting indicator and ignores errors. If the server reports TSMode unlocked but
    /// the profile does not, it builds an action that shows the unlock board, saves the unlock and
    /// re-checks the state. The action runs now if no board is showing; otherwise it is stored for
    /// OnMessageBoard.
    /// </summary>
    private void OnGetUnlockedModes(Error error, Dictionary<TimeShiftManager.GameMode, bool> modes)
    {
        if (!EnumHelpers.IsMPTimeShiftMode(GameState))
        {
            return;
        }
        SingletonGameObject<WaitingManager>.Instance.SetActive(false);
        if (error != Error.None)
        {
            // We do nothing
            return;
        }

        if (modes[TSMode] && !SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().IsModeUnlocked(TSMode))
        {
            m_actionAfterNewSeasonMessage = () =>
                {
                    SingletonGameObject<MessageBoardManager>.Instance.ResetClick();
                    SingletonGameObject<MessageBoardManager>.Instance.SetActiveWithArgs(MessageBoardManager.Messages.TimeShiftModeUnlocked, OnMessageBoard,
                                                                                        StringExt.Translate("btn_" + TSMode.ToString().ToLower()));
                    SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().SetModeUnlocked(TSMode);
                    DetectModeUnLocked();
                };
            if (!SingletonGameObject<MessageBoardManager>.Instance.IsActive())
            {
                m_actionAfterNewSeasonMessage();
                m_actionAfterNewSeasonMessage = null;
            }
        }
    }

    /// <summary>
    /// Follow-up that runs once, after a new-season or unlock board closes without a victory board
    /// being shown.
    /// </summary>
    private Action m_actionAfterNewSeasonMessage;

    /// <summary>
    /// isForce is true when this is called after a board closes and false right after connecting.
    /// </summary>
    private bool TryShowVictoryMessageBoard(bool isForce = false)
    {
        return SingletonGameObject<MessageBoardManager>.Instance.TryShowVictoryMessageBoard(m_seasonsInfo, GameState, TSMode, RTMode, m_atlas2, isForce);
    }
}
