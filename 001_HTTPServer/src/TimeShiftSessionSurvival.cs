/*
 * Runs a Survival time-shift match: it wires the scenario's wave actions and the player's triumph
 * event to its own handlers, tracks the current wave, and re-raises wave changes through its
 * public events for the timeline collector and controller. OnGameBegin subscribes and must run
 * before OnGameEnd, which unsubscribes and, on a win, records the score offline in the profile or
 * sends it online with the packed player timeline. A failed online send leads either to a relogin
 * prompt, through Android alerts or the message board, or to a connection-error dialog whose retry
 * sends the same result again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using HTTPServer;
using UnityEngine;

[Serializable]
public class TimeShiftSessionSurvival : TimeShiftSessionBase
{
    public Action<CharacterHuman.ArmingType, StartWavesAction> EventStartGame;
    public Action<int, CharacterHuman.ArmingType, StartWavesAction> EventNextWave;
    public Action<int, CharacterHuman.ArmingType, StartWavesAction> EventWaveEnded;

    public int CurCheckPoint { get; set; }
    public int CurWaveNumber { get; private set; }

    public CharacterHuman.ArmingType CurWaveType { get; private set; }

    [SerializeField] private float m_triumphRepairPerPoint = 0.02f;

    private List<StartWavesAction> m_waveActions = new List<StartWavesAction>();

    public TimeShiftSessionSurvival() : base(TimeShiftManager.GameMode.Survival)
    {
        // Checkpoint and wave stay at -1 until set; OnGameBegin puts the wave at 0, so the first
        // OnNextWave makes it 1.
        CurCheckPoint = -1;
        CurWaveNumber = -1;
        CurWaveType = CharacterHuman.ArmingType.Number;

        // The list stays null until OnGameBegin fills it, and OnGameEnd iterates it, so OnGameEnd
        // must not run first.
        m_waveActions = null;

        // The collector records the player's run, while the controller replays the opponent's
        // recorded run.
        PlayerTimeLine = new TimeShiftTimeLineCollectorSurvival();
        OpponentTimeLine = new TimeShiftTimeLineControllerSurvival();
    }

    public override string GetCurSceneName()
    {
        // Scenes are laid out four per level type and indexed by checkpoint: level type 2 at
        // checkpoint 1 gives index 9. CurCheckPoint must already be set, since -1 gives an index
        // below the level's range.
        int id = (int)LevelType * 4 + CurCheckPoint;

        return m_scenes[id];
    }

    #region Listeners' handlers

    public override void OnGameBegin(GameOptions options, TimeShiftOpponent opp)
    {
        base.OnGameBegin(options, opp);


        // Every StartWavesAction in the scenario is subscribed, so any of them can drive the wave
        // events; OnGameEnd removes the same handlers through this list.
        m_waveActions = ScenarioManager.Instance.Incidents.GetActions<StartWavesAction>();

        foreach (StartWavesAction wave in m_waveActions)
        {
            wave.EventStartGame += OnStartGame;
            wave.EventNextWave += OnNextWave;
            wave.EventWaveEnded += OnWaveEnded;
        }

        CurWaveNumber = 0;
        CharacterManager.Instance.GetPlayer().EventTriumph += OnTriumph;
    }

    public override void OnGameEnd(GameEndOptions options)
    {
        base.OnGameEnd(options);

        foreach (StartWavesAction wave in m_waveActions)
        {
            wave.EventStartGame -= OnStartGame;
            wave.EventNextWave -= OnNextWave;
            wave.EventWaveEnded -= OnWaveEnded;
        }

        m_waveActions = null;

        // Only a win records a score; otherwise the method just drops its subscriptions.
        if (options.IsVictory())
        {
            if(SingletonGameObject<TimeShiftManager>.Instance.IsStartedAsOnline())
            {
                Hashtable scoreObj = new Hashtable();
                scoreObj.Add("score", PlayerTimeLine.CurScore);
                Multiplayer.SendMultiplayerResult(
                    SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId,
                    SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerToken,
                    (int)GameMode,
                    GameManager.State.MPTimeShiftMode,
                    LevelType,
                    CurCheckPoint,
                    scoreObj,
                    PlayerTimeLine.PackTimeLine(),
                    SingletonGameObject<GameManager>.Instance.GetCurrentSession().GetStatistics().GetMultiplayerStatistic(PlayerTimeLine.CurScore),
                    OnSendSurvivalResult
                );
                // The waiting overlay stays on until the reply path or a relogin step turns it
                // off.
                SingletonGameObject<WaitingManager>.Instance.SetActive(true);
                // The local best for this checkpoint is updated at once, without waiting for the
                // server's answer.
                TimeShiftProgress.LevelSurvivalProgress levelProgress = SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().GetSurvivalProgress(false, LevelType);
                levelProgress.UpdateCheckPointBestScore(CurCheckPoint, PlayerTimeLine.CurScore);
            }
            else
            {
                // EventNewBestScore is raised only when AddNewScore returns true.
                if(SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().ProgressOffline.AddNewScore(LevelType, CurCheckPoint, PlayerTimeLine.CurScore))
                {
                    EventNewBestScore.SafeInvoke(PlayerTimeLine.CurScore);
                }
            }
        }

        CharacterManager.Instance.GetPlayer().EventTriumph -= OnTriumph;
    }

    /// <summary>
    /// Runs for any button of the invalid-token alert: it swaps itself for OnReloginE and asks
    /// about logging in again. The yes label is padded with a space on both sides and the no label
    /// only in front, which is how OnReloginE tells them apart.
    /// </summary>
    private void OnAskReloginE(string btn)
    {
        string yesBtn = " " + "btn_ok".Translate() + " ";
        string noBtn = " " + "btn_cancel".Translate();

        EtceteraAndroidManager.alertButtonClickedEvent -= OnAskReloginE;
        EtceteraAndroidManager.alertButtonClickedEvent += OnReloginE;

        EtceteraAndroid.showAlert("timeshift_need_relogin".Translate(), string.Empty, yesBtn, noBtn);
    }

    /// <summary>
    /// Message-board counterpart of OnAskReloginE: once the invalid-token message is confirmed, it
    /// opens the relogin message with OnReloginMB as its callback.
    /// </summary>
    private void OnAskReloginMB(MessageBoardManager.Messages msg, MessageBoardManager.MessageBoardState state)
    {
        if (msg == MessageBoardManager.Messages.TimeshiftInvalidToken && state == MessageBoardManager.MessageBoardState.YesOpened)
        {
            SingletonGameObject<MessageBoardManager>.Instance.Draw(true);
            SingletonGameObject<MessageBoardManager>.Instance.Tick();
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.TimeshiftNeedRelogin, OnReloginMB);
        }
    }

    private void OnReloginE(string btn)
    {
        EtceteraAndroidManager.alertButtonClickedEvent -= OnReloginE;

        // yesBtn has spaces on both ends and noBtn only at the start, so only the yes button
        // passes this test.
        if (btn.StartsWith(" ") && btn.EndsWith(" "))
        {
            SingletonGameObject<Profile>.Instance.GetOnlineSetting().Login(OnLogined);
        }
        else
        {
            // Declining ends the flow, so the overlay switched on in OnGameEnd is hidden here.
            SingletonGameObject<WaitingManager>.Instance.SetActive(false);
        }
    }

    private void OnReloginMB(MessageBoardManager.Messages msg, MessageBoardManager.MessageBoardState state)
    {
        // The overlay is hidden for any answer and shown again only when a login starts.
        SingletonGameObject<WaitingManager>.Instance.SetActive(false);
        if (msg == MessageBoardManager.Messages.TimeshiftNeedRelogin && state == MessageBoardManager.MessageBoardState.YesOpened)
        {
            SingletonGameObject<Profile>.Instance.GetOnlineSetting().Login(OnLogined);
            SingletonGameObject<WaitingManager>.Instance.SetActive(true);
        }
    }

    private void OnLogined(HTTPServer.Error error)
    {
        SingletonGameObject<TimeShiftManager>.Instance.UpdateGameMode(GameMode, Error.None == error);
        SingletonGameObject<WaitingManager>.Instance.SetActive(false);
        if (error != Error.None)
        {
            // The retry action logs in again with this same callback, so each retry's result comes
            // back here.
            SingletonGameObject<ConnectionErrorManager>.Instance.ShowConnectionError(
                () =>
                {
                    SingletonGameObject<Profile>.Instance.GetOnlineSetting().Login(OnLogined);
                    SingletonGameObject<WaitingManager>.Instance.SetActive(true);
                }, null, true);
        }
    }

    private void OnStartGame(CharacterHuman.ArmingType waveType, StartWavesAction curWave)
    {
        // The wave number is left unchanged here; only OnNextWave advances it.
        CurWaveType = waveType;
        CurWaveAction = curWave;

        EventStartGame.SafeInvoke(CurWaveType, CurWaveAction);
    }

    private void OnNextWave(CharacterHuman.ArmingType waveType, StartWavesAction curWave)
    {
        // Incremented before the event, so listeners get the new number.
        CurWaveNumber++;
        CurWaveType = waveType;
        CurWaveAction = curWave;

        EventNextWave.SafeInvoke(CurWaveNumber, CurWaveType, CurWaveAction);
    }

    private void OnWaveEnded(CharacterHuman.ArmingType nextWaveType, StartWavesAction curWave)
    {
        // Passes the stored CurWaveAction rather than the curWave argument, along with the coming
        // wave's type.
        EventWaveEnded.SafeInvoke(CurWaveNumber, nextWaveType, CurWaveAction);
    }

    private void OnSendSurvivalResult(Error error, Hashtable statistic, bool isNewBestScore)
    {
        // InvalidCheckpoint is handled like success: the best-score event and the progress request
        // still run.
        if (Error.None == error || Error.InvalidCheckpoint == error)
        {
            if (isNewBestScore)
            {
                EventNewBestScore.SafeInvoke(PlayerTimeLine.CurScore);
            }
            AOF.GetProgress(
                SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId,
                SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerToken,
                OnGetHallOfFameProgress
            );
        }
        else if (Error.InvalidToken == error)
        {
            // The mode is marked unavailable and the waiting overlay is left on; the relogin
            // handlers hide it later.
            SingletonGameObject<TimeShiftManager>.Instance.UpdateGameMode(GameMode, false);
            string yesBtn = " " + "btn_ok".Translate() + " ";

            EtceteraAndroidManager.alertButtonClickedEvent += OnAskReloginE;
            EtceteraAndroid.showAlert("timeshift_invalid_token".Translate(), string.Empty, yesBtn);
        }
        else
        {
            SingletonGameObject<TimeShiftManager>.Instance.UpdateGameMode(GameMode, false);
            SingletonGameObject<WaitingManager>.Instance.SetActive(false);
            // Retry re-sends the same score and packed timeline with the statistic table given to
            // this callback and routes the reply back here; cancel only hides the overlay.
            SingletonGameObject<ConnectionErrorManager>.Instance.ShowConnectionError(
                () =>
                {
                    SingletonGameObject<WaitingManager>.Instance.SetActive(true);

                    Hashtable scoreObj = new Hashtable();
                    scoreObj.Add("score", PlayerTimeLine.CurScore);
                    Multiplayer.SendMultiplayerResult(
                        SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId,
                        SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerToken,
                        (int)GameMode,
                        GameManager.State.MPTimeShiftMode,
                        LevelType,
                        CurCheckPoint,
                        scoreObj,
                        PlayerTimeLine.PackTimeLine(),
                        statistic,
                        OnSendSurvivalResult
                    );
                },
                () =>
                {
                    SingletonGameObject<WaitingManager>.Instance.SetActive(false);
                },
                false);
        }
    }

    private void OnTriumph(bool firstLevel, bool secondLevel, int points)
    {
        List<Cutter> cutters = CutterManager.Instance.GetCutters();

        foreach (Cutter cutter in cutters)
        {
            // Each cutter regains a share of its own maximum per triumph point, doubled at the
            // second level: maximum 100, 5 points, second level gives 100 × 0.02 × 5 × 2 = 20.
            cutter.IncreaseDurability(cutter.GetMaxDurability() * m_triumphRepairPerPoint * points * (secondLevel ? 2 : 1));
        }
    }

    #endregion

}
