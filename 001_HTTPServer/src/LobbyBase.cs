using System;
using System.Collections.Generic;
using LORROTEC.MultiplayerCommands;

/// <summary>
/// The players of a realtime session, in the order the session's humans follow, and the respawn
/// data of each. Removal is announced before the player leaves the list, so listeners can still
/// look it up.
/// </summary>
public class LobbyBase
{
    public List<PlayerInfo> Players { get; private set; }

    public Action<PlayerInfo> EventPlayerAdded;
    public Action<PlayerInfo> EventPlayerRemoved;
    public Action<PlayerInfo> EventPlayerUpdated;

    private readonly Dictionary<int, RespawnData> m_respawnData = new Dictionary<int, RespawnData>();

    public LobbyBase()
    {
        Players = new List<PlayerInfo>();
    }

    /// <summary>
    /// Adds the player, or takes the new data of a player already there (same id).
    /// </summary>
    public virtual void AddPlayer(PlayerInfo info)
    {
        int index = GetPlayerIndex(info.Id);
        if (index >= 0)
        {
            Players[index] = info;
            OnPlayerUpdated(info);
            EventPlayerUpdated.SafeInvoke(info);
            return;
        }
        Players.Add(info);
        OnPlayerAdded(info);
        EventPlayerAdded.SafeInvoke(info);
    }

    public virtual void RemovePlayer(int playerId)
    {
        PlayerInfo info = GetPlayerInfo(playerId);
        if (info == null)
        {
            return;
        }
        EventPlayerRemoved.SafeInvoke(info);
        OnPlayerRemoving(info);
        Players.Remove(info);
        m_respawnData.Remove(playerId);
    }

    public PlayerInfo GetPlayerInfo(int playerId)
    {
        return Players.Find(p => p.Id == playerId);
    }

    /// <summary>
    /// -1 when the player is not in the lobby.
    /// </summary>
    public int GetPlayerIndex(int playerId)
    {
        return Players.FindIndex(p => p.Id == playerId);
    }

    public PlayerInfo GetLocalPlayer()
    {
        return GetPlayerInfo(MultiPlayerManager.Instance.GetCurSession().LocalPlayerId);
    }

    public int GetLocalPlayerIndex()
    {
        return GetPlayerIndex(MultiPlayerManager.Instance.GetCurSession().LocalPlayerId);
    }

    /// <summary>
    /// The players that have loaded the level and are in the game.
    /// </summary>
    public List<PlayerInfo> GetLoadedPlayers()
    {
        return Players.FindAll(p => p.CurrentState == PlayerInfo.State.AssetsLoaded || p.CurrentState == PlayerInfo.State.Playing);
    }

    /// <summary>
    /// A copy of the player's respawn data (empty data with the id when none was set).
    /// </summary>
    public RespawnData GetRespawnData(int playerId)
    {
        RespawnData data;
        if (!m_respawnData.TryGetValue(playerId, out data))
        {
            data = new RespawnData();
            data.m_playerId = playerId;
            data.m_targetCharacterId = -1;
        }
        return data;
    }

    public void SetRespawnData(int playerId, RespawnData data)
    {
        m_respawnData[playerId] = data;
    }

    protected virtual void OnPlayerAdded(PlayerInfo info)
    {
    }

    protected virtual void OnPlayerUpdated(PlayerInfo info)
    {
    }

    protected virtual void OnPlayerRemoving(PlayerInfo info)
    {
    }
}
