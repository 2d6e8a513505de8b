/*
 * Holds one game's statistics and the listener containers, builds the statistic sessions that fire
 * those listeners, and merges the game's counters into the player's profile when the game ends.
 * Init must run first. It creates and initialises the sessions, updates the daily play streak in
 * the profile, and, on a ranked real-time server, attaches a real-time session to each character.
 * DeInit tears these down behind the same checks. GameEnd folds this game's counters and play time
 * into the profile statistics before the end-of-game notification.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using UnityEngine;

public class GameSession
{
    //Listeners
    private ListenersContainer<IAttackSessionListener> m_attackListener = new ListenersContainer<IAttackSessionListener>();
    /// <summary>
    /// Each container is handed in Init to the session that fires it; this one goes to both
    /// KillSession and GoreSession.
    /// </summary>
    private ListenersContainer<IKillSessionListener> m_killListener = new ListenersContainer<IKillSessionListener>();
    private ListenersContainer<IKillBossSessionListener> m_killBossListener = new ListenersContainer<IKillBossSessionListener>();
    private ListenersContainer<IWeaponSessionListener> m_weaponAbilityListener = new ListenersContainer<IWeaponSessionListener>();
    private ListenersContainer<IPlayerSessionListener> m_playerListener = new ListenersContainer<IPlayerSessionListener>();
    private ListenersContainer<IGameSessionListener> m_gameListener = new ListenersContainer<IGameSessionListener>();
    private ListenersContainer<ICrowdSessionListener> m_crowdListener = new ListenersContainer<ICrowdSessionListener>();

    /// <summary>
    /// This game's own counters. GetCount adds the profile's lifetime counters on top, and GameEnd
    /// merges these into the profile.
    /// </summary>
    private Statistics m_statistics = new Statistics();

    /// <summary>
    /// Filled in Init in a fixed order; GetGameOptions and GameEnd look up the GameEndSession in
    /// it.
    /// </summary>
    private List<BaseSession> m_sessions = new List<BaseSession>();
    /// <summary>
    /// Time.time at Init; GameEnd subtracts it to get play time in seconds.
    /// </summary>
    private float m_startTime = 0f;
    /// <summary>
    /// Per-character real-time sessions, created only on a ranked real-time server.
    /// </summary>
    private List<RealTimeBaseSession> m_sessionsRTRanked;

    /// <summary>
    /// With the Conditional attribute, calls to Log are removed at compile time unless
    /// DEBUG_GAMESESSION is defined.
    /// </summary>
    [Conditional("DEBUG_GAMESESSION")]
    private static void Log(string message)
    {
    }

    /// <summary>
    /// Each listener interface has its own Add/Remove overload pair and its own container.
    /// </summary>
    public void AddListener(IAttackSessionListener listener)
    {
        m_attackListener.AddListener(listener);
    }

    public void RemoveListener(IAttackSessionListener listener)
    {
        m_attackListener.RemoveListener(listener);
    }

    public void AddListener(IKillSessionListener listener)
    {
        m_killListener.AddListener(listener);
    }

    public void RemoveListener(IKillSessionListener listener)
    {
        m_killListener.RemoveListener(listener);
    }

    public void AddListener(IKillBossSessionListener listener)
    {
        m_killBossListener.AddListener(listener);
    }

    public void RemoveListener(IKillBossSessionListener listener)
    {
        m_killBossListener.RemoveListener(listener);
    }

    public void AddListener(IWeaponSessionListener listener)
    {
        m_weaponAbilityListener.AddListener(listener);
    }

    public void RemoveListener(IWeaponSessionListener listener)
    {
        m_weaponAbilityListener.RemoveListener(listener);
    }

    public void AddListener(IPlayerSessionListener listener)
    {
        m_playerListener.AddListener(listener);
    }

    public void RemoveListener(IPlayerSessionListener listener)
    {
        m_playerListener.RemoveListener(listener);
    }

    public void AddListener(IGameSessionListener listener)
    {
        m_gameListener.AddListener(listener);
    }

    public void RemoveListener(IGameSessionListener listener)
    {
        m_gameListener.RemoveListener(listener);
    }

    public void AddListener(ICrowdSessionListener listener)
    {
        m_crowdListener.AddListener(listener);
    }

    public void RemoveListener(ICrowdSessionListener listener)
    {
        m_crowdListener.RemoveListener(listener);
    }

    /// <summary>
    /// Combines this game's count with the lifetime count stored in the profile; the same sum
    /// repeats for every key group below.
    /// </summary>
    public int GetCount(StGeneral.Key key)
    {
        return m_statistics[key] + SingletonGameObject<Profile>.Instance.GetStatistics()[key];
    }

    public int GetCount(StGoodFighting.Key key)
    {
        return m_statistics[key] + SingletonGameObject<Profile>.Instance.GetStatistics()[key];
    }

    public int GetCount(StCrowd.Key key)
    {
        return m_statistics[key] + SingletonGameObject<Profile>.Instance.GetStatistics()[key];
    }

    public int GetCount(StBadFighting.Key key)
    {
        return m_statistics[key] + SingletonGameObject<Profile>.Instance.GetStatistics()[key];
    }

    public int GetCount(StTraps.Key key)
    {
        return m_statistics[key] + SingletonGameObject<Profile>.Instance.GetStatistics()[key];
    }

    public int GetCount(StInventory.Key key)
    {
        return m_statistics[key] + SingletonGameObject<Profile>.Instance.GetStatistics()[key];
    }

    public int GetCount(StChain.Key key)
    {
        return m_statistics[key] + SingletonGameObject<Profile>.Instance.GetStatistics()[key];
    }

    public Statistics GetStatistics()
    {
        return m_statistics;
    }

    /// <summary>
    /// Depends on Init having added the GameEndSession to m_sessions.
    /// </summary>
    public GameOptions GetGameOptions()
    {
        GameEndSession gameEndSession = m_sessions.Find(c => c is GameEndSession) as GameEndSession;
        return gameEndSession.GetGameOptions();
    }

    public float GetStartTime()
    {
        return m_startTime;
    }

    public void Init()
    {
        m_startTime = Time.time;

        //initialize services.
        m_sessions.Add(new KillSession( m_killListener, m_killBossListener ));
        m_sessions.Add(new WeaponSession(m_weaponAbilityListener));
        m_sessions.Add(new CrowdSession(m_crowdListener));
        m_sessions.Add(new AttackSession(m_attackListener));
        m_sessions.Add(new PlayerSession(m_playerListener));
        m_sessions.Add(new GoreSession(m_killListener));
        m_sessions.Add(new GameEndSession(m_gameListener));
        m_sessions.Add(new TrapSession());

        // Sessions are initialised in the order they were added above.
        foreach( var item in m_sessions )
            item.Init();

        //Bonus for playing every day
        var statistics = SingletonGameObject<Profile>.Instance.GetStatistics();
        var lastGame = statistics.GetGeneral().GetLastDayGame();

        // The streak is checked against today's local date. If the last game was yesterday, the
        // streak grows by 1, except that a streak of 0 jumps straight to 2. If the last game was
        // on any other day except today, the streak resets to 0. If a game is already recorded
        // today, nothing changes. The profile is saved only when it changes. For example, a last
        // game yesterday with a streak of 3 gives 4.
        if ( lastGame.CompareTo( DateTime.Now.Date.AddDays( -1 ) ) == 0)
        {
            if (statistics[StGeneral.Key.st_day_in_row] == 0)
            {
                statistics[StGeneral.Key.st_day_in_row] = statistics[StGeneral.Key.st_day_in_row] + 1;
            }

            statistics[StGeneral.Key.st_day_in_row] = statistics[StGeneral.Key.st_day_in_row] + 1;
            statistics.GetGeneral().SetLastDayGame(DateTime.Now.Date);
            SingletonGameObject<Profile>.Instance.SaveAll();
        }
        else if (lastGame.CompareTo(DateTime.Now.Date) != 0)
        {
            statistics[StGeneral.Key.st_day_in_row] = 0;
            statistics.GetGeneral().SetLastDayGame(DateTime.Now.Date);
            SingletonGameObject<Profile>.Instance.SaveAll();
        }

        //RT Init
        if (!SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
            return;

        // Real-time statistics run only on the server of a ranked real-time multiplayer game; in
        // any other case Init ends at one of these three checks.
        if (!SingletonGameObject<MultiPlayerManager>.Instance.IsServer())
            return;

        if (SingletonGameObject<MultiPlayerManager>.Instance.GetGameType() != MultiPlayerManager.GameType.Ranked)
            return;

        InitRTRanked();
    }

    public void DeInit()
    {
        foreach (var item in m_sessions)
            item.DeInit();

        //RT DeInit
        if (!SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
            return;

        // These are the same three checks as in Init, so DeInitRTRanked runs where InitRTRanked
        // did, provided the mode, server role and game type have not changed since then.
        if (!SingletonGameObject<MultiPlayerManager>.Instance.IsServer())
            return;

        if (SingletonGameObject<MultiPlayerManager>.Instance.GetGameType() != MultiPlayerManager.GameType.Ranked)
            return;

        DeInitRTRanked();
    }

    /// <summary>
    /// Covers the characters already registered first, then subscribes for characters registered
    /// later.
    /// </summary>
    private void InitRTRanked()
    {
        m_sessionsRTRanked = new List<RealTimeBaseSession>();

        foreach (var memeberCharacter in SingletonManual<CharacterManager>.Instance.GetCharacters())
            OnCharacterRegistered(memeberCharacter);

        SingletonManual<CharacterManager>.Instance.EventCharacterRegistered += OnCharacterRegistered;
        SingletonManual<CharacterManager>.Instance.EventCharacterDeregistered += OnCharacterDeRegistered;
    }

    private void DeInitRTRanked()
    {
        SingletonManual<CharacterManager>.Instance.EventCharacterDeregistered -= OnCharacterDeRegistered;
        SingletonManual<CharacterManager>.Instance.EventCharacterRegistered -= OnCharacterRegistered;

        m_sessionsRTRanked.ForEach(i =>
        {
            i.DeInit();
        });

        m_sessionsRTRanked.Clear();
    }
    
    /// <summary>
    /// Creates and initialises a real-time session for the character based on the multiplayer game
    /// mode. Survival reuses the PvP session type, and each session gets a fresh StRealTime table.
    /// </summary>
    private void OnCharacterRegistered(Character character)
    {
        RealTimeBaseSession newSession = null;

        switch (SingletonGameObject<MultiPlayerManager>.Instance.GetGameMode())
        {
            case MultiPlayerManager.GameMode.PvP:
                newSession = new RealTimePVPSession(character, new StRealTime());
                break;
            case MultiPlayerManager.GameMode.Glory:
                newSession = new RealTimeGlorySession(character, new StRealTime());
                break;
            case MultiPlayerManager.GameMode.Survival:
                newSession = new RealTimePVPSession(character, new StRealTime());
                break;
            default:
                Assert.Throw("WRONG MODE!", null);
                break;
        }

        newSession.Init();
        m_sessionsRTRanked.Add(newSession);
    }

    /// <summary>
    /// Finds the session by character reference, deinitialises it and drops it from the list.
    /// </summary>
    private void OnCharacterDeRegistered(Character character)
    {
        RealTimeBaseSession memberSession = m_sessionsRTRanked.Find(i => { return i.Character == character; });
        memberSession.DeInit();

        m_sessionsRTRanked.Remove(memberSession);
    }

    /// <summary>
    /// Won or lost games run the end-game session and update the fight and glory counters; any
    /// other outcome only records play time and merges.
    /// </summary>
    public void GameEnd(GameEndOptions gameEndOptions)
    {
        if (gameEndOptions.IsDefeat() || gameEndOptions.IsVictory())
        {
            GameEndSession gameEndSession = m_sessions.Find(c => c is GameEndSession) as GameEndSession;
            gameEndSession.EndGame(gameEndOptions);
            m_statistics[StGeneral.Key.st_fight_all] = m_statistics[StGeneral.Key.st_fight_all] + 1;
            // The crowd manager's negative glory points are subtracted from this game's bonus
            // glory.
            m_statistics[StCrowd.Key.st_bonus_glory] = m_statistics[StCrowd.Key.st_bonus_glory] - SingletonManual<CrowdManager>.Instance.GetNegotiveGloryPoints();
        }

        // Play time is truncated to whole seconds: a game started at 12.0 and ended at 95.7 adds
        // 83.
        m_statistics[StGeneral.Key.st_game_time] = m_statistics[StGeneral.Key.st_game_time] + (int)(Time.time - m_startTime);
        // The merge runs after the counters above are updated, so they are included; OnEndGame is
        // called only after the merge.
        SingletonGameObject<Profile>.Instance.GetStatistics().Merge(m_statistics);

        if (gameEndOptions.IsDefeat() || gameEndOptions.IsVictory())
        {
            GameEndSession gameEndSession = m_sessions.Find(c => c is GameEndSession) as GameEndSession;
            gameEndSession.OnEndGame(gameEndOptions);
        }
    }

    /// <summary>
    /// Returns the real-time session tracking this character, or null when List.Find finds none.
    /// </summary>
    public RealTimeBaseSession GetRTCharacterStatistic(Character character)
    {
        return m_sessionsRTRanked.Find(i => { return i.Character == character; });
    }
}
