/// <summary>
/// Records end-of-game statistics and reports them to game-session listeners. Init subscribes to
/// GameManager's game-begin event, and the handler stores the GameOptions and then unsubscribes
/// itself. Victory and Defeat switch on that game type, so the event must have fired before EndGame
/// is called. EndGame writes the victory or defeat counts. OnEndGame is a separate call that builds
/// the listener payload: a VictoryDesc, or the profile's lose-chain count after it is incremented.
/// DeInit has no work, because the begin handler has already removed itself.
/// </summary>
public class GameEndSession : BaseSession
{
    private ListenersContainer<IGameSessionListener> m_listener;
    private GameOptions m_gameOptions;

    public GameEndSession(ListenersContainer<IGameSessionListener> listener)
    {
        m_listener = listener;
    }

    public GameOptions GetGameOptions()
    {
        return m_gameOptions;
    }

    public override void Init()
    {
        SingletonGameObject<GameManager>.Instance.EventGameBegin += OnGameBegin;
    }

    public override void DeInit()
    {
    }

    private void OnGameBegin(GameOptions obj)
    {
        // Removing the handler here means it runs only once per object, so later game-begin events
        // leave m_gameOptions unchanged.
        SingletonGameObject<GameManager>.Instance.EventGameBegin -= OnGameBegin;

        m_gameOptions = obj;
    }


    public void EndGame(GameEndOptions gameEndOptions)
    {
        //  game over
        if (gameEndOptions.IsVictory())
            Victory();
        else
            Defeat();
    }

    /// <summary>
    /// OnVictory reads the st_vict_* counts that Victory writes, so EndGame must run before this
    /// method for the payload to include this game.
    /// </summary>
    public void OnEndGame(GameEndOptions gameEndOptions)
    {
        if (gameEndOptions.IsVictory())
            OnVictory();
        else 
            OnLooseChain();
    }

    private void Victory()
    {
        ++m_statistics[StGeneral.Key.st_vict_all];

        // These checks read only this session's counts, not the profile totals, so they judge this
        // one game; for example, a single shield block in this session means st_vict_no_block is
        // not incremented.
        if (m_statistics[StGoodFighting.Key.st_shield_block] == 0)
            ++m_statistics[StGeneral.Key.st_vict_no_block];
        if (m_statistics[StGoodFighting.Key.st_super_punch] == 0)
            ++m_statistics[StGeneral.Key.st_vict_no_super];
        if (m_statistics[StGoodFighting.Key.st_kill_all] == 0)
            ++m_statistics[StGeneral.Key.st_vict_no_enemies_harmed];

        // MPTSSurvival and MPTSGlory add no mode count, and any type not listed here reaches
        // Assert.Throw.
        switch (m_gameOptions.GetGameType())
        {
            case GameOptions.GameType.Standart:
                ++m_statistics[StGeneral.Key.st_vict_fighting];
                break;
            case GameOptions.GameType.StandartTime:
                ++m_statistics[StGeneral.Key.st_vict_fighting_time];
                break;
            case GameOptions.GameType.StoneCutter:
                ++m_statistics[StGeneral.Key.st_vict_stonecutter];
                break;
            case GameOptions.GameType.StoneCutterTime:
                ++m_statistics[StGeneral.Key.st_vict_stonecutter_time];
                break;
            case GameOptions.GameType.MPTSSurvival:
            case GameOptions.GameType.MPTSGlory:
                break;
            default:
                Assert.Throw("Unknown game type " + m_gameOptions.GetGameType());
                break;
        }

        if (SingletonGameObject<GameManager>.Instance.IsHandfight())
            ++m_statistics[StGeneral.Key.st_vict_with_handfight];

        // The victory chain is kept on the profile statistics rather than on the session.
        SingletonGameObject<Profile>.Instance.GetStatistics().IncVictoryChain();

        // Star counts change only in single mode: collecting every star adds one to the treble
        // count, and the stars newly collected are added to st_stars_count.
        if (SingletonGameObject<GameManager>.Instance.IsSingleMode())
        {
            if (StarCollector.Instance().IsAchievedAllStars())
            {
                ++m_statistics[StGeneral.Key.st_treble_stars_count];
            }

            m_statistics[StGeneral.Key.st_stars_count] += StarCollector.Instance().GetNewStarsCount();
        }

    }

    public void OnVictory()
    {
        // The three "no ..." fields use session values only, while the handfight and mode fields
        // go through GetCount and so include profile totals.
        VictoryDesc desc = new VictoryDesc
        {
            m_withNoEnemiesHarmed = m_statistics[StGeneral.Key.st_vict_no_enemies_harmed],
            m_withNoSuperHit = m_statistics[StGeneral.Key.st_vict_no_super],
            m_withNoBlockUsed = m_statistics[StGeneral.Key.st_vict_no_block],
            m_withHandfight = GetCount(StGeneral.Key.st_vict_with_handfight),
            m_inStandartMode = GetCount(StGeneral.Key.st_vict_fighting),
            m_inStandartTimeMode = GetCount(StGeneral.Key.st_vict_fighting_time),
            m_inStoneCutterMode = GetCount(StGeneral.Key.st_vict_stonecutter),
            m_inStoneCutterTimeMode = GetCount(StGeneral.Key.st_vict_stonecutter_time),
        };
        m_listener.CallMethod(i => i.OnVictory(desc));
    }

    public void Defeat()
    {
        ++m_statistics[StGeneral.Key.st_def_fighting];
        // This switch has no default case, so multiplayer or unlisted types add only the general
        // defeat count.
        switch (m_gameOptions.GetGameType())
        {
            case GameOptions.GameType.Standart:
                ++m_statistics[StGeneral.Key.st_def_fighting_standart];
                break;
            case GameOptions.GameType.StandartTime:
                ++m_statistics[StGeneral.Key.st_def_fighting_time];
                break;
            case GameOptions.GameType.StoneCutter:
                ++m_statistics[StGeneral.Key.st_def_stonecutter];
                break;
            case GameOptions.GameType.StoneCutterTime:
                ++m_statistics[StGeneral.Key.st_def_stonecutter_time];
                break;
        }
    }

    public void OnLooseChain()
    {

        SingletonGameObject<Profile>.Instance.GetStatistics().IncLoseChain();
        // The value is read after IncLoseChain, so listeners get the value as updated by this
        // call.
        int looseCount = SingletonGameObject<Profile>.Instance.GetStatistics()[StChain.Key.st_lose_chain];

        m_listener.CallMethod(i => i.OnLooseChain(looseCount));
    }
}
