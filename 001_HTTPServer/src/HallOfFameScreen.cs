/// <summary>
/// Drives a Hall of Fame frontend screen: Init finds the scene object named by m_hallOfFameName and
/// takes its HallOfFameController, and the screen then moves the hall camera between outside,
/// inside, trophy wall and trophy-selection states through on-screen buttons, gamepad activation
/// and Back. Each frame, Tick advances buttons and controller unless a message board is active, and
/// uses black and white overlay fades as timed gates. A full black screen starts a pending camera
/// transit. A full white screen either reloads the upgraded hall or, after a confirmed reset, runs
/// a server reset, refetches progress and reloads. Handlers are subscribed in OnStart and removed
/// in OnHidingStart and OnHidingEnd.
/// </summary>
[System.Serializable]
public class HallOfFameScreen : FrontendPanel, ISelectableItem
{
    [UnityEngine.SerializeField]
    private Trophy.Trophies             m_startSelectedTrophy;
    private HallOfFameController        m_controller;
    /// <summary>
    /// Set by OnGetCameraTransit; while true, Tick waits for the black screen to fill before
    /// starting the camera transit.
    /// </summary>
    private bool                        m_isBlackForTransit;
    /// <summary>
    /// Set when the reset confirmation appears; it makes the next filled black screen start
    /// lighting and the next filled white screen call the server reset instead of upgrading.
    /// </summary>
    private bool                        m_isReset;
    [UnityEngine.SerializeField]
    private string                      m_hallOfFameName = "HallOfFame";
    [UnityEngine.SerializeField]
    private ButtonOneStateWithText      m_insideButton = new ButtonOneStateWithText();
    [UnityEngine.SerializeField]
    private ButtonOneStateWithText      m_outsideButton = new ButtonOneStateWithText();
    [UnityEngine.SerializeField]
    private ButtonOneStateWithText      m_trophyWallButton = new ButtonOneStateWithText();
    [UnityEngine.SerializeField]
    private ButtonOneStateWithText      m_outsideButtonForTrophyState = new ButtonOneStateWithText();
    [UnityEngine.SerializeField]
    private FrontendTrophy              m_trophyPanel = new FrontendTrophy();
    [UnityEngine.SerializeField]
    private FrontendHallInfo            m_hallInfo = new FrontendHallInfo();
    /// <summary>
    /// Speed and target alpha of the dim shown under the hall info and trophy panels;
    /// m_blackScreenMinTime is passed when that dim is removed.
    /// </summary>
    [UnityEngine.SerializeField]
    private float                       m_blackScreenSmoothSpeed = 0.5f;
    [UnityEngine.SerializeField]
    private float                       m_blackScreenFinishAlpha = 0.8f;
    [UnityEngine.SerializeField]
    private float                       m_blackScreenMinTime = 0.5f;
    /// <summary>
    /// Speed and minimum time of the black fade that covers a camera transit.
    /// </summary>
    [UnityEngine.SerializeField]
    private float                       m_blackScreenSpeedTransit = 0.5f;
    [UnityEngine.SerializeField]
    private float                       m_blackScreenMinTimeTransit = 0.5f;
    /// <summary>
    /// White flash parameters; the start delay is the seconds between StartLighting and the white
    /// fade beginning.
    /// </summary>
    [UnityEngine.SerializeField]
    private float                       m_whiteScreenSpeed = 1f;
    [UnityEngine.SerializeField]
    private float                       m_whiteScreenFilledTime = 2f;
    [UnityEngine.SerializeField]
    private float                       m_whiteScreenStartDelay = 2f;
    [UnityEngine.SerializeField]
    private SelectTrophySubPanel        m_selectTrophySubPanel = new SelectTrophySubPanel();
    [UnityEngine.SerializeField]
    private ButtonOneStateWithText      m_startForSelectTrophySubPanel = new ButtonOneStateWithText();
    [UnityEngine.SerializeField]
    private ButtonOneStateWithText      m_startForRudius = new ButtonOneStateWithText();
    private BlackScreen                 m_blackScreen = new BlackScreen();
    private WhiteScreen                 m_whiteScreen = new WhiteScreen();
    /// <summary>
    /// Number stands for no state until OnStart sets OutsideHall.
    /// </summary>
    private HallOfFameController.CameraState 
                                        m_currentState = HallOfFameController.CameraState.Number;
    /// <summary>
    /// Number means nothing remembered yet, so GetStartSelectableItem falls back to
    /// m_startSelectedTrophy.
    /// </summary>
    private Trophy.Trophies             m_lastSelectedTrophy = Trophy.Trophies.Number;

