/*
 * Coordinates a time-shift match in one of two modes by choosing the matching session object,
 * finding an opponent and passing game lifecycle events on to that session. UpdateGameMode picks
 * the session, calls its Init and subscribes to level load/unload and game begin/end events;
 * ResetGameMode undoes each of these steps, so the two must be called in pairs. Opponents come
 * from the HTTP server when the mode was started online, and from the offline database when
 * playing offline or when the server request fails. The opponent search runs again on each level
 * unload while the game stays in the time-shift state, unless the last game end was flagged as a
 * restart. Update ticks the active session every frame while it is started and not paused.
 */
using UnityEngine;

public class TimeShiftManager : SingletonGameObject<TimeShiftManager>
{
    /// <summary>
    /// Number is the count of real modes and also serves as the "no mode selected" value that
    /// m_gameMode starts with and returns to on reset.
    /// </summary>
    public enum GameMode
    {
        Survival,
        Glory,
        Number
    }

    [SerializeField]
    TimeShiftSessionSurvival m_sessionSurvival;

    [SerializeField]
    TimeShiftSessionGlory m_sessionGlory;	

    /// <summary>
    /// Set on every UpdateGameMode call, even when the mode is unchanged; FindOpponent reads it to
    /// decide whether the server is asked.
    /// </summary>
    bool m_startedAsOnline = false;
    /// <summary>
    /// True between a game end marked as a restart and the next level load; it stops OnLevelUnload
    /// from searching again, so a restarted game keeps the current opponent.
    /// </summary>
    bool m_restarting = false;

    /// <summary>
    /// Seconds a dropped weapon may lie unowned before a session may destroy it; copied into each
    /// drop's timer when the drop is recorded.
    /// </summary>
    [SerializeField]
    float m_weponDestroingTimer = 5.0f; //in seconds

    public TimeShiftSessionBase CurSession {get; private set;}

    GameMode m_gameMode = GameMode.Number;
    public TimeShiftOfflineDB OfflineDB{get{return m_offlineDB;}}
    TimeShiftOfflineDB m_offlineDB = new TimeShiftOfflineDB();
    public TimeShiftOpponent Opponent{get; private set;}

    /// <summary>
    /// Opponent is created once here and reused; later searches only re-Init it.
    /// </summary>
    public TimeShiftManager()
    {
        Opponent = new TimeShiftOpponent();
    }

    /// <summary>
    /// Compiled in only when DEBUG_TIME_SHIFT_MANAGER is defined; otherwise calls to it are removed
    /// together with the evaluation of their arguments.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG_TIME_SHIFT_MANAGER")]
    void Log(string msg)
    {
    }

    protected override void Init()
    {
        base.Init();
        m_offlineDB.Init();
    } 
        
    protected override void DeInit()
    {
        base.DeInit();
        m_offlineDB.DeInit();
    }

    /// <summary>
    /// An online search is asynchronous and finishes in OnFindOpponent, while an offline search
    /// fills Opponent at once. The level type sent comes from the session of the current mode, the
    /// checkpoint always from the survival session.
    /// </summary>
    public void FindOpponent()
    {
        if(IsStartedAsOnline())
        {
            OnlineSettings onlineSettings = SingletonGameObject<Profile>.Instance.GetOnlineSetting();
            HTTPServer.TimeShift.FindOpponent(onlineSettings.PlayerId, onlineSettings.PlayerToken, m_gameMode, EnumHelpers.IsGlory(m_gameMode) ? m_sessionGlory.LevelType : m_sessionSurvival.LevelType, m_sessionSurvival.CurCheckPoint, OnFindOpponent);                            
        }
        else
            FindOpponentOffline();        
    }

    /// <summary>
    /// Asks the offline database for an opponent measured against the player's own best score: per
    /// checkpoint in survival, overall in glory. With neither mode set, Opponent is left unchanged.
    /// </summary>
    private void FindOpponentOffline()
    {
        int scoreToBeat = 0;
        if(EnumHelpers.IsSurvival(m_gameMode))
        {
            scoreToBeat = SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().GetSurvivalProgress(false, m_sessionSurvival.LevelType).GetCheckPointBestScore(m_sessionSurvival.CurCheckPoint);
            TimeShiftOfflineDB.OpponentInfo opp = m_offlineDB.FindOpponent(m_gameMode, m_sessionSurvival.LevelType, m_sessionSurvival.CurCheckPoint, scoreToBeat);
            Opponent.Init(opp); 
        }
        else if(EnumHelpers.IsGlory(m_gameMode))
        {
            scoreToBeat = SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().GetGloryProgress(false, m_sessionGlory.LevelType).BestScore;
            TimeShiftOfflineDB.OpponentInfo opp = m_offlineDB.FindOpponent(m_gameMode, m_sessionGlory.LevelType, m_sessionSurvival.CurCheckPoint, scoreToBeat);
            Opponent.Init(opp); 
        }
    }

