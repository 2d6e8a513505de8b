/*
 * Drives the multiplayer menu: four buttons lead to the timeshift screen, real-time play, the main
 * menu and the Hall of Fame. The ranked real-time and Hall of Fame choices go through an
 * MPDataProvider connection, whose success and failure events are subscribed in OnStart and
 * removed in OnHidingEnd. On success, a null result takes the Hall of Fame path, which may first
 * fetch progress from the server. A non-null result opens the real-time screen. Failures show a
 * message chosen by network reachability and by the last pressed button, held in m_choosenButton.
 */
using UnityEngine;
using System;

[Serializable]
public class MultiplayerMenu : FrontendPanel
{
    [SerializeField]
    private FrontendButton m_chinaRealTimeButton;
    [SerializeField]
    private FrontendButton m_chinaTimeshiftButton;
    [SerializeField] private HUDLabel m_tipAboutBalance;
    /// <summary>
    /// Set to true in Init, so button 1 starts the ranked connection rather than opening the
    /// real-time screen directly.
    /// </summary>
    private bool m_onlyRanked = true;

    private MPDataProvider m_connector = new MPDataProvider();

    /// <summary>
    /// Last button acted on; OnConnectionFailed reads it to pick the error message.
    /// </summary>
    private int m_choosenButton = -1;

    [System.Diagnostics.Conditional("DEBUG_MULTIPLAYERMENU_LOG")]
    private void Log(string msg)
    {
    }

    public override void Init(Atlas atlas)
    {
        base.Init(atlas);
        m_tipAboutBalance.Init();

        m_onlyRanked = true;
    }

    public override void Tick(float delta)
    { 
        // An open message board still ticks, but the base panel ticks only when no board is open
        // and nothing is pending.
        if (SingletonGameObject<MessageBoardManager>.Instance.IsActive())
        {
            SingletonGameObject<MessageBoardManager>.Instance.Tick();
        }

        if (SingletonGameObject<WaitingManager>.Instance.IsActive())
        {
            return;
        }

        if (!SingletonGameObject<MessageBoardManager>.Instance.IsActive())
        {
            base.Tick(delta);
        }
    }

    public override void Draw()
    {
        if (!m_active)
        {
            return;
        }

        bool canControl = !(m_isHiding 
            || SingletonGameObject<WaitingManager>.Instance.IsActive()
            || SingletonGameObject<MessageBoardManager>.Instance.IsActive());

        SingletonGameObject<WaitingManager>.Instance.Draw();
        m_joystickKeyboardHelpButton.DrawWithText();
        SingletonGameObject<MessageBoardManager>.Instance.Draw(true);

        // Presses of buttons 1 and 3 are read and cleared before drawing and acted on only when
        // input is allowed. Other buttons are handled through the value Draw returns.
        int nBPressed = m_buttons.ButtonPressed();
        if (nBPressed == 1 || nBPressed == 3)
        {
            m_buttons.ResetClick();
            if (canControl)
            {
                OnButtonPressed(nBPressed);
            }
        }
        
        int nBReturn = -1;

        nBReturn = m_buttons.Draw(canControl);

        if (nBReturn != -1 && canControl)
        {
            OnButtonPressed(nBReturn);
        }
        m_tipAboutBalance.Draw();
        
    }

    private void OnButtonPressed(int choosed)
    {
        m_choosenButton = choosed;
        switch (choosed)
        {
            case 0:
                Hide();
                m_listener.CallMethod(i => i.OnButtonPressed(FrontendManager.Panels.TimeshiftScreen, FrontendManager.SoundType.MoveForward));
            break;
            case 1:
                // With m_onlyRanked set, the connector starts real-time mode using the mode chosen
                // on the real-time screen, and the screen change waits for OnConnectionSuccess.
                if (m_onlyRanked)
                {
                    m_connector.Start(GameManager.State.MPRealTimeMode, (int)FrontendManager.Instance().GetRealTimeScreen().ChoosedMode);
                }
                else
                {
                Hide();
                m_listener.CallMethod(i => i.OnButtonPressed(FrontendManager.Panels.RealtimeScreen, FrontendManager.SoundType.MoveForward));
                }
            break;
            case 2:
                Hide();
                m_listener.CallMethod(i => i.OnButtonPressed(FrontendManager.Panels.MainMenu, FrontendManager.SoundType.MoveBack));
            break;
            case 3:
                // The Hall of Fame flow waits for the connection result as well;
                // OnConnectionSuccess with a null result continues it.
                m_connector.TryLogin();
            break;
        }
    }

    public override void OnStart()
    {
        base.OnStart();

        // Handlers are added on each start and removed when hiding ends, so the pair must stay
        // balanced to avoid duplicate calls.
        m_connector.EventConnectionSuccess += OnConnectionSuccess;
        m_connector.EventConnectionFailed += OnConnectionFailed;
    }

	public override void OnHidingEnd()
	{
        base.OnHidingEnd();

		m_connector.EventConnectionSuccess -= OnConnectionSuccess;
        m_connector.EventConnectionFailed -= OnConnectionFailed;
    }