    public event System.Action <ISelectableItem> EventAvailableForSelectChanged;

    public override void Init(Atlas atlas)
    {
        base.Init(atlas);

        m_insideButton.Init(atlas);
        m_outsideButton.Init(atlas);
        m_trophyWallButton.Init(atlas);
        m_startForRudius.Init(atlas);
        m_outsideButtonForTrophyState.Init(atlas);
        m_startForSelectTrophySubPanel.Init(atlas);

        m_selectTrophySubPanel.Init(atlas);
        m_selectTrophySubPanel.SetOwner(this);

        m_blackScreen.Init();
        m_whiteScreen.Init();

        UnityEngine.GameObject go = UnityEngine.GameObject.Find(m_hallOfFameName);
        m_controller = go.GetComponent<HallOfFameController>();
        m_controller.Init();
    }

    /// <summary>
    /// Only this overload initialises the trophy panel and hall info, which take the second atlas
    /// as well.
    /// </summary>
    public void Init(Atlas atlas, Atlas newAtlas)
    {
        Init(atlas);
        m_trophyPanel.Init(atlas, newAtlas);
        m_hallInfo.Init(atlas, newAtlas);
    }

    public override void DeInit()
    {
        // The controller is shut down before the base panel.
        m_controller.DeInit();
        base.DeInit();
    }

    public override void Tick(float delta)
    {
        // While a message board is shown only it is ticked; buttons, controller and both fades
        // freeze until it closes.
        if (SingletonGameObject <MessageBoardManager>.Instance.IsActive())
        {
            SingletonGameObject <MessageBoardManager>.Instance.Tick();
            return;
        }

        // Base panel ticking is held back while the hall camera animates.
        if (m_controller.GetHallCamera().IsAnimationPlaying == false)
        {
            base.Tick(delta);
        }

        if (m_curSubpanel != null)
            m_curSubpanel.Tick(delta);

        // Hall buttons and the controller tick only with no subpanel or with the selection
        // subpanel, so the hall stops reacting under the info and trophy panels.
        if (m_curSubpanel == null || m_curSubpanel == m_selectTrophySubPanel)
        {
            if (m_controller.GetHallCamera().IsAnimationPlaying == false)
            {
                m_insideButton.Tick();
                m_startForRudius.Tick();
                m_outsideButton.Tick();
                m_trophyWallButton.Tick();
                m_outsideButtonForTrophyState.Tick();
            }
            m_controller.Tick(delta);
        }
        m_startForSelectTrophySubPanel.Tick();

        m_blackScreen.Tick();
        m_whiteScreen.Tick();

        // Fade completion is handled only once the camera animation has stopped.
        if (m_controller.GetHallCamera().IsAnimationPlaying == true)
        {
            return;
        }
        // Second half of a transit: OnGetCameraTransit started the black fade, and once it is
        // fully black it is faded out and the camera transit begins; during a reset the lighting
        // starts at the same moment.
        if (m_blackScreen.IsFullFilled() && m_isBlackForTransit)
        {
            m_isBlackForTransit = false;
            m_blackScreen.Disable(m_blackScreenSpeedTransit, m_blackScreenMinTimeTransit);
            m_controller.GetHallCamera().StartTransit();

            if (m_isReset == true)
            {
                StartLighting();
            }
        }
        // The white fade is removed as soon as it has filled, with m_whiteScreenFilledTime passed
        // to Disable.
        if (m_whiteScreen.IsFullFilled())
        {
            m_whiteScreen.Disable(m_whiteScreenSpeed, m_whiteScreenFilledTime);

            // Reset path: the server call chains into OnResetProgressForFamePoint and
            // OnGetHallOfFameProgress, and the return skips the upgrade path below.
            if (m_isReset)
            {
                OnlineSettings settings = SingletonGameObject<Profile>.Instance.GetOnlineSetting();
                HTTPServer.AOF.ResetProgressForFamePoint(settings.PlayerId, settings.PlayerToken, OnResetProgressForFamePoint);
                m_isReset = false;
                return;
            }
            // Upgrade path: drop the loaded hall, upgrade the stored Hall of Fame and load its
            // progress again.
            m_controller.UnloadAll();

            SingletonGameObject<Profile>.Instance.GetOnlineSetting().GetHallOfFame().UpgradeHallOfFame();
            m_controller.GetHallOfFameProgress();
        }

    }