    public float GetWeaponDestroingTimer()
    {
        return m_weponDestroingTimer;
    }

    public GameMode GetGameMode()
    {
        return m_gameMode;
    }

    public TimeShiftSessionGlory GetSessionGlory()
    {
        return m_sessionGlory;
    }

    public TimeShiftSessionSurvival GetSessionSurvival()
    {
        return m_sessionSurvival;
    }

    public bool IsStartedAsOnline()
    {
        return m_startedAsOnline;
    }

    /// <summary>
    /// A failed server search falls back to the offline database search instead of leaving Opponent
    /// unset.
    /// </summary>
    private void OnFindOpponent(bool isSuccess, TimeShiftOfflineDB.OpponentInfo opp)
    {
        if(!isSuccess)
        {
            FindOpponentOffline();
            return;
        }

        Opponent.Init(opp);    
    }

    private void OnGameBegin(GameOptions options)
    {
        CurSession.OnGameBegin(options, Opponent);        
    }

    /// <summary>
    /// The restart flag is stored after the session has handled the end, and the next level unload
    /// reads it.
    /// </summary>
    private void OnGameEnd(GameEndOptions options)
    {
        CurSession.OnGameEnd(options);
        m_restarting = options.IsRestart();
    }

    private void OnLevelLoad(string levelName)
    {
        m_restarting = false;
    }

    /// <summary>
    /// Leaving the time-shift state drops the opponent, so StreamingRequiresPause returns true
    /// until a new one is set.
    /// </summary>
    private void OnLevelUnload()
    {
        GameManager.State state = SingletonGameObject<GameManager>.Instance.GetState();
        if (state == GameManager.State.MPTimeShiftMode)
        {        
            if(!m_restarting)
            {
                FindOpponent();
            }
        }
        else
        {
            Opponent.DeInit();        
        }
    }

    /// <summary>
    /// True while no valid opponent is loaded, for example while an online search has not answered
    /// yet.
    /// </summary>
    public bool StreamingRequiresPause()
    {
        return !Opponent.IsValid;
    }

    /// <summary>
    /// Expects an active session, since CurSession.DeInit is called without a null check. Each
    /// unsubscription matches one subscription made in UpdateGameMode.
    /// </summary>
    public void ResetGameMode()
    {        
        CurSession.DeInit();
        CurSession = null;
        m_gameMode = GameMode.Number;
        SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().ResetBoosters();
        SingletonGameObject<LoadingScreen>.Instance.EventLevelUnload -= OnLevelUnload;
        SingletonGameObject<LoadingScreen>.Instance.EventLevelLoad -= OnLevelLoad;
        SingletonGameObject<GameManager>.Instance.EventGameBegin -= OnGameBegin;
        SingletonGameObject<GameManager>.Instance.EventGameEnded -= OnGameEnd;
    }
        
    /// <summary>
    /// Passing the same mode again only refreshes the online flag, so handlers are never subscribed
    /// twice. Switching from, say, Survival to Glory first runs ResetGameMode, then selects and
    /// inits the Glory session and subscribes again.
    /// </summary>
    public void UpdateGameMode(GameMode gameMode, bool asOnline)
    {
        m_startedAsOnline = asOnline;
        if(m_gameMode == gameMode)
            return;
        
        if(!EnumHelpers.IsNumber(m_gameMode))
        {
            ResetGameMode();
        }
        
        m_gameMode = gameMode;     

        switch(m_gameMode)
        {
            case GameMode.Survival:
                CurSession = m_sessionSurvival;
                break;
            case GameMode.Glory:
                CurSession = m_sessionGlory;
                break;
            default:
                // Number, the "no mode" value, is not a playable mode.
                Assert.Throw("Unknown TimeShieft.Mode " + m_gameMode);
                break;
        }

        CurSession.Init();

        SingletonGameObject<LoadingScreen>.Instance.EventLevelUnload += OnLevelUnload;
        SingletonGameObject<LoadingScreen>.Instance.EventLevelLoad += OnLevelLoad;
        SingletonGameObject<GameManager>.Instance.EventGameBegin += OnGameBegin;
        SingletonGameObject<GameManager>.Instance.EventGameEnded += OnGameEnd;
    }

    void Update()
    {
        // Skipped while paused, so session timers such as dropped-weapon countdowns do not advance
        // during a pause.
        if(CurSession != null && CurSession.IsStarted && !SingletonManual<PauseManager>.Instance.IsPause())
        {
            CurSession.Tick(Time.deltaTime);
        }
    }
}
