using System;
using System.Collections.Generic;
using System.Linq;
using SM_MasterServer;
using SM_MasterServerCommands;

/// <summary>
/// Picks running games to join from the master server's game list: those of the player's level
/// (arena) with a free place. EventGamesInfoRecieved tells the list came; ChooseCurrentLevelOrNew
/// hands the picked games (none: a new game is to be made) to EventGamesSelected.
/// </summary>
public class GameQueueController : Singleton<GameQueueController>
{
    public Action EventGamesInfoRecieved;
    public Action<List<GameInfo>> EventGamesSelected;

    /// <summary>
    /// The level (arena) the player plays.
    /// </summary>
    public int CurrentLevel { get; set; }

    public List<GameInfo> Games { get; private set; }

    protected override void Init()
    {
        base.Init();
        Games = new List<GameInfo>();
        MasterServerClient.EventGameListReceived += OnGameListReceived;
    }

    protected override void DeInit()
    {
        MasterServerClient.EventGameListReceived -= OnGameListReceived;
        base.DeInit();
    }

    public bool IsGamesForCurrentLevelExists()
    {
        return Games.Any(g => g.HasFreePlace && g.Level == CurrentLevel);
    }

    public bool IsGamesForLowerLevelExists()
    {
        return Games.Any(g => g.HasFreePlace && g.Level < CurrentLevel);
    }

    public void ChooseCurrentLevelOrNew()
    {
        List<GameInfo> chosen = Games.Where(g => g.HasFreePlace && g.Level == CurrentLevel).ToList();
        EventGamesSelected.SafeInvoke(chosen);
    }

    private void OnGameListReceived(List<CmdGameListDesc.GameInfo> games)
    {
        Games = games.Where(g => g.HostInfo != null).Select(g => new GameInfo(g)).ToList();
        EventGamesInfoRecieved.SafeInvoke();
    }
}