    private void OnConnectionSuccess(CurrentSeasonParsingItem res)
    {
        // A null result means the Hall of Fame path. With no local hall data, progress is fetched
        // first. A stored level above zero opens the hall at once. Level zero shows how much
        // progress is still needed.
        if (res == null)
        {
            OnlineSettings settings = SingletonGameObject<Profile>.Instance.GetOnlineSetting();
            if (!settings.GetHallOfFame().IsHallDataExists)
            {
                SingletonGameObject<WaitingManager>.Instance.SetActive(true);
                HTTPServer.AOF.GetProgress(settings.PlayerId, settings.PlayerToken, OnGetHallOfFameProgress);
            }
            else if (settings.GetHallOfFame().CurrentHallLevel > 0)
            {
                StartHallOfFame();
                m_buttons.OnChoose(3);
            }
            else
            {
                SingletonGameObject<MessageBoardManager>.Instance.SetActiveWithArgs(MessageBoardManager.Messages
                    .HallOfFameZeroLevelMessage, OnMessageBoard, settings.GetHallOfFame().NeededForNextHallLevel);
            }
        }
        else
        {
            m_buttons.OnChoose(1);
            Hide();
            m_listener.CallMethod(i => i.OnButtonPressed(FrontendManager.Panels.RealtimeScreen, FrontendManager.SoundType.MoveForward));
        }
    }

    private void OnMessageBoard(MessageBoardManager.Messages message, MessageBoardManager.MessageBoardState state)
    {
        if(message == MessageBoardManager.Messages.HallOfFameZeroLevelMessage)
        {
            // Closing the zero-level message resets the menu buttons.
            m_buttons.OnStart();
        }
    }

    private void OnConnectionFailed()
    {
        // If the network is reachable, the server itself is taken to be unavailable. Otherwise the
        // message depends on which button started the attempt.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            SingletonGameObject<WaitingManager>.Instance.SetActive(false);
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.ServerIsNotAvailable);
            return;
        }
        if (m_choosenButton == 3)
        {
            // The waiting indicator is left on here; OnNetworkError clears it on Cancel or retries
            // on Ok.
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.HallOfFameNetworkError, OnNetworkError);
        }
        else if (m_choosenButton == 1)
        {
            SingletonGameObject<WaitingManager>.Instance.SetActive(false);
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.MPNeedConnectionForRankedMatch);
        }
    }

    private void OnGetHallOfFameProgress(HTTPServer.Error err, HallOfFameParsingItem res)
    {
        if(err != HTTPServer.Error.None)
        {
            OnConnectionFailed();
            return;
        } 

        // A zero level clears waiting, shows the needed progress and unselects the Hall of Fame
        // button instead of opening it.
        if(res.m_currentHallLevel == 0)
        {
            SingletonGameObject<WaitingManager>.Instance.SetActive(false);
            SingletonGameObject<MessageBoardManager>.Instance.SetActiveWithArgs(MessageBoardManager.Messages
                    .HallOfFameZeroLevelMessage, OnMessageBoard, res.m_neededNextHallLevelProgress);
            m_buttons.OnUnchoose(3);
            return;
        }

        m_buttons.OnChoose(3);
        // Stores the fetched progress in the profile before the Hall of Fame screen loads its
        // resources.
        SingletonGameObject<Profile>.Instance.GetOnlineSetting().GetHallOfFame().SetHallOfFameProgress(res, false);
        StartHallOfFame();
    }

    private void StartHallOfFame()
    {
        // Handed to ResourcesProvider.LoadASync along with the Hall of Fame resource paths. When
        // invoked, it clears waiting, hides this menu and opens the Hall of Fame panel.
        Action actionBeforLoading = () =>
        {
            SingletonGameObject<WaitingManager>.Instance.SetActive(false);
            Hide();
            m_listener.CallMethod(i => i.OnButtonPressed(FrontendManager.Panels.HallOfFame, FrontendManager.SoundType.MoveForward));
        };

        ResourcesProvider.LoadASync(FrontendManager.Instance().GetHallOfFameScreen().Controller.GetHallOfFameResourcesPathes(),
            actionBeforLoading);
    }

    private void OnNetworkError(MessageBoardManager.Messages m, MessageBoardManager.MessageBoardState state)
    {
        if (m != MessageBoardManager.Messages.HallOfFameNetworkError)
        {
            Assert.Throw("This method must be used only for Hall of fame network error!");
            return;
        }
        // Ok clears the click and retries the connection; Cancel only removes the waiting
        // indicator.
        if (state == MessageBoardManager.MessageBoardState.Ok)
        {
            SingletonGameObject<MessageBoardManager>.Instance.ResetClick();
            m_connector.TryLogin();
        }
        else if (state == MessageBoardManager.MessageBoardState.Cancel)
        {
            SingletonGameObject<WaitingManager>.Instance.SetActive(false);
        }
    }

    /// <summary>
    /// Compiled in only when IG_CHINA_PVP_BUILD is defined. It writes the China timeshift and
    /// real-time buttons into slots 0 and 1 of the array that GetButtons returns.
    /// </summary>
    [System.Diagnostics.Conditional("IG_CHINA_PVP_BUILD")]
    private void PrepareForChinaTelecom()
    {
        FrontendButton[] buttons = m_buttons.GetButtons();
        buttons[0] = m_chinaTimeshiftButton;
        buttons[1] = m_chinaRealTimeButton;
    }
}