    public override void Draw()
    {
        if (m_active == false)
            return;

        // During a camera animation nothing is drawn, not even the message board.
        if (m_controller.GetHallCamera().IsAnimationPlaying == true)
        {
            return;
        }

        if (m_insideButton.DrawWithText() == true)
            ChangeCameraState(HallOfFameController.CameraState.InsideHall);

        // Both outside buttons lead to the same state; only one of them is visible at a time, per
        // ChangeCameraState.
        if (m_outsideButton.DrawWithText() == true || m_outsideButtonForTrophyState.DrawWithText() == true)
            ChangeCameraState(HallOfFameController.CameraState.OutsideHall);

        if (m_trophyWallButton.DrawWithText() == true)
            ChangeCameraState(HallOfFameController.CameraState.TrophiesWall);

        // Selection mode opens only when no subpanel is open.
        if (m_startForSelectTrophySubPanel.DrawWithText() == true)
        {
            if (m_curSubpanel == null)
            {
                ChangeCameraState(HallOfFameController.CameraState.SelectOnTrophiesWall);
                SwitchSubpanel(m_selectTrophySubPanel);
            }
        }
        if (m_startForRudius.DrawWithText() == true)
        {
            OnShowTrophyPanel(m_controller.Rudius);
        }

        // Panel buttons are drawn inactive while hiding, while waiting or while a message board is
        // up, and a press counts only when they were active.
        bool shouldDraw = m_isHiding == false && SingletonGameObject<WaitingManager>.Instance.IsActive() == false && SingletonGameObject<MessageBoardManager>.Instance.IsActive() == false;
        int pressedButton = m_buttons.Draw(shouldDraw);

        if (pressedButton != -1 && m_isHiding == false && shouldDraw)
            OnButtonPressed(pressedButton);

        // The overlays are drawn after the hall buttons and before the subpanel, so an open
        // subpanel appears above the dim.
        m_blackScreen.Draw();
        m_whiteScreen.Draw();

        if (m_curSubpanel != null)
            m_curSubpanel.Draw();

        m_joystickKeyboardHelpButton.DrawWithText();

        // The message board is drawn last so it sits above everything else.
        SingletonGameObject <MessageBoardManager>.Instance.Draw(true);
    }

