using System.Collections.Generic;
using LORROTEC.MultiplayerCommands;
using SM_MasterServerCommands;
using SM_NetworkCore;

/// <summary>
/// A running game as the master server's game list gives it: where its host is, which arena it
/// plays (its level), how full it is and which accounts play in it.
/// </summary>
public class GameInfo
{
    public int HostId { get; private set; }
    public IpAddres IpAddress { get; private set; }
    public int Port { get; private set; }
    public int Level { get; private set; }
    public int PlayersCount { get; private set; }
    public int PlayersLimit { get; private set; }
    public List<int> Players { get; private set; }

    public GameInfo(CmdGameListDesc.GameInfo game)
    {
        HostId = game.HostId;
        IpAddress = game.HostInfo.IpAddres;
        Port = game.HostInfo.Port;
        IGHostInfo host = game.HostInfo as IGHostInfo;
        Level = host != null ? host.ArenaType : 0;
        PlayersCount = game.HostInfo.PlayersCount;
        PlayersLimit = game.HostInfo.PlayersLimit;
        Players = new List<int>(game.Players);
    }

    public bool HasFreePlace
    {
        get { return PlayersCount < PlayersLimit; }
    }
}
