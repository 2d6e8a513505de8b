/*
 * Runs one Glory-mode time-shift match. The constructor points the player timeline at a serialized
 * collector and the opponent timeline at a controller. OnGameBegin picks the scenario's wave
 * action and shown timer, and Tick holds everything back until that timer starts. On a victory,
 * OnGameEnd either posts the score and packed timeline to the server, with the waiting screen up
 * until OnSendGloryResult answers, or stores the score in offline progress. Failed sends branch on
 * the error: an invalid token starts a chain of Android alerts that ends in a new login, and other
 * errors offer a retry that resends the result.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TimeShiftSessionGlory : TimeShiftSessionBase
{
    /// <summary>
    /// Backs PlayerTimeLine, so the recorded player timeline is this serialized instance.
    /// </summary>
    [SerializeField]
    private TimeShiftTimeLineCollectorGlory m_timeLineCollector = new TimeShiftTimeLineCollectorGlory();
    [SerializeField]
    private TimeShiftTimeLineCollectorGlory m_timeLineCollectorFree = new TimeShiftTimeLineCollectorGlory();

    /// <summary>
    /// The shown timer chosen in OnGameBegin. While it is set and not started, Tick does nothing;
    /// while it is null, Tick is not held back.
    /// </summary>
    private TimerEvent m_timer;

    public TimeShiftSessionGlory():
        base(TimeShiftManager.GameMode.Glory)
    {
        // The casts to TimeShiftTimeLineCollectorGlory in OnGameBegin and OnGameEnd depend on this
        // assignment.
        PlayerTimeLine = m_timeLineCollector;
        // OnGameBegin casts this back to the controller type to set its frequency from the timer.
        OpponentTimeLine = new TimeShiftTimeLineControllerGlory();
    }

    public override string GetCurSceneName()
    {
        // LevelType is used directly as an index, so it must fall inside m_scenes or the lookup
        // throws.
        int levelType = (int)LevelType;
        return m_scenes[levelType];
    }

    public override void OnGameBegin(GameOptions options, TimeShiftOpponent opp)
    {
        // The listeners added here are removed again in OnGameEnd after the base call.
        base.OnGameBegin(options, opp);
        (PlayerTimeLine as TimeShiftTimeLineCollectorGlory).AddListeners();

        // Resetting first means a scenario with no StartWavesAction leaves CurWaveAction null.
        // With three actions, the loop leaves the third one.
        CurWaveAction = null;
        List<StartWavesAction> waveActions = SingletonManual<ScenarioManager>.Instance.Incidents.GetActions<StartWavesAction>();
        foreach (StartWavesAction action in waveActions)
        {
            CurWaveAction = action;
        }

        var timerActions = SingletonManual<ScenarioManager>.Instance.Incidents.GetActions<StartTimerAction>();
        float timerInterval = 0f;
        // Cleared so that a timer from an earlier match cannot gate this match's Tick.
        m_timer = null;
        // Only a timer with NeedShow is taken, the last one wins. If none qualifies, m_timer
        // stays null and the opponent frequency is left as it is.
        foreach (StartTimerAction action in timerActions)
        {
            if (action.m_timer.NeedShow)
            {
                m_timer = action.m_timer;
            }
        }
        if (m_timer != null)
        {
            // The opponent frequency takes the timer's Interval unchanged. For example, an
            // Interval of 30 leads to SetFrequency(30).
            timerInterval = m_timer.Interval;
            (OpponentTimeLine as TimeShiftTimeLineControllerGlory).SetFrequency(timerInterval);
        }
    }

    public override void OnGameEnd(GameEndOptions options)
    {
        base.OnGameEnd(options);
        (PlayerTimeLine as TimeShiftTimeLineCollectorGlory).RemoveListeners();

        // Only a victory submits or records anything. A defeat ends after the listeners are
        // removed.
        if (options.IsVictory())
        {
            if (SingletonGameObject<TimeShiftManager>.Instance.IsStartedAsOnline())
            {
                // The server receives the score a second time, under the key "score", in this
                // custom table.
                Hashtable custom = new Hashtable();
                custom.Add("score", PlayerTimeLine.CurScore);

                // The reply arrives in OnSendGloryResult. That handler can loop back here through
                // its retry path.
                HTTPServer.Multiplayer.SendMultiplayerResult(
                    SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId,
                    SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerToken,
                    (int)GameMode,
                    GameManager.State.MPTimeShiftMode,
                    LevelType,
                    0,
                    custom,
                    PlayerTimeLine.PackTimeLine(),
                    SingletonGameObject<GameManager>.Instance.GetCurrentSession().GetStatistics().GetMultiplayerStatistic(PlayerTimeLine.CurScore),
                    OnSendGloryResult);
                
                // The waiting screen stays up until a reply handler or the relogin chain turns it
                // off.
                SingletonGameObject<WaitingManager>.Instance.SetActive(true);

                // The local online best score is updated at once, without waiting for the server
                // to accept the result.
                TimeShiftProgress.LevelProgress progress = SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().GetGloryProgress(false, LevelType);
                progress.UpdateBestScore(PlayerTimeLine.CurScore);
            }
            else
            {
                bool updatedScore = SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().ProgressOffline.AddNewScore(LevelType, PlayerTimeLine.CurScore);
                // The new-best event fires only when AddNewScore reports that the stored score
                // changed.
                if (updatedScore)
                {
                    EventNewBestScore.SafeInvoke(PlayerTimeLine.CurScore);
                }
            }
        }
    }

    public override void Tick(float delta)
    {
        // Nothing advances, including the base session, until the shown timer has started, so both
        // timelines begin at the same moment. Without a shown timer they advance at once.
        if (m_timer == null || m_timer.Started)
        {
            // The base session ticks before the timelines, all with the same delta.
            base.Tick(delta);
            PlayerTimeLine.Tick(delta);
            OpponentTimeLine.Tick(delta);
        }
    }


    #region Login

    /// <summary>
    /// Handles the button of the invalid-token alert. It swaps its own subscription for OnReloginE
    /// before showing the second alert, so the next click reaches only OnReloginE. The OK label has
    /// a space on both sides and the cancel label only a leading one; OnReloginE uses that
    /// difference to tell them apart.
    /// </summary>
    void OnAskReloginE(string btn)
    {
        string okBtn = " " + "btn_ok".Translate() + " ";
        string cancelBtn = " " + "btn_cancel".Translate();

        EtceteraAndroidManager.alertButtonClickedEvent -= OnAskReloginE;
        EtceteraAndroidManager.alertButtonClickedEvent += OnReloginE;
        EtceteraAndroid.showAlert("timeshift_need_relogin".Translate(), string.Empty, okBtn, cancelBtn);
    }

    /// <summary>
    /// The message-board form of the same step. It reacts only when the invalid-token message is
    /// confirmed with left OK, then redraws the board and shows the need-relogin message, which
    /// reports to OnReloginMB.
    /// </summary>
    void OnAskReloginMB(MessageBoardManager.Messages msg, MessageBoardManager.MessageBoardState state)
    {
        if (msg == MessageBoardManager.Messages.TimeshiftInvalidToken &&
            state == MessageBoardManager.MessageBoardState.LeftOk)
        {
            SingletonGameObject<MessageBoardManager>.Instance.Draw(true);
            SingletonGameObject<MessageBoardManager>.Instance.Tick();
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.TimeshiftNeedRelogin, 0 , 0, OnReloginMB);
        }
    }

    void OnReloginE(string btn)
    {
        EtceteraAndroidManager.alertButtonClickedEvent -= OnReloginE;

        // " OK " starts and ends with a space, so it starts a login. " Cancel" has no trailing
        // space, so it falls through and hides the waiting screen.
        if (btn.StartsWith(" ") && btn.EndsWith(" "))
        {
            SingletonGameObject<Profile>.Instance.GetOnlineSetting().Login(OnLogined);
        }
        else
        {
            SingletonGameObject<WaitingManager>.Instance.SetActive(false);
        }
    }

    /// <summary>
    /// The waiting screen is hidden first and shown again only when a login is actually started.
    /// </summary>
    void OnReloginMB(MessageBoardManager.Messages msg, MessageBoardManager.MessageBoardState state)
    {
        SingletonGameObject<WaitingManager>.Instance.SetActive(false);
        if (msg == MessageBoardManager.Messages.TimeshiftNeedRelogin &&
            state == MessageBoardManager.MessageBoardState.LeftOk)
        {
            SingletonGameObject<Profile>.Instance.GetOnlineSetting().Login(OnLogined);
            SingletonGameObject<WaitingManager>.Instance.SetActive(true);
        }
    }

    /// <summary>
    /// The game mode is updated with the success flag whether or not the login worked. On failure,
    /// the retry shows the waiting screen and calls Login with this same callback, so repeated
    /// failures keep coming back here.
    /// </summary>
    void OnLogined(HTTPServer.Error error)
    {
        SingletonGameObject<TimeShiftManager>.Instance.UpdateGameMode(GameMode, HTTPServer.Error.None == error);
        SingletonGameObject<WaitingManager>.Instance.SetActive(false);
        if (error != HTTPServer.Error.None)
        {
            SingletonGameObject<ConnectionErrorManager>.Instance.ShowConnectionError(
                () =>
                {
                    SingletonGameObject<WaitingManager>.Instance.SetActive(true);
                    SingletonGameObject<Profile>.Instance.GetOnlineSetting().Login(OnLogined);
                },
                null,
                true);
        }
    }

    /// <summary>
    /// Updates only the game mode, with no waiting screen or error dialog.
    /// </summary>
    void OnLoginedInGame(HTTPServer.Error error)
    {
        SingletonGameObject<TimeShiftManager>.Instance.UpdateGameMode(GameMode, HTTPServer.Error.None == error);
    }

    #endregion


    #region Response on sending game results


    void OnSendGloryResult(HTTPServer.Error error, Hashtable statistic, bool isNewBestScore)
    {
        if (error == HTTPServer.Error.None)
        {
            // The best-score flag comes from the server reply, not from local progress.
            if (isNewBestScore)
            {
                EventNewBestScore.SafeInvoke(PlayerTimeLine.CurScore);
            }

            // Success chains straight into a hall-of-fame progress request, and the waiting screen
            // is not hidden here.
            HTTPServer.AOF.GetProgress(SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId,
                                       SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerToken,
                                       OnGetHallOfFameProgress);
        }
        else if (error == HTTPServer.Error.InvalidToken)
        {
            // The game mode is marked failed and the waiting screen is left up. OnAskReloginE and
            // the steps after it decide when it closes.
            SingletonGameObject<TimeShiftManager>.Instance.UpdateGameMode(GameMode, false);

            string okBtn = " " + "btn_ok".Translate() + " ";
            EtceteraAndroidManager.alertButtonClickedEvent += OnAskReloginE;
            EtceteraAndroid.showAlert("timeshift_invalid_token".Translate(), string.Empty, okBtn);
        }
        else
        {
            SingletonGameObject<WaitingManager>.Instance.SetActive(false);
            SingletonGameObject<TimeShiftManager>.Instance.UpdateGameMode(GameMode, false);
            SingletonGameObject<ConnectionErrorManager>.Instance.ShowConnectionError(
                () => 
                {
                    SingletonGameObject<WaitingManager>.Instance.SetActive(true);
                    Hashtable custom = new Hashtable();
                    custom.Add("score", PlayerTimeLine.CurScore);
                    
                    // The retry sends the statistic table received in this callback, not the
                    // session statistics computed in OnGameEnd.
                    HTTPServer.Multiplayer.SendMultiplayerResult(
                        SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId,
                        SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerToken,
                        (int)GameMode,
                        GameManager.State.MPTimeShiftMode,
                        LevelType,
                        0,
                        custom,
                        PlayerTimeLine.PackTimeLine(),
                        statistic,
                        OnSendGloryResult);
                },
                // Cancel: hide the waiting screen
                () => 
                {
                    SingletonGameObject<WaitingManager>.Instance.SetActive(false);
                },
                false
            );
        }
    }
    /// <summary>
    /// The lite-result counterpart. On success it marks the free progress as sent and then fetches
    /// the lite leaderboard, whose reply goes to OnGetLiteLeaderboard.
    /// </summary>
    void OnSendedLiteResults(HTTPServer.Error error)
    {
        if (error == HTTPServer.Error.None)
        {
            SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().FreeProgressSended = true;

            HTTPServer.Multiplayer.GetLiteLeaderBoard(
                SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId,
                SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerToken, -1,
                OnGetLiteLeaderboard);
        }
        else if (error == HTTPServer.Error.InvalidToken)
        {
            // Unlike the Glory handler, the waiting screen is hidden here and the free result
            // screen is switched to offline before the relogin alert appears.
            SingletonGameObject<WaitingManager>.Instance.SetActive(false);
            SingletonManual<HudManager>.Instance.TimeShiftResultSceenFree.SetOnlineMode(false);
            SingletonGameObject<TimeShiftManager>.Instance.UpdateGameMode(GameMode, false);

            string okBtn = " " + "btn_ok".Translate() + " ";
            EtceteraAndroidManager.alertButtonClickedEvent += OnAskReloginE;
            EtceteraAndroid.showAlert("timeshift_invalid_token".Translate(), string.Empty, okBtn);
        }
        else
        {
            SingletonGameObject<WaitingManager>.Instance.SetActive(false);
            SingletonGameObject<TimeShiftManager>.Instance.UpdateGameMode(GameMode, false);
            
            SingletonGameObject<ConnectionErrorManager>.Instance.ShowConnectionError(
                () => 
                {
                    SingletonGameObject<WaitingManager>.Instance.SetActive(true);
                    // The retry resends the current score together with the stored
                    // ProgressTimeLine from the time-shift settings.
                    HTTPServer.Multiplayer.SendLiteResult(
                        SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId,
                        SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerToken,
                        PlayerTimeLine.CurScore,
                        SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().ProgressTimeLine,
                        OnSendedLiteResults
                        );
                },
                // Cancel: hide the waiting screen
                () =>
                {
                    // Cancelling also leaves the free result screen offline, matching the
                    // invalid-token branch.
                    SingletonManual<HudManager>.Instance.TimeShiftResultSceenFree.SetOnlineMode(false);
                    SingletonGameObject<WaitingManager>.Instance.SetActive(false);
                },
                false
            );
        }
    }
    /// <summary>
    /// The waiting screen is hidden on both outcomes. Leaderboard items are filled in only when the
    /// request succeeded, and a failure just switches the screen to offline.
    /// </summary>
    void OnGetLiteLeaderboard(HTTPServer.Error error, LeaderBoardLiteParsingItem leaderBoard)
    {
        SingletonGameObject<WaitingManager>.Instance.SetActive(false);
        if (error != HTTPServer.Error.None)
        {
            SingletonManual<HudManager>.Instance.TimeShiftResultSceenFree.SetOnlineMode(false);
        }
        else
        {
            SingletonManual<HudManager>.Instance.TimeShiftResultSceenFree.SetOnlineMode(true);
            SingletonManual<HudManager>.Instance.TimeShiftResultSceenFree.SetItems(leaderBoard);
        }
    }
    #endregion
}