    /// <summary>
    /// As a selectable item the screen itself has no place on screen, so position and rect are
    /// zero.
    /// </summary>
    public UnityEngine.Vector3 GetPosition()
    {
        return UnityEngine.Vector3.zero;
    }
    public UnityEngine.Rect GetRect()
    {
        return new UnityEngine.Rect(0, 0, 0, 0);
    }
    /// <summary>
    /// Handles the gamepad Start activation, routed here by GetItemForButtonStart: on the trophy
    /// wall it opens selection mode, inside the hall it shows the Rudis trophy panel, and in
    /// selection mode it leaves selection.
    /// </summary>
    public void SetSelectionState(SelectionState state)
    {
        if (state == SelectionState.Activated)
        {
            if (m_currentState == HallOfFameController.CameraState.TrophiesWall)
            {
                if (m_curSubpanel == null)
                {
                    ChangeCameraState(HallOfFameController.CameraState.SelectOnTrophiesWall);
                    SwitchSubpanel(m_selectTrophySubPanel);
                }
            }
            else if (m_currentState == HallOfFameController.CameraState.InsideHall)
            {
                var rudius = m_controller.GetTrophy(Trophy.Trophies.Rudis);
                OnShowTrophyPanel(rudius);
                return;
            }
            else if (m_currentState == HallOfFameController.CameraState.SelectOnTrophiesWall)
            {
                OnSelectTrophiesButtonPressed();
            }
        }
    }
    public bool IsAvailableForSelect()
    {
        return true;
    }

    /// <summary>
    /// Index 0 opens hall info with the dim and with camera raycasts off; index 1 undoes one step
    /// through Back, or leaves for the Multiplayer panel when Back has nothing to undo.
    /// </summary>
    private void OnButtonPressed(int choosen)
    {
        switch (choosen)
        {
            case 0:
                m_blackScreen.Enable(m_blackScreenSmoothSpeed, m_blackScreenFinishAlpha);
                m_buttons.Disable();
                SwitchSubpanel(m_hallInfo);
                m_controller.GetHallCamera().IsTickRaycast = false;
                break;
            case 1:
                if (!Back())
                {
                    Hide();
                    m_listener.CallMethod((IFrontendButtonListener i) => i.OnButtonPressed(FrontendManager.Panels.Multiplayer, FrontendManager.SoundType.MoveBack));
                }
                break;
            default:
                Assert.Throw("New button in hall of fame screen? Button's number " + choosen);
                break;
        }
    }

    /// <summary>
    /// isStart is true only from OnStart: the camera is not asked to change state, only its
    /// raycasts are switched off.
    /// </summary>
    private void ChangeCameraState(HallOfFameController.CameraState newState, bool isStart = false)
    {
        m_currentState = newState;

        if (isStart == false)
            m_controller.GetHallCamera().ChangeState(newState);
        else
            m_controller.GetHallCamera().IsTickRaycast = false;
        // Trophies are selectable only in SelectOnTrophiesWall; the flags are set here and cleared
        // at the end for every other state.
        if (newState == HallOfFameController.CameraState.SelectOnTrophiesWall)
        {
            m_controller.TrophyParameters.ForEach((p) => p.IsAvailableForSelectScreen = true);
        }

        // Button 0 (hall info) shows outside and inside the hall; button 1 is hidden in selection
        // mode, where the subpanel's own back button is used. Example, TrophiesWall: info hidden,
        // back shown, trophy-state outside button shown, inside button shown, wall button hidden.
        m_buttons.GetButtons()[0].SetVisible(m_currentState == (HallOfFameController.CameraState.OutsideHall)
            || m_currentState == (HallOfFameController.CameraState.InsideHall));

        m_buttons.GetButtons()[1].SetVisible(!(m_currentState == (HallOfFameController.CameraState.SelectOnTrophiesWall)));
        SetJoystickButtonsVisibility();
        m_outsideButtonForTrophyState.SetVisible(newState == (HallOfFameController.CameraState.TrophiesWall));
        m_outsideButton.SetVisible(newState == HallOfFameController.CameraState.InsideHall);

        switch (newState)
        {
            case HallOfFameController.CameraState.InsideHall:
                m_insideButton.SetVisible(false);
                m_trophyWallButton.SetVisible(true);
                break;
            case HallOfFameController.CameraState.OutsideHall:
                m_insideButton.SetVisible(true);
                m_trophyWallButton.SetVisible(true);
                break;
            case HallOfFameController.CameraState.TrophiesWall:
                m_insideButton.SetVisible(true);
                m_trophyWallButton.SetVisible(false);
                break;
            case HallOfFameController.CameraState.SelectOnTrophiesWall:
                m_insideButton.SetVisible(false);
                m_trophyWallButton.SetVisible(false);
                break;
            default:
                Assert.Throw(string.Format("Hall camera state {0} not implemented", newState));
                break;
        }

        if (newState != HallOfFameController.CameraState.SelectOnTrophiesWall)
        {
            m_controller.TrophyParameters.ForEach((p) => p.IsAvailableForSelectScreen = false);
        }
    }

