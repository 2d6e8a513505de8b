/*
 * Drives the PvP HUD through three phases. The pregame phase has equipment, skills and rating
 * panels, a countdown and a Fight button. The rating-table-only phase shows results between
 * fights. The in-fight phase shows messages, ping, player info and a way to open the rating table.
 * ShowPanels and Activate choose the phase through IsPregameScreens and m_isRaitingTableOnly, and
 * those two flags gate what Tick and Draw do; HidePanels returns to the fight view. Panel changes
 * go through OnButtonPressed and OnPanelSwitch. On a client, Tick also tracks server delay to show
 * a reconnect countdown whose quit answer ends the game.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

[Serializable]
public class HUDPvPMode : IFrontendButtonListener, IPanel
{
    [SerializeField] private string m_fightTextId;
    [SerializeField] private string m_waitFightTextId;
    [SerializeField] private HUDLabel m_prepareFight;
    [SerializeField] private HUDEquipmentMenu m_equipmentMenu = new HUDEquipmentMenu();
    [SerializeField] private SkillsScreen m_skillsScreen = new SkillsScreen();
    [SerializeField] private RatingTable m_ratingTable = new RatingTable();
    [SerializeField] private ButtonOneStateWithText m_backButton = new ButtonOneStateWithText();
    [SerializeField] private ButtonOneStateWithText m_equipmentButton = new ButtonOneStateWithText();
    [SerializeField] private ButtonOneStateWithText m_skillsButton = new ButtonOneStateWithText();
    [SerializeField] private ButtonOneStateWithText m_fightButton = new ButtonOneStateWithText();
    [SerializeField] private ButtonOneStateWithText m_raitingTableOkButton = new ButtonOneStateWithText();
    [SerializeField] private ButtonOneState m_ratingTableButton = new ButtonOneState();
    /// <summary>
    /// m_smoothSpeed and m_finishAlpha are passed to the black screen when panels open. HidePanels
    /// fades the black screen back to alpha 0 at the same speed.
    /// </summary>
    [SerializeField] private float m_smoothSpeed = 100;
    [SerializeField] private float m_finishAlpha = 0.25f;
    /// <summary>
    /// Overwritten on every ShowPanels call, including the -1 default. Only the pregame countdown
    /// reads it.
    /// </summary>
    [SerializeField] private float m_timeToFight = 5f;
    [SerializeField] private HUDMessages m_messages = new HUDMessages();
    [SerializeField] public HUDOverPlayerInfo m_HUDOverPlayerInfo = new HUDOverPlayerInfo();
    [SerializeField] private HUDOpponentBoosters m_opponentBoosters = new HUDOpponentBoosters();
    [SerializeField] private Sound m_clickSound = new Sound();
    [SerializeField] private AudioClip m_buttonClickClip = new AudioClip();
    [SerializeField] private AudioClip m_moveForwardClip = new AudioClip();
    [SerializeField] private AudioClip m_moveBackClip = new AudioClip();

    /// <summary>
    /// If the server delay exceeds this value, the reconnect countdown starts. If it falls back
    /// below, the countdown is dismissed.
    /// </summary>
    [SerializeField] private float m_timeAfterShowDisconnect = 2f;
    /// <summary>
    /// Delay before Activate runs for a new fight. It is scheduled under the HUDPvP action type, so
    /// DeInit can cancel it.
    /// </summary>
    [SerializeField] private float m_timeDelayAfterDead = 3f;

    [SerializeField] private HUDPing m_ping = new HUDPing();
    private BlackScreen m_blackScreen = new BlackScreen();
    private float m_time;
    private bool m_active;
    private FrontendPanel m_curPanel;
    private bool m_isPregameScreens;
    /// <summary>
    /// Last whole-second countdown sent to the message board, or -1 while none is shown. The board
    /// is only updated when this value changes.
    /// </summary>
    private int m_secondsToDisconnect = -1;
    
    private enum DisconnectStatus 
    {
        Disabled,
        TryReconnect,
        Synching,
    }

    /// <summary>
    /// Starts as Disabled, the enum's first value. Only Tick and OnQuitPressed read it.
    /// </summary>
    private HUDPvPMode.DisconnectStatus m_disconnectStatus;

    private FrontendManager.Panels m_nextPanel;
    private bool m_isWaitingOver;
    private bool m_isRaitingTableOnly;

    private Camera m_spectatorCamera;
    private Animation m_spectatorCameraAnimation;
    /// <summary>
    /// Stops a second respawn command from being sent while the Fight button stays pressed. Only
    /// HidePanels clears it.
    /// </summary>
    private bool m_fightPressed;

    public event Action<IPanel> EventAppearStart;
    public event Action<IPanel> EventHideFinish;

    public void Init(Atlas atlas)
    {
        m_active = false;

        m_spectatorCamera = CameraManager.Instance.GetCamera("CameraMPSpectator");
        // The spectator camera must have a parent carrying an Animation component, because
        // Activate plays it.
        m_spectatorCameraAnimation = m_spectatorCamera.transform.parent.GetComponent<Animation>();

        // Each sub-panel gets this object as its owner and as a button listener, so its buttons
        // reach OnButtonPressed. DeInit removes the listeners again.
        m_equipmentMenu.Init(atlas);
        m_equipmentMenu.SetOwner(this);
        m_equipmentMenu.GetListeners().AddListener(this);

        m_skillsScreen.Init(atlas);
        m_skillsScreen.SetOwner(this);
        m_skillsScreen.GetListeners().AddListener(this);

        m_ratingTable.Init(atlas);
        m_ratingTable.SetOwner(this);
        m_ratingTable.GetListeners().AddListener(this);

        m_backButton.Init(atlas);
        m_equipmentButton.Init(atlas);
        m_skillsButton.Init(atlas);
        m_fightButton.Init(atlas);

        m_ratingTableButton.Init(atlas);
        m_raitingTableOkButton.Init(atlas);

        m_prepareFight.Init();
        m_prepareFight.CalcFixedFont("8");

        m_blackScreen.Init();
        m_messages.Init(atlas);
        m_ping.Init(atlas);
        // SetDefaultSets needs the shop and profile to be loaded before Init.
        SetDefaultSets();
        m_HUDOverPlayerInfo.Init(atlas);
        m_opponentBoosters.Init(atlas);
    }

    public void InitSelectableItems(UIJoystickProcessor processor)
    {
        processor.RegisterOwner(this);
        
        m_ratingTable.InitSelectableItems(processor);
        m_skillsScreen.InitSelectableItems(processor);
        m_equipmentMenu.InitSelectableItems(processor);
    }

    public void DeInitSelectableItems(UIJoystickProcessor processor)
    {
        m_equipmentMenu.DeInitSelectableItems(processor);
        m_skillsScreen.DeInitSelectableItems(processor);
        m_ratingTable.DeInitSelectableItems(processor);
        
        processor.DeRegisterOwner(this);
    }

    public List<IInputableGamepadItem> GetInputableGamepadItems() { return new List<IInputableGamepadItem>(); }
    /// <summary>
    /// Builds a new list on every call, so callers may change it freely.
    /// </summary>
    public List<ISelectableItem> GetSelectableItems()
    {
        List<ISelectableItem> list = new List<ISelectableItem>()
        {
            m_fightButton,

            m_backButton,
            m_equipmentButton,
            m_skillsButton,

            m_raitingTableOkButton,
            m_ratingTableButton,
        };

        return list;
    }
    
    public ISelectableItem GetStartSelectableItem()
    {
        // In the rating-table-only phase the OK button is made visible before it is returned, so
        // the first selection falls on a shown button.
        if(IsRaitingTableOnly)
        {
            m_raitingTableOkButton.SetVisible(!IsPregameScreens && m_isRaitingTableOnly);
            return m_raitingTableOkButton;
        }
            
        return m_fightButton;
    }

    public virtual ISelectableItem GetItemForButtonStart()
    {
        return null;
    }

    // Private methods -------------------------------------------------------
    private void SetDefaultSets()
    {
        // Writes the id of the first weapon set and the first armor set among the multiplayer shop
        // items into the real-time settings. If either kind is missing, Assert.Throw is called and
        // that setting is left unchanged.
        ModeSettingsBase settings = Profile.Instance.GetRealTimeSettings();

        List<ShopItem> items = ShopManager.Instance.GetMultiplayerShopItems(false);
        ShopItem item = items.Find(s => s is ShopItemWeaponSet);
        if(item == null)
            Assert.Throw("Weapon sets for PvP mode was not found!!!");
        else
            settings.WeaponSetID = item.m_id;
        
        item = items.Find(s => s is ShopItemArmorSet);
        if(item == null)
            Assert.Throw("Armor sets for PvP mode was not found!!!");
        else
            settings.ArmorSetID = item.m_id;
    }

    // IPanel ----------------------------------------------------------------
    public void DeInit() 
    {
        // Hides the cursor in the two phases where Activate shows it.
        if(IsPregameScreens)
            CursorController.Instance.IsNeedShowCursor = false;
        else if(!IsPregameScreens && m_isRaitingTableOnly)
            CursorController.Instance.IsNeedShowCursor = false;
            
        m_ping.DeInit();

        m_messages.DeInit();
        m_HUDOverPlayerInfo.DeInit();
        m_opponentBoosters.DeInit();
        
        m_blackScreen.DeInit();
        m_equipmentMenu.DeInit();
        m_equipmentMenu.GetListeners().RemoveListener(this);
        m_skillsScreen.DeInit();
        m_skillsScreen.GetListeners().RemoveListener(this);

        m_ratingTable.DeInit();
        m_ratingTable.GetListeners().RemoveListener(this);

        // Cancels a delayed Activate that ShowPanels may have scheduled but not yet run.
        SceneHelper.Instance.CancelActionsByType(SceneHelper.ActionType.HUDPvP);
    }
    
    public void ShowPanels(bool isNewFight = false, float timeToFight = -1f)
    {
        // Tick and Draw skip the panels until Activate runs, which can be m_timeDelayAfterDead
        // seconds later for a new fight.
        m_active = false;
        m_timeToFight = timeToFight;

        if(isNewFight)
        {
            // The menu button is hidden during the wait after death.
            HudManager.Instance.SetMenuButton(false);
            SceneHelper.Instance.ScheduleAction(
                () =>
                {
                    Activate(isNewFight);
                }, 
                m_timeDelayAfterDead,
                SceneHelper.ActionType.HUDPvP);
        }
        else
            Activate(isNewFight);
    }
    
    /// <summary>
    /// Activate sets the phase before anything else. A new fight gives the pregame phase with a
    /// countdown; otherwise only the rating table is shown. The cursor is shown in both cases.
    /// </summary>
    public void Activate(bool isNewFight)
    {
        m_active = true;

        if(isNewFight)
            CursorController.Instance.IsNeedShowCursor = true;

        m_fightButton.SetTextById(m_fightTextId);
        
        m_isRaitingTableOnly = !isNewFight;
        // This setter may raise EventAppearStart and refreshes the button visibility.
        IsPregameScreens = isNewFight;
        if(!IsPregameScreens && m_isRaitingTableOnly)
            CursorController.Instance.IsNeedShowCursor = true;

        // A panel change always starts on the rating table, because OnPanelSwitch maps Default to
        // m_ratingTable.
        m_nextPanel = FrontendManager.Panels.Default;
        OnPanelSwitch();

        m_blackScreen.Enable(m_smoothSpeed, m_finishAlpha);
        m_time = 0;
        // The Fight button stays hidden and the countdown label is drawn until Tick sets this flag
        // again.
        IsWaitingOver = false;
        
        UpdateHudButtons(false, false);

        // Between fights the player is set to Idle. Before a new fight the view switches to the
        // spectator camera and its animation plays.
        if(m_isRaitingTableOnly)
        {
            CharacterManager.Instance.GetPlayer().GetStateController().SetStatus(CharacterStateController.Status.Idle);
        }
        else
        {
            CameraManager.Instance.SetCamera(m_spectatorCamera, true);
            m_spectatorCameraAnimation.Play();
        }
    }
    
    public void HidePanels()
    {
        // The current panel is hidden without going through OnPanelSwitch, so no next panel is
        // started.
        m_curPanel.ForceHideWithoutOnPanelSwitch();

        m_blackScreen.Disable(m_smoothSpeed, 0);
        UpdateHudButtons(true, false);

        // IsPregameScreens is read before it is reset below, so only leaving the rating-table-only
        // phase sets the player back to Normal.
        if(!IsPregameScreens)
            CharacterManager.Instance.GetPlayer().GetStateController().SetStatus(CharacterStateController.Status.Normal);

        // Resetting the flag raises EventHideFinish when the phase was pregame.
        IsPregameScreens = false;
        m_isRaitingTableOnly = false;
        m_fightPressed = false;
    }

    private void UpdateHudButtons(bool val, bool isMacler)
    {
        // Boosters and health are hidden whenever val is false. They are shown again only when
        // leaving the rating-table-only phase, because HidePanels calls this before it clears
        // m_isRaitingTableOnly.
        if(m_isRaitingTableOnly || !val)
        {
            HudManager.Instance.HUDMultiPlayerElement.SetShowBoostersEnabled(val);
            HudManager.Instance.SetHealth(val);
        }
        // The menu button stays visible in the pregame phase even while the other buttons are
        // hidden.
        HudManager.Instance.SetMenuButton(IsPregameScreens | val);
        HudManager.Instance.SetRunButton(val);
        HudManager.Instance.SetTipButtons(val);
        HudManager.Instance.SetEnemyHealth(val);
    }

    public void Tick() 
    {
        // The panel logic runs first. The rest of this method only watches the connection, and
        // only on a valid client connection.
        Tick(Time.deltaTime);

        MultiPlayerManager mp = MultiPlayerManager.Instance;

        if (mp.Connection.IsValid() && mp.Connection.IsClient())
        {
            int serverId = mp.Connection.ServerId;
            float timeToDisconnectFromServer = MultiPlayerManager.Instance.Connection.DelayController.GetPlayerDelayIn(serverId);
            switch (m_disconnectStatus)
            {
                case HUDPvPMode.DisconnectStatus.Disabled:
                    if(timeToDisconnectFromServer > m_timeAfterShowDisconnect )
                    {
                        m_disconnectStatus = DisconnectStatus.TryReconnect;
                        // The countdown is the kick time minus the current delay, truncated. For
                        // example, a kick time of 10 and a delay of 2.5 give 7.
                        m_secondsToDisconnect = (int)(mp.TimeToKickInGame - timeToDisconnectFromServer);
                    }
                    break;
                case HUDPvPMode.DisconnectStatus.TryReconnect:
                    if (timeToDisconnectFromServer < m_timeAfterShowDisconnect)
                    {
                        m_disconnectStatus = DisconnectStatus.Disabled;
                        // Only a reconnect message is dismissed, so any other message on the board
                        // is left alone.
                        if (MessageBoardManager.Instance.GetMessageType() == MessageBoardManager.Messages.MPTryRestoreConnection)
                            MessageBoardManager.Instance.ClickCancel();
                        m_secondsToDisconnect = -1;
                    }
                    else
                    {
                        int secondsToDisconnect = (int)(mp.TimeToKickInGame - timeToDisconnectFromServer);
                        // The message board is set only when the truncated seconds differ from the
                        // stored value. Entering TryReconnect already stores that value, so the
                        // first board update comes when the count drops by one.
                        if (secondsToDisconnect != m_secondsToDisconnect)
                        {
                            MessageBoardManager.Instance.SetActiveWithArgs(MessageBoardManager.Messages.MPTryRestoreConnection, OnQuitPressed, secondsToDisconnect);
                            m_secondsToDisconnect = secondsToDisconnect;
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// In-fight messages tick even when the panels are inactive, but not while the macler screen is
    /// open.
    /// </summary>
    public void Tick(float delta) 
    {
        if(!IsPregameScreens && !m_isRaitingTableOnly && !HudManager.Instance.SurvivalMaclerScreen.IsEnabled())
            m_messages.Tick(delta);

        if(!m_active)
            return;

        // These visibility updates run on every active tick, so the OK button and the rating-table
        // button follow the phase flags.
        m_raitingTableOkButton.SetVisible(!IsPregameScreens && m_isRaitingTableOnly);
        m_ratingTableButton.SetVisible(!IsPregameScreens && !m_isRaitingTableOnly && !HudManager.Instance.SurvivalMaclerScreen.IsEnabled());

        m_ping.Tick();
        m_HUDOverPlayerInfo.Tick();
        m_opponentBoosters.Tick();
        if(IsPregameScreens)
        {
            if(!IsWaitingOver)
            {
                m_time += delta;
                if(m_time > m_timeToFight)
                    IsWaitingOver = true;
                // Shows the remaining whole seconds plus one. For example, with m_timeToFight 5,
                // m_time 1.3 shows 4 and m_time 4.2 shows 1.
                m_prepareFight.SetText(string.Format(m_prepareFight.GetID().Translate(), (int)(m_timeToFight - m_time) + 1));
            }

            m_blackScreen.Tick();
            m_curPanel.Tick(delta);

            m_equipmentButton.Tick();
            m_skillsButton.Tick();
            m_backButton.Tick();
            m_fightButton.Tick();
        }
        else
        {
            if(m_isRaitingTableOnly)
            {
                m_blackScreen.Tick();
                m_curPanel.Tick(delta);

                m_raitingTableOkButton.Tick();
            }
            else
            {
                if(!HudManager.Instance.SurvivalMaclerScreen.IsEnabled())
                    m_ratingTableButton.Tick();
            }
        }
    }

    public void Draw()
    {
        // While the pause menu is open nothing is drawn, so no button here can be pressed.
        if(HudManager.Instance.m_pauseMenu.IsEnabled())
            return;

        // Messages and ping are drawn in the fight view even before any panel has been activated.
        if(!IsPregameScreens && !m_isRaitingTableOnly)
        {
            m_messages.Draw();
            m_ping.Draw();
        }

        if(!m_active)
            return;

        // Buttons are still drawn while the waiting screen or the message board is up, but their
        // presses are ignored.
        bool canShowPanels = true;
        canShowPanels &= !WaitingManager.Instance.IsActive();
        canShowPanels &= !MessageBoardManager.Instance.IsActive();

        if(IsPregameScreens)
        {
            m_blackScreen.Draw();
            m_curPanel.Draw();

            if(m_equipmentButton.DrawWithText() && canShowPanels)
                OnButtonPressed(FrontendManager.Panels.EquipmentMenu, FrontendManager.SoundType.MoveForward);
            if(m_skillsButton.DrawWithText() && canShowPanels)
                OnButtonPressed(FrontendManager.Panels.SkillsScreen, FrontendManager.SoundType.MoveForward);
            if(m_backButton.DrawWithText() && canShowPanels)
                OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveBack);

            if(IsWaitingOver)
            {
                // The button is drawn before canShowPanels is checked, so it stays visible while
                // presses are ignored.
                bool fightResult = m_fightButton.DrawWithText() && canShowPanels;
                if(fightResult && !m_fightPressed)
                {
                    CursorController.Instance.IsNeedShowCursor = false;
                    m_fightButton.SetTextById(m_waitFightTextId);
                    WantRespawnPressed();
                }
            }
            else
                m_prepareFight.Draw();
        }
        else
        {
            if(m_isRaitingTableOnly)
            {
                m_blackScreen.Draw();
                m_curPanel.Draw();

                if(m_raitingTableOkButton.DrawWithText() && canShowPanels)
                {
                    CursorController.Instance.IsNeedShowCursor = false;
                    HidePanels();
                }
            }
            else
            {
                m_HUDOverPlayerInfo.Draw();
                m_opponentBoosters.Draw();
                bool canShowPanelsByKey = !IsPregameScreens && !m_isRaitingTableOnly && !HudManager.Instance.SurvivalMaclerScreen.IsEnabled();
                // Draw is called first, so the button is drawn on every frame. The key is only
                // read when the fight view is clear of the macler screen. ShowPanels with its
                // defaults opens the rating-table-only phase at once.
                if(m_ratingTableButton.Draw() || canShowPanelsByKey && InputUtils.GetAxisInt("RatingTableButton") != 0)
                    if(canShowPanels)
                        ShowPanels();
                
                m_messages.Draw();
            }
        }
    }

    // IFrontendButtonListener ----------------------------------------------------------------
    public void OnButtonPressed(FrontendManager.Panels nextPanel, FrontendManager.SoundType soundType)
    {
        // Other sound types keep whatever clip was set last.
        switch(soundType)
        {
        case FrontendManager.SoundType.ButtonClick:
            m_clickSound.m_audioSource.clip = m_buttonClickClip;
            break;
        case FrontendManager.SoundType.MoveForward:
            m_clickSound.m_audioSource.clip = m_moveForwardClip;
            break;
        case FrontendManager.SoundType.MoveBack:
            m_clickSound.m_audioSource.clip = m_moveBackClip;
            break;
        }
        m_clickSound.Play();

        // The switch goes through OnPanelSwitch after the current panel finishes hiding.
        if(soundType == FrontendManager.SoundType.ButtonClick || soundType == FrontendManager.SoundType.MoveForward || soundType == FrontendManager.SoundType.MoveBack)
        {
            m_nextPanel = nextPanel;
            m_curPanel.Hide();
        }
    }

    public void OnPanelSwitch()
    {
        // A value not listed here keeps the current panel and restarts it.
        switch(m_nextPanel)
        {
        case FrontendManager.Panels.EquipmentMenu:
            m_curPanel = m_equipmentMenu;
            break;
        case FrontendManager.Panels.SkillsScreen:
            m_curPanel = m_skillsScreen;
            break;
        case FrontendManager.Panels.Default:
            m_curPanel = m_ratingTable;
            break;
        }
        m_curPanel.Start();
        SetButtonsVisibility();
    }

    // Private methods -------------------------------------------------------
    private void WantRespawnPressed()
    {
        // Equipment choices are applied only when the equipment panel is open at the moment Fight
        // is pressed.
        if(m_curPanel == m_equipmentMenu)
            m_equipmentMenu.ApplyPVPParameters();

        m_fightPressed = true;
        KickManager.Instance.StopKicking();
        
        CmdWantRespawnDesc cmd = CmdDesc.Get<CmdWantRespawnDesc>();
        cmd.RespawnData = MultiplayerHelper.GetLocalData();
        // The respawn request carries the local player's data and is sent at once rather than
        // queued.
        MultiPlayerManager.Instance.SendCmd(cmd, CmdSendMode.Immediately);
    }

    private void SetButtonsVisibility()
    {
        // Equipment and skills are shown on the rating table, the back button on the other panels,
        // and Fight once the countdown is over. All four are hidden outside the pregame phase.
        m_equipmentButton.SetVisible(IsPregameScreens && m_curPanel == m_ratingTable);
        m_skillsButton.SetVisible(IsPregameScreens && m_curPanel == m_ratingTable);

        m_backButton.SetVisible(IsPregameScreens && m_curPanel != m_ratingTable);
        m_fightButton.SetVisible(IsPregameScreens && IsWaitingOver);
    }
    

    public bool IsPregameScreens
    {
        get
        {
            return m_isPregameScreens;
        }
        private set
        {
            // The button refresh and events happen only on a real change, so repeated assignments
            // raise nothing.
            if(m_isPregameScreens == value)
                return;
            m_isPregameScreens = value;
            SetButtonsVisibility();
            if(m_isPregameScreens)
            {
                EventAppearStart.SafeInvoke(this);
            }
            else
            {
                EventHideFinish.SafeInvoke(this);
            }
        }
    }

    public bool IsWaitingOver
    {
        get
        {
            return m_isWaitingOver;
        }
        private set
        {
            // Like IsPregameScreens, button visibility is refreshed only when the value changes.
            if(m_isWaitingOver == value)
                return;
            m_isWaitingOver = value;
            SetButtonsVisibility();
        }
    }

    public bool IsRaitingTableOnly
    {
        get
        {
            return m_isRaitingTableOnly;
        }
    }

    // Interface -------------------------------------------------------------
    public HUDOpponentBoosters OpponentBoosters { get { return m_opponentBoosters; } }

    public void OnPanelStartWithNotSword() {}
    public void OnPlayTournament(int level) {}
    public void OnMaclerStartLoading(int level, bool m_isHandfight, bool showSplash, GameManager.State gameMode = GameManager.State.SingleMode) {}
    public void OnStopMusic() {}
    public void OnMaclerDestroy() {}

    private void OnQuitPressed(MessageBoardManager.Messages msg, MessageBoardManager.MessageBoardState state)
    {
        // A "No" answer on the reconnect message ends the game, but only while the reconnect
        // countdown is still running. If the connection has already recovered, the answer is
        // ignored.
        if (msg == MessageBoardManager.Messages.MPTryRestoreConnection && state  == MessageBoardManager.MessageBoardState.No)
        {
            if (m_disconnectStatus == DisconnectStatus.TryReconnect)
            {
                MultiPlayerManager.Instance.GameEnd();
                m_secondsToDisconnect = -1;
            }
        }
    }
}
