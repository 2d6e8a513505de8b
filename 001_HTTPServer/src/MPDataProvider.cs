/*
 * Runs a chain of asynchronous server requests that prepares the player's online session and ends
 * by raising EventConnectionSuccess or EventConnectionFailed. Start, for the time-shift or
 * real-time multiplayer states, or TryLogin, for login alone, begins a run only while m_isFinish
 * is true, and the endings set it back to true. ConnectToServer asks Login, which starts at most
 * one missing prerequisite (protocol version check, registration or login) and returns false. That
 * request's callback calls ConnectToServer(true) again, so the chain repeats until nothing is
 * missing. Multiplayer.GetProgress and then AOF.GetProgress store progress in the Profile before
 * success is raised; the WaitingManager indicator is shown on a fresh run and hidden when it ends.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using HTTPServer;

public class MPDataProvider
{
    /// <summary>
    /// m_isFinish is true while no run is in progress; m_isOnlyLogin makes Login report success as
    /// soon as the player is logged in, skipping the progress requests.
    /// </summary>
    private bool m_isOnlyLogin;
    private bool m_isFinish;

    /// <summary>
    /// Success carries the season progress, or null for a login-only run.
    /// </summary>
    public event Action EventConnectionFailed;
    public event Action<CurrentSeasonParsingItem> EventConnectionSuccess;

    public MPDataProvider()
    {
        m_isFinish = true;
        m_isOnlyLogin = false;
    }

    [Conditional("DEBUG_DATA_PROVIDER")]
    private void Log(string msg)
    {
    }

    /// <summary>
    /// Start sets only the mode matching GameState; the other keeps its last value.
    /// </summary>
    private GameManager.State GameState { get; set; }
    private TimeShiftManager.GameMode TSMode { get; set; }
    private MultiPlayerManager.GameMode RTMode { get; set; }
    /// <summary>
    /// Ignored while a run is in progress; mode is cast to the enum of the chosen multiplayer
    /// state.
    /// </summary>
    public void Start(GameManager.State state, int mode)
    {
        if (!m_isFinish)
            return;
        GameState = state;
        switch (GameState)
        {
            case GameManager.State.MPTimeShiftMode:
                TSMode = (TimeShiftManager.GameMode)mode;
                break;
            case GameManager.State.MPRealTimeMode:
                RTMode = (MultiPlayerManager.GameMode)mode;
                break;
            default:
                // Any other state is rejected before the run starts, so m_isFinish stays true and
                // no event is raised.
                Assert.Throw("MPDataProvider doesn't work in state " + GameState);
                return;
        }

        m_isOnlyLogin = false;
        m_isFinish = false;
        ConnectToServer();
    }

    public void TryLogin()
    {
        if (!m_isFinish)
            return;

        m_isOnlyLogin = true;
        m_isFinish = false;
        ConnectToServer();
    }

    /// <summary>
    /// Checks prerequisites in a fixed order and starts only the first one missing, whose callback
    /// re-enters ConnectToServer; true means all are met and progress should be fetched.
    /// </summary>
    private bool Login(bool continueConnect = false)
    {
        Profile profile = SingletonGameObject<Profile>.Instance;
        OnlineSettings online = profile.GetOnlineSetting();
        TimeShiftSettings tsSettings = profile.GetTimeShiftSettings();

        // With CheckProtocolVersionEveryHours at 24 and the last check 25 hours ago, 25 >= 24, so
        // the version is validated before anything else.
        if ((DateTime.Now - tsSettings.LastProtocolVersionCheck).TotalHours >= tsSettings.CheckProtocolVersionEveryHours)
        {
            TimeShift.ValidateProtocolVersion(tsSettings.ProtocolVersion, OnCheckProtocolVersion);
            return false;
        }
        // A negative PlayerId means no account yet; an empty token means registered but not logged
        // in.
        if (online.PlayerId < 0)
        {
            online.Register(OnRegistered);
            return false;
        }
        if (online.PlayerToken.Length == 0)
        {
            online.Login(OnLogined);
            return false;
        }
        if (m_isOnlyLogin)
        {
            ConnectionSuccess(null);
            return false;
        }

        return true;
    }

    /// <summary>
    /// continueConnect is false on the first entry from Start or TryLogin and true when a callback
    /// re-enters after a prerequisite succeeded.
    /// </summary>
    private void ConnectToServer(bool continueConnect = false)
    {
        // If the waiting indicator is already up on a fresh entry, the run ends here without
        // raising either event.
        if (!continueConnect && SingletonGameObject<WaitingManager>.Instance.IsActive())
        {
            m_isFinish = true;
            return;
        }

        Profile profile = SingletonGameObject<Profile>.TryInstance;
        if (profile == null)
        {
            Assert.Throw("Profile must be valid?");
            m_isFinish = true;
            return;
        }

        TimeShiftSettings timeShift = profile.GetTimeShiftSettings();
        OnlineSettings online = profile.GetOnlineSetting();

        // Once OnCheckProtocolVersion marks the version invalid, each run fails here while the
        // flag stays false.
        if (!timeShift.ProtocolVersionValid)
        {
            ConnectionFailed();
            return;
        }

        if (Login(continueConnect))
        {
            // For real-time, RTMode is cast through TimeShiftManager.GameMode only to reach int,
            // so its own numeric value is sent.
            Multiplayer.GetProgress(GameState, 
                                    (int)(EnumHelpers.IsMPTimeShiftMode(GameState) ? TSMode : (TimeShiftManager.GameMode)RTMode),
                                    online.PlayerId, online.PlayerToken,
                                    OnGetProgress);
        }

        // Shown only on a fresh entry, and only if the run did not already end during the calls
        // above; re-entries find it already shown.
        if (!continueConnect && !m_isFinish)
            SingletonGameObject<WaitingManager>.Instance.SetActive(true);
    }

    /// <summary>
    /// The check time is saved even on error, so the next check waits the full interval.
    /// </summary>
    private void OnCheckProtocolVersion(Error error)
    {
        TimeShiftSettings ts = SingletonGameObject<Profile>.Instance.GetTimeShiftSettings();
        ts.LastProtocolVersionCheck = DateTime.Now;
        if (!error.IsNone())
        {
            // Only an outdated version shows the store message and marks the version invalid; any
            // other error just fails this run.
            if (error == Error.TSOldProtocolVersion)
            {
                SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.TimeshiftOldProtocolVersion, 0, 0, OnMessageBoard);
                ts.ProtocolVersionValid = false;
            }
            ConnectionFailed();
            return;
        }
        ConnectToServer(true);
    }


    private void OnRegistered(bool isValid)
    {
        if (isValid)
            ConnectToServer(true);
        else
            ConnectionFailed();
    }

    private void OnLogined(Error error)
    {
        // On InvalidPassword the run stays open; OnMessageBoard decides how it ends.
        if (error == Error.None)
            ConnectToServer(true);
        else if (error == Error.InvalidPassword)
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.AuthorizationDataChanged, 0, 0, OnMessageBoard);
        else
            ConnectionFailed();
    }

    private void OnGetProgress(bool isSuccess, CurrentSeasonParsingItem result)
    {
        // The time-shift manager is told the outcome before the failure check, so it hears of
        // failures too.
        if (EnumHelpers.IsMPTimeShiftMode(GameState))
        {
            SingletonGameObject<TimeShiftManager>.Instance.UpdateGameMode(TSMode, isSuccess);
        }

        if (!isSuccess)
        {
            ConnectionFailed();
            return;
        }

        if (EnumHelpers.IsMPTimeShiftMode(GameState))
        {
            // A time-shift mode that is neither survival nor glory stores nothing here.
            if (EnumHelpers.IsSurvival(TSMode))
                SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().ProgressOnline.SetSurvival(result);
            else if (EnumHelpers.IsGlory(TSMode))
                SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().ProgressOnline.SetGlory(result);
        }
        else if (EnumHelpers.IsMPRealTimeMode(GameState))
        {
            SingletonGameObject<Profile>.Instance.GetRealTimeSettings().Progress.SetProgress(RTMode, result);
        }

        OnlineSettings online = SingletonGameObject<Profile>.Instance.GetOnlineSetting();
        // The lambda carries the season result through the hall of fame request to the success
        // event.
        AOF.GetProgress(online.PlayerId, online.PlayerToken, (err, res) => OnGetHallOfFameProgress(err, res, result));
    }

    private void OnGetHallOfFameProgress(Error err, HallOfFameParsingItem res, CurrentSeasonParsingItem result)
    {
        if (err != Error.None)
        {
            ConnectionFailed();
            return;
        }
        SingletonGameObject<Profile>.Instance.GetOnlineSetting().GetHallOfFame().SetHallOfFameProgress(res, false);
        ConnectionSuccess(result);
    }

    private void OnMessageBoard(MessageBoardManager.Messages msgType, MessageBoardManager.MessageBoardState msgRes)
    {
        switch(msgType)
        {
            case MessageBoardManager.Messages.TimeshiftOldProtocolVersion:
                // The run already failed when this message was shown, so OK only opens the store
                // page.
                if (msgRes.IsOk())
                    StoreManager.OpenAppStorePage();
                break;
            case MessageBoardManager.Messages.AuthorizationDataChanged:
                // OK ends the run without raising any event and opens the account options; any
                // other response fails it after 0.1 seconds.
                if (msgRes.IsOk())
                {
                    SingletonGameObject<WaitingManager>.Instance.SetActive(false);
                    m_isFinish = true;
                    FrontendManager.Instance().ForceSwitchPanel(FrontendManager.Panels.Options);
                    FrontendManager.Instance().GetOptionsMenu().ShowAccountMenu();
                }
                else
                    SingletonGameObject<SceneHelper>.Instance.ScheduleAction(ConnectionFailed, 0.1f, SceneHelper.ActionType.Simple);
                break;
            default:
                Assert.Throw("Message " + msgType + " is impossible here! check this.");
                break;
        }
    }

    /// <summary>
    /// m_isFinish is set before the event, so a handler may start a new run right away.
    /// </summary>
    private void ConnectionFailed()
    {
        if (SingletonGameObject<WaitingManager>.Instance.IsActive())
            SingletonGameObject<WaitingManager>.Instance.SetActive(false);

        m_isFinish = true;
        EventConnectionFailed.SafeInvoke();
    }
    private void ConnectionSuccess(CurrentSeasonParsingItem res)
    {
        SingletonGameObject<WaitingManager>.Instance.SetActive(false);
        m_isFinish = true;
        EventConnectionSuccess.SafeInvoke(res);
    }
}