    /// <summary>
    /// Picks the first focused item for each camera state. In selection mode it finds the trophy
    /// parameter with a non-null trophy of the remembered type, or of m_startSelectedTrophy if none
    /// is remembered, and remembers that type.
    /// </summary>
    public override ISelectableItem GetStartSelectableItem()
    {
        if (m_currentState == HallOfFameController.CameraState.OutsideHall)
        {
            return m_trophyWallButton;
        }
        else if (m_currentState == HallOfFameController.CameraState.TrophiesWall)
        {
            return m_outsideButton;
        }
        else if (m_currentState == HallOfFameController.CameraState.InsideHall)
        {
            return m_trophyWallButton;
        }
        else if (m_currentState == HallOfFameController.CameraState.SelectOnTrophiesWall)
        {
            if (m_lastSelectedTrophy == Trophy.Trophies.Number)
            {
                m_lastSelectedTrophy = m_startSelectedTrophy;
            }
            var tp = m_controller.TrophyParameters.Find((i) => i.Trophy != null && i.Trophy.Type == m_lastSelectedTrophy);
            m_lastSelectedTrophy = tp.Trophy.Type;
            return tp;
        }
        return base.GetStartSelectableItem();
    }

    /// <summary>
    /// Every button and every trophy parameter is registered whatever its visibility.
    /// </summary>
    public override System.Collections.Generic.List<ISelectableItem> GetSelectableItems()
    {
        System.Collections.Generic.List<ISelectableItem> res = base.GetSelectableItems();
        res.Add(m_insideButton);
        res.Add(m_outsideButton);
        res.Add(m_trophyWallButton);
        res.Add(m_outsideButtonForTrophyState);
        res.Add(m_startForRudius);
        res.Add(m_startForSelectTrophySubPanel);
        foreach (var tp in m_controller.TrophyParameters)
        {
            res.Add(tp);
        }
        return res;
    }

    public override void InitSelectableItems(UIJoystickProcessor processor)
    {
        base.InitSelectableItems(processor);

        m_trophyPanel.InitSelectableItems(processor);
        m_hallInfo.InitSelectableItems(processor);
        m_selectTrophySubPanel.InitSelectableItems(processor);
    }

    public override void DeInitSelectableItems(UIJoystickProcessor processor)
    {
        m_selectTrophySubPanel.DeInitSelectableItems(processor);
        m_trophyPanel.DeInitSelectableItems(processor);
        m_hallInfo.DeInitSelectableItems(processor);

        base.DeInitSelectableItems(processor);
    }

    /// <summary>
    /// Start is sent to the screen itself so SetSelectionState decides what it does in each state.
    /// </summary>
    public override ISelectableItem GetItemForButtonStart()
    {
        return this;
    }

