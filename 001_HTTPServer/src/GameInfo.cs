using LORROTEC.MultiplayerCommands;
using SM_MasterServerCommands;
using SM_NetworkCore;

/// <summary>
/// A running game as the master server's game list gives it: where its host is, which arena it
/// plays (its level) and how full it is.
/// </summary>
public class GameInfo
{
    public IpAddres IpAddress { get; private set; }
    public int Level { get; private set; }
    public int PlayersCount { get; private set; }
    public int PlayersLimit { get; private set; }

    public GameInfo(CmdGameListDesc.GameInfo game)
    {
        IpAddress = game.HostInfo.IpAddres;
        IGHostInfo host = game.HostInfo as IGHostInfo;
        Level = host != null ? host.ArenaType : 0;
        PlayersCount = game.HostInfo.PlayersCount;
        PlayersLimit = game.HostInfo.PlayersLimit;
    }

    public bool HasFreePlace
    {
        get { return PlayersCount < PlayersLimit; }
    }
}
