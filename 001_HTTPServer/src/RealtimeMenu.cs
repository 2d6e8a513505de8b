/*
 * Drives the realtime multiplayer menu: mode buttons pick a game mode, and in ranked-only mode the
 * choice either raises a connection-failure message or asks MPDataProvider for season data. A
 * successful response switches to the ranked subpanel, and that subpanel's hide event with
 * Panels.Stay starts matchmaking through a FindGameController. Tick polls that controller every
 * frame, refreshing a connecting message with cycling dots. When the search completes, Tick
 * connects to the found host or shows a message. m_isOnline is shared by Tick, the connection
 * callbacks and the ranked panel, which reads it through a lambda. Init subscribes every handler
 * and DeInit removes them, so the two must stay paired.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

[Serializable]
public class RealtimeMenu : FrontendPanel 
{
    [SerializeField]
    private SelectMatchPanel m_selectMatchPanel = new SelectMatchPanel();

    [SerializeField]
    private MultiplayerScreen m_rankedPanel = new MultiplayerScreen();

    [SerializeField]
    private HUDLabel m_awardInfo;

    [SerializeField]
    private Vector2 m_awardInfoStandPosition;

    /// <summary>
    /// When true, a mode button goes straight to the ranked flow; otherwise it opens the match-type
    /// selection subpanel. In this class it is only ever set to true.
    /// </summary>
    private bool m_onlyRanked = true;
    /// <summary>
    /// Index of the last pressed mode button. Button 0 is Back and is never stored here, so the
    /// value stays 1 to 3 and ChoosedMode can map it.
    /// </summary>
    private int m_lastChoosedMode = 1;

    public MultiPlayerManager.GameMode ChoosedMode
    {
        get
        {
            switch(m_lastChoosedMode)
            {
                case 1:
                    return MultiPlayerManager.GameMode.PvP;
                case 2:
                    return MultiPlayerManager.GameMode.Survival;
                case 3:
                    return MultiPlayerManager.GameMode.Glory;
                default:
                    break;
            }
            // Any index other than 1 to 3 falls through to GameMode.Number; for example, index 2
            // yields Survival.
            return MultiPlayerManager.GameMode.Number;
        }
    }

    MPDataProvider m_dataProvider = new MPDataProvider();	
	/// <summary>
	/// Cleared by OnConnectionFailed, and set again by OnConnectionSuccess and by Tick when the
	/// device regains internet reachability.
	/// </summary>
	bool m_isOnline = true;

    /// <summary>
    /// Non-null only while matchmaking runs, and Tick uses that to choose its branch. It is nulled
    /// on success, on an old protocol version, on cancel, and when the user aborts the connecting
    /// message.
    /// </summary>
    MultiPlayerAsync.FindGameController m_findGameController;

    /// <summary>
    /// Wait-time sum last used to refresh the connecting message. Each change reissues the message
    /// and adds one more dot.
    /// </summary>
    private float m_estimatedConnectionTime = -1;

    /// <summary>
    /// Calls are dropped unless DEBUG_REALTIMEMENU_LOG is defined.
    /// </summary>
    [Conditional("DEBUG_REALTIMEMENU_LOG")]
    void Log(string msg)
    {
    }

    public void Init(Atlas atlas, Atlas newAtlas)
    {
        m_onlyRanked = true;
        // Calls the base single-atlas Init, because this overload takes two atlases.
        Init(atlas);
        
        m_rankedPanel.InitPictures(newAtlas);
        m_lastChoosedMode = 1;
        m_selectMatchPanel.Init(newAtlas);
        m_rankedPanel.Init(atlas);
        m_rankedPanel.SetOwner(this);

        m_awardInfo.Init();
        
        m_rankedPanel.GameState = GameManager.State.MPRealTimeMode;

        // События от панели выбора режима
		m_selectMatchPanel.EventFriendsMatchChoosed += OnFriendsMatchChoosed;
		m_selectMatchPanel.EventRankedMatchChoosed += OnRankedMatchChoosed;

		m_dataProvider.EventConnectionFailed += OnConnectionFailed;
        m_dataProvider.EventConnectionSuccess += OnConnectionSuccess;

        // Непосредственно события создания матча
        m_rankedPanel.EventGetData += GetData;
        m_rankedPanel.EventOnHide += OnRankedPanelHide;
        Singleton<GameQueueController>.Instance.EventGamesInfoRecieved += OnGamesInfoRecieved;
    }

    /// <summary>
    /// Calls are dropped unless IG_STEAM is defined. The stored position is a fraction of the
    /// screen, so (0.5, 0.9) on 1920x1080 places the label at (960, 972).
    /// </summary>
    [Conditional("IG_STEAM")]
    void InitSteam()
    {
        m_awardInfo.SetPos(m_awardInfoStandPosition.x * Screen.width, m_awardInfoStandPosition.y * Screen.height);
    }

    /// <summary>
    /// Removes every handler Init added. Without this, a later Init would subscribe twice and each
    /// event would fire its handler twice.
    /// </summary>
    public override void DeInit()
    {
        base.DeInit();

        Singleton<GameQueueController>.Instance.EventGamesInfoRecieved -= OnGamesInfoRecieved;

        m_rankedPanel.EventOnHide -= OnRankedPanelHide;
        m_rankedPanel.EventGetData -= GetData;
                
        m_dataProvider.EventConnectionSuccess -= OnConnectionSuccess;
        m_dataProvider.EventConnectionFailed -= OnConnectionFailed;

        m_selectMatchPanel.EventRankedMatchChoosed -= OnRankedMatchChoosed;
        m_selectMatchPanel.EventFriendsMatchChoosed -= OnFriendsMatchChoosed;

        m_rankedPanel.DeInit();
    }

    public override void InitSelectableItems(UIJoystickProcessor processor)
    {
        base.InitSelectableItems(processor);
        m_rankedPanel.InitSelectableItems(processor);
    }

    public override void DeInitSelectableItems(UIJoystickProcessor processor)
    {
        m_rankedPanel.DeInitSelectableItems(processor);
        base.DeInitSelectableItems(processor);
    }

    public override void OnStart()
    {
        base.OnStart();

        m_isOnline = true;

        // A lambda rather than a copied bool, so the ranked panel sees later changes to
        // m_isOnline.
        m_rankedPanel.AppearWithOnlineValue = () => m_isOnline;

        // Хак для того, что бы соединение закрывалось при попадании во фронт-энд
        SingletonGameObject<MultiPlayerManager>.Instance.StopConnection();

        // With ranked-only set and no subpanel left over (OnHidingEnd clears it), opening the menu
        // starts the ranked flow at once.
        if (!m_onlyRanked)
        {
            SwitchSubpanel(m_selectMatchPanel);
        }
        else if (m_curSubpanel == null)
        {
            OnRankedMatchChoosed();
        }

        // Re-highlights the button of the mode chosen last time.
        m_buttons.GetButtons()[m_lastChoosedMode].OnChoose();
    }

	public void OnConnectionFailed()
	{
		// Выключаемся из режима онлайн
		m_isOnline = false;

        // Проверяем нужно ли включить баннер для выделения проблемы со связью
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // Only the no-internet branch passes OnMessageBoard as its callback; this message gets
            // none.
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.ServerIsNotAvailable, 0, 0, null);
        }
        else
        {
            // Включаем баннер ошибки соединения
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.MPNeedConnectionForRankedMatch, 0, 0, OnMessageBoard);
        }

    }

    private void OnMessageBoard(MessageBoardManager.Messages m, MessageBoardManager.MessageBoardState state)
    {
        switch (m)
        {
            case MessageBoardManager.Messages.TimeshiftOldProtocolVersion:
                if (state.IsOk())
                {
                    StoreManager.OpenAppStorePage();
                }
                break;
            // After Ok on either connection message, a ranked-only menu leaves for the Multiplayer
            // panel.
            case MessageBoardManager.Messages.MPNeedConnectionForRankedMatch:
            case MessageBoardManager.Messages.ServerIsNotAvailable:
                if (state.IsOk())
                {
                    if (m_onlyRanked)
                    {
                        Hide();
                        m_listener.CallMethod<IFrontendButtonListener>(i => i.OnButtonPressed(FrontendManager.Panels.Multiplayer, FrontendManager.SoundType.LettersOut));
                    }
                    else
                    {
                        if (m_curSubpanel != m_selectMatchPanel)
                        {
                            SwitchSubpanel(m_selectMatchPanel);
                        }
                    }
                }
                break;

            case MessageBoardManager.Messages.RTGameNotFoundMessage:
                if (state.IsOk())
                {
                    // Ok retries the search with a fresh controller, while Cancel drops the
                    // connection and ends matchmaking.
                    StartFindGame();
                }
                else if (state.IsCancel())
                {
                    SingletonGameObject<MultiPlayerManager>.Instance.StopConnection();
                    m_findGameController = null;
                }
                break;

            // Ok here aborts the running search.
            case MessageBoardManager.Messages.MPConnectingToServer:
                if (state.IsOk())
                {
                    SingletonGameObject<MultiPlayerManager>.Instance.StopConnection();
                    m_findGameController.Cancel();
                    m_findGameController = null;
                }
                break;
            default:
                break;
        }
    }

    public void OnConnectionSuccess(CurrentSeasonParsingItem result)
    {
        m_isOnline = true;

		// The manager's mode is set before the subpanel switch, so the ranked panel starts with
		// the same mode.
		SingletonGameObject<MultiPlayerManager>.Instance.SetGameMode(ChoosedMode, MultiPlayerManager.GameType.Ranked);
        m_rankedPanel.RTMode = ChoosedMode;

        SwitchSubpanel(m_rankedPanel);

        m_rankedPanel.OnConnectionSuccess(result);
    }

    /// <summary>
    /// Handler for the ranked panel's data request; the mode arrives as an int.
    /// </summary>
    private void GetData(int mode)
    {
        m_dataProvider.Start(GameManager.State.MPRealTimeMode, mode);
    }

    private void OnFriendsMatchChoosed()
    {
		SingletonGameObject<MultiPlayerManager>.Instance.SetGameMode(ChoosedMode, MultiPlayerManager.GameType.Friends);
        m_buttons.OnHide();
        // Assumes a current subpanel exists; at this point it is the selection panel that raised
        // the event.
        m_curSubpanel.Hide();
        Hide();
        m_listener.CallMethod<IFrontendButtonListener>(i => i.OnButtonPressed(FrontendManager.Panels.FriendsMatchScreen, FrontendManager.SoundType.MoveForward));
    }

	void OnRankedMatchChoosed()
	{
		// Нет соединения с сервером
		if(!m_isOnline)
		{
			OnConnectionFailed();
		}
		else
		{
			// Запрашиваем данные с сервера
			m_dataProvider.Start(GameManager.State.MPRealTimeMode, (int)ChoosedMode);
		}
	}

    private void StartFindGame()
    {		
        m_findGameController = SingletonGameObject<MultiPlayerManager>.Instance.FindGame();
    }


    /// <summary>
    /// Stay means remain here and begin matchmaking; any other panel hides this menu and navigates
    /// there.
    /// </summary>
    private void OnRankedPanelHide(FrontendManager.Panels panel)
    {
        if (panel == FrontendManager.Panels.Stay)
        {
            StartFindGame();
        }
        else
        {
            m_buttons.OnHide();
            m_curSubpanel.Hide();
            Hide();
            m_listener.CallMethod<IFrontendButtonListener>(i => i.OnButtonPressed(panel, FrontendManager.SoundType.MoveForward));
        }
    }

    private int m_currentPointsCount = 0;

    public override void Draw()
    {
        SingletonGameObject<MessageBoardManager>.Instance.Draw(true);
        m_joystickKeyboardHelpButton.DrawWithText();

        SingletonGameObject<WaitingManager>.Instance.Draw();

        // Buttons accept input only when the menu is not hiding and neither the waiting indicator
        // nor a message is shown.
        var canTouch = !(m_isHiding || SingletonGameObject<WaitingManager>.Instance.IsActive() || SingletonGameObject<MessageBoardManager>.Instance.IsActive());
        int pressed = m_buttons.Draw(canTouch);
		if (pressed != -1 && !m_isHiding && canTouch)
		{
            OnButtonPressed(pressed);
        }

        if (m_curSubpanel != null)
        {
            m_curSubpanel.Draw();
        }

        m_awardInfo.Draw();
    }

    /// <summary>
    /// While a search runs, Tick only tracks the search. Otherwise it runs normal panel input and
    /// watches reachability.
    /// </summary>
    public override void Tick(float delta)
    {
        if (m_findGameController != null)
        {
            // Time->text
            float connectionTime = SingletonGameObject<MessageBoardManager>.Instance.PointSetup.UpdatePointsTime;
            // The values are compared exactly, so any change in the controller's wait time
            // reissues the message with the next dot string.
            if (m_estimatedConnectionTime != m_findGameController.CurWaitTime + connectionTime) 
            {
                m_estimatedConnectionTime = m_findGameController.CurWaitTime + connectionTime;
                SingletonGameObject<MessageBoardManager>.Instance.SetActiveWithArgs(MessageBoardManager.Messages.MPConnectingToServer, OnMessageBoard, GetPointsArgText());
            }
            // Time->text

            if (m_findGameController.Complete)
            {
                SingletonGameObject<WaitingManager>.Instance.SetActive(false);

                if (m_findGameController.GameFound == MultiPlayerAsync.FindGameController.GameFoundResult.Found)
                {
                    m_buttons.OnHide();
                    // Closes the connecting message before the panels hide and the connection
                    // starts.
                    if (SingletonGameObject<MessageBoardManager>.Instance.IsActive())
                    {
                        SingletonGameObject<MessageBoardManager>.Instance.ClickCancel(true);
                    }
                    m_curSubpanel.Hide();
                    Hide();
                    Log("Find Game controller success");
                    SingletonGameObject<MultiPlayerManager>.Instance.Connect(m_findGameController.HostInfo, false);
                    m_findGameController = null;
                }
                else if (m_findGameController.GameFound == MultiPlayerAsync.FindGameController.GameFoundResult.OldVersion)
                {
                    // An old protocol version drops the connection. Ok on the resulting message
                    // opens the store page.
                    SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.TimeshiftOldProtocolVersion, 0, 0, OnMessageBoard);
                    SingletonGameObject<MultiPlayerManager>.Instance.StopConnection();
                    m_findGameController = null;
                }
                else
                {
                    // Выводим на экран связанное с проблемой сообщение
                    SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.RTGameNotFoundMessage, 0, 0, OnMessageBoard);
                }
            }
        }
        else
        {
            // блокируем нажатие назад, если видно почтовый ящик с нотификациями
            if (!SingletonGameObject<MessageBoardManager>.Instance.IsActive())
            {
                // Base Tick handles Back, so skipping it while a message is up blocks Back
                // presses.
                base.Tick(delta);
            }

            // Переходим в состояние оффлайн при потере соединения;
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                m_isOnline = true;
            }
            else
            {
                // Only the online-to-offline transition calls OnConnectionFailed, so the message
                // is not reissued every frame.
                if (m_isOnline)
                {
                    OnConnectionFailed();
                }
            }
        }

        // Баннер с сообщениями должен обновляться всегда
        if (SingletonGameObject<MessageBoardManager>.Instance.IsActive())
        {
            // Runs in both branches, so the connecting message and other messages keep updating
            // during a search.
            SingletonGameObject<MessageBoardManager>.Instance.Tick();
        }
    }

    /// <summary>
    /// The dot count cycles from 0 to PointsQuantity. With a quantity of 3, successive calls return
    /// ".", "..", "...", "" and then "." again.
    /// </summary>
    private string GetPointsArgText()
    {
        m_currentPointsCount = m_currentPointsCount + 1;
        if (m_currentPointsCount > SingletonGameObject<MessageBoardManager>.Instance.PointSetup.PointsQuantity)
        {
            m_currentPointsCount = 0;
        }
        var result = string.Empty;
        for (int i = 0; i < m_currentPointsCount; ++i)
        {
            result = result + ".";
        }
        return result;
    }

    /// <summary>
    /// Button 0 returns to the Multiplayer panel. Other buttons record the mode and continue the
    /// flow.
    /// </summary>
    private void OnButtonPressed(int choosed)
    {
        if (choosed == 0)
        {
            Hide();
            m_listener.CallMethod<IFrontendButtonListener>(i => i.OnButtonPressed(FrontendManager.Panels.Multiplayer, FrontendManager.SoundType.LettersOut));
        }
        else
        {
	        m_lastChoosedMode = choosed;

            if (m_onlyRanked)
            {
                OnRankedMatchChoosed();
            }
            else
            {
                SwitchSubpanel(m_selectMatchPanel);
            }
        }
    }

    /// <summary>
    /// Every branch calls ChooseCurrentLevelOrNew, so the same choice is made whatever the queue
    /// reports.
    /// </summary>
    private void OnGamesInfoRecieved()
    {
        var queueController = Singleton<GameQueueController>.Instance;
        if (queueController.IsGamesForCurrentLevelExists())
        {
            queueController.ChooseCurrentLevelOrNew();
        }
        else if (!queueController.IsGamesForLowerLevelExists())
        {
            queueController.ChooseCurrentLevelOrNew();
        }
        else
        {
            queueController.ChooseCurrentLevelOrNew();
        }
    }

    public override void OnHidingEnd()
    {
        // Clearing the subpanel makes the next OnStart see null and restart the ranked flow.
        SwitchSubpanel(null);
        base.OnHidingEnd();
    }

    public override bool Back()
    {
        // The ranked panel handles Back first; only if it declines does the base panel handle it.
        if (m_rankedPanel.Back())
        {
            return true;
        }

        return base.Back();
    }
}