    /// <summary>
    /// Ignored while a panel button or any camera-state button is pressed, so a click on a button
    /// does not also open a trophy.
    /// </summary>
    private void OnShowTrophyPanel(Trophy target)
    {
        if (m_buttons.ButtonPressed() == -1 && IsAnyStateButtonPressed() == false)
        {
            // Rudis is not remembered, so returning to selection mode keeps focus on the last wall
            // trophy.
            if (target.Type != Trophy.Trophies.Rudis)
            {
                m_lastSelectedTrophy = target.Type;
            }
            m_listener.CallMethod((IFrontendButtonListener i) => i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.ButtonClick));
            m_blackScreen.Enable(m_blackScreenSmoothSpeed, m_blackScreenFinishAlpha);
            m_trophyPanel.SetTarget(target);
            m_buttons.Disable();
            SwitchSubpanel(m_trophyPanel);
            m_controller.GetHallCamera().IsTickRaycast = false;
        }
    }

    /// <summary>
    /// Common close path for hall info, the trophy panel and selection mode: it undoes the dim,
    /// re-enables panel buttons and turns raycasts back on in every state except OutsideHall.
    /// </summary>
    private void OnCurrentPanelHide()
    {
        if (m_curSubpanel == m_hallInfo)
            m_buttons.GetButtons()[0].OnUnchoose();

        if (m_blackScreen.IsEnabled())
            m_blackScreen.Disable(m_blackScreenSmoothSpeed, m_blackScreenMinTime);

        m_buttons.Enable();

        m_controller.GetHallCamera().IsTickRaycast = m_currentState == (HallOfFameController.CameraState.InsideHall) ||
                                                     m_currentState == (HallOfFameController.CameraState.TrophiesWall) ||
                                                     m_currentState == (HallOfFameController.CameraState.SelectOnTrophiesWall);

        // In selection mode, closing a trophy panel returns to the selection subpanel, while
        // closing the selection subpanel itself clears it.
        if (m_currentState == (HallOfFameController.CameraState.SelectOnTrophiesWall))
        {
            if (m_curSubpanel != m_selectTrophySubPanel)
                SwitchSubpanel(m_selectTrophySubPanel);
            else
                SwitchSubpanel(null);
        }
        else
        {
            SwitchSubpanel(null);
        }

        m_listener.CallMethod((IFrontendButtonListener i) => i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveBack));
    }

    /// <summary>
    /// Handlers are attached before StartHallOfFame so events raised while starting are caught.
    /// </summary>
    public override void OnStart()
    {
        base.OnStart();

        m_selectTrophySubPanel.EventOnBackPressed += OnSelectTrophiesButtonPressed;
        m_trophyPanel      .EventOnReset          += OnReset;
        m_trophyPanel      .EventOnHide           += OnCurrentPanelHide;
        m_hallInfo         .EventOnHide           += OnCurrentPanelHide;
        m_controller       .EventShowTrophyPanel  += OnShowTrophyPanel;
        m_controller       .EventTrophySelected   += OnTrophySelected;
        m_controller.GetHallCamera().EventOnCameraTransit += OnGetCameraTransit;

        m_controller.StartHallOfFame();

        ChangeCameraState(HallOfFameController.CameraState.OutsideHall, true);

        // A pending upgrade is announced first; OnMessageBoard then starts the lighting that leads
        // to the upgrade path in Tick.
        if (SingletonGameObject<Profile>.Instance.GetOnlineSetting().GetHallOfFame().IsNeedUpgrade == true)
        {
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.HallOfFameUpgradeNow, 0, 0, OnMessageBoard);
        }

        SingletonGameObject<CursorController>.Instance.EventLastInputChanged += OnLastInputChanged;
    }

    /// <summary>
    /// Any state of the upgrade message starts lighting; the reset confirmation acts only in its
    /// ShouldAppear state, moving the camera outside and marking the reset so the following fades
    /// take the reset path.
    /// </summary>
    private void OnMessageBoard(MessageBoardManager.Messages m, MessageBoardManager.MessageBoardState state)
    {
        if (m == MessageBoardManager.Messages.HallOfFameUpgradeNow)
        {
            StartLighting();
        }
        else if (m == MessageBoardManager.Messages.HallOfFameConfirmResetMessage && state == MessageBoardManager.MessageBoardState.ShouldAppear)
        {
            ChangeCameraState(HallOfFameController.CameraState.OutsideHall);
            m_isReset = true;
        }
    }

    /// <summary>
    /// The white fade starts m_whiteScreenStartDelay seconds after the controller's lighting, 2 by
    /// default.
    /// </summary>
    private void StartLighting()
    {
        m_controller.StartLighting();
        SingletonGameObject<SceneHelper>.Instance.ScheduleNotRepeatedAction(() => m_whiteScreen.Enable(m_whiteScreenSpeed), m_whiteScreenStartDelay, SceneHelper.ActionType.Simple);
    }

    /// <summary>
    /// Only starts the black fade; Tick starts the transit once the fade has filled.
    /// </summary>
    private void OnGetCameraTransit()
    {
        m_isBlackForTransit = true;
        m_blackScreen.Enable(m_blackScreenSpeedTransit);
    }
    public override void OnHidingStart()
    {
        base.OnHidingStart();
        // The input-change handler is removed here, earlier than the other handlers, which are
        // removed in OnHidingEnd.
        SingletonGameObject<CursorController>.Instance.EventLastInputChanged -= OnLastInputChanged;
    }
    /// <summary>
    /// Removes each handler that OnStart attached, in reverse order.
    /// </summary>
    public override void OnHidingEnd()
    {
        base.OnHidingEnd();

        m_controller.ExitHallOfFame();

        m_controller.GetHallCamera().EventOnCameraTransit -= OnGetCameraTransit;
        m_controller       .EventTrophySelected   -= OnTrophySelected;
        m_controller       .EventShowTrophyPanel  -= OnShowTrophyPanel;
        m_hallInfo         .EventOnHide           -= OnCurrentPanelHide;
        m_trophyPanel      .EventOnHide           -= OnCurrentPanelHide;
        m_trophyPanel      .EventOnReset          -= OnReset;
        m_selectTrophySubPanel.EventOnBackPressed -= OnSelectTrophiesButtonPressed;
    }

    /// <summary>
    /// A trophy is remembered only while camera raycasts are on, so no selection is recorded while
    /// a panel covers the hall.
    /// </summary>
    private void OnTrophySelected(Trophy target)
    {
        if (m_controller.GetHallCamera().IsTickRaycast == true)
        {
            m_lastSelectedTrophy = target.Type;
        }
    }

    /// <summary>
    /// Asks for confirmation first; OnMessageBoard starts the reset when the confirmation appears.
    /// </summary>
    public void OnReset()
    {
        SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.HallOfFameConfirmResetMessage, 0, 0, OnMessageBoard);
    }

    /// <summary>
    /// Second step of the reset; on error it asserts and stops, leaving the loaded hall as it was.
    /// </summary>
    private void OnResetProgressForFamePoint(HTTPServer.Error err)
    {
        if (err != (HTTPServer.Error.None))
        {
            Assert.Throw("something wrong with hall of fame reset for fame point... " + err);
            return;
        }

        OnlineSettings settings = SingletonGameObject<Profile>.Instance.GetOnlineSetting();
        HTTPServer.AOF.GetProgress(settings.PlayerId, settings.PlayerToken, OnGetHallOfFameProgress);
    }

    /// <summary>
    /// Last step of the reset: stores the fresh progress in the profile, then unloads and reloads
    /// the hall from it.
    /// </summary>
    private void OnGetHallOfFameProgress(HTTPServer.Error err, HallOfFameParsingItem res)
    {
        if (err != (HTTPServer.Error.None))
        {
            Assert.Throw("something wrong with get hall of fame progress... " + err);
            return;
        }

        SingletonGameObject<Profile>.Instance.GetOnlineSetting().GetHallOfFame().SetHallOfFameProgress(res, false);
        m_controller.UnloadAll();
        m_controller.GetHallOfFameProgress();

    }

    private bool IsAnyStateButtonPressed()
    {
        return m_outsideButton.IsPressed()
            || m_insideButton.IsPressed()
            || m_outsideButtonForTrophyState.IsPressed()
            || m_trophyWallButton.IsPressed();
    }

    /// <summary>
    /// The gamepad-only buttons show only with a gamepad present and in their matching state;
    /// OnLastInputChanged reapplies this whenever the input kind changes.
    /// </summary>
    private void SetJoystickButtonsVisibility()
    {
        var visible = SingletonGameObject<CursorController>.Instance.IsGamepadPresent();
        m_startForSelectTrophySubPanel.SetVisible(m_currentState == (HallOfFameController.CameraState.TrophiesWall) && visible);
        m_startForRudius.SetVisible(m_currentState == (HallOfFameController.CameraState.InsideHall) && visible);
    }

    /// <summary>
    /// Leaving selection closes the current subpanel and returns the camera to the trophy wall.
    /// </summary>
    private void OnSelectTrophiesButtonPressed()
    {
        OnCurrentPanelHide();
        ChangeCameraState(HallOfFameController.CameraState.TrophiesWall);
    }

    private void OnLastInputChanged(CursorController.InputType lastInputType)
    {
        SetJoystickButtonsVisibility();
    }

    /// <summary>
    /// Undoes one level: an open info or trophy panel, then selection mode, then wall or inside
    /// back to outside, and otherwise defers to the base. Each handled case restarts the panel
    /// buttons and raises hide-finish then appear-start, so listeners see the screen appear again.
    /// </summary>
    public override bool Back()
    {
        if (m_curSubpanel == m_trophyPanel || m_curSubpanel == m_hallInfo)
        {
            OnCurrentPanelHide();
            m_buttons.OnStart();
            CallEventHideFinish();
            CallEventAppearStart();
            return true;
        }
        else if (m_currentState == HallOfFameController.CameraState.SelectOnTrophiesWall)
        {
            OnSelectTrophiesButtonPressed();
            m_buttons.OnStart();
            CallEventHideFinish();
            CallEventAppearStart();
            return true;
        }
        else if (m_currentState == HallOfFameController.CameraState.TrophiesWall || m_currentState ==HallOfFameController.CameraState.InsideHall)
        {
            SwitchSubpanel(null);
            ChangeCameraState(HallOfFameController.CameraState.OutsideHall);
            m_buttons.OnStart();
            CallEventHideFinish();
            CallEventAppearStart();
            return true;
        }
        return base.Back();
    }

    public HallOfFameController Controller
    {
        get { return m_controller; }
    }

    /// <summary>
    /// Subpanel active during trophy selection; it passes start and Start-button items to the owner
    /// so focus lands on trophies, and its back button raises EventOnBackPressed, which the owner
    /// maps to leaving selection.
    /// </summary>
    [System.Serializable]
    private class SelectTrophySubPanel : FrontendSubpanel
    {
        [UnityEngine.SerializeField]
        private ButtonOneStateWithText      m_backFromSelectTrophySubPanel = new ButtonOneStateWithText();
        /// <summary>
        /// Kept out of Unity serialization, since it holds delegates attached at run time.
        /// </summary>
        [System.NonSerialized]
        public  System.Action               EventOnBackPressed;

        /// <summary>
        /// Only the back button is initialised here.
        /// </summary>
        public override void Init(Atlas atlas)
        {
            m_backFromSelectTrophySubPanel.Init(atlas);
        }

        public override System.Collections.Generic.List<ISelectableItem> GetSelectableItems()
        {
            System.Collections.Generic.List<ISelectableItem> res = base.GetSelectableItems();
            return res;
        }
        public override ISelectableItem GetStartSelectableItem()
        {
            return m_owner.GetStartSelectableItem();
        }

        public override ISelectableItem GetItemForButtonStart()
        {
            return m_owner.GetItemForButtonStart();
        }

        public override bool Tick(float delta)
        {
            var res = base.Tick(delta);
            m_backFromSelectTrophySubPanel.Tick();
            return res;
        }

        /// <summary>
        /// Draws only the back button.
        /// </summary>
        public override void Draw()
        {
            if (m_backFromSelectTrophySubPanel.DrawWithText() == true)
            {
                EventOnBackPressed.SafeInvoke();
            }
        }
    }
}
