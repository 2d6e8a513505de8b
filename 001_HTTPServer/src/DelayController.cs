using System.Collections.Generic;

/// <summary>
/// Watches how long each peer of a connection has been silent. A peer is pinged every
/// GetTimeToPing seconds, and dropped (kicked by the host, or the host left by a client) once its
/// silence passes GetMaxDelayForPlayer, plus the extra time granted by NeedPlayerWaitLong.
/// </summary>
public class DelayController
{
    private class PlayerDelay
    {
        public float m_silence;
        public float m_sincePing;
        public float m_extraWait;
    }

    private readonly NetworkConnection m_connection;
    private readonly Dictionary<int, PlayerDelay> m_players = new Dictionary<int, PlayerDelay>();
    private readonly List<int> m_toDrop = new List<int>();

    public DelayController(NetworkConnection connection)
    {
        m_connection = connection;
    }

    public void AddPlayerId(int playerId)
    {
        m_players[playerId] = new PlayerDelay();
    }

    public void RemovePlayerId(int playerId)
    {
        m_players.Remove(playerId);
    }

    public void Clear()
    {
        m_players.Clear();
    }

    /// <summary>
    /// Data came from the player: its silence starts again.
    /// </summary>
    public void PlayerDataReceived(int playerId)
    {
        PlayerDelay delay;
        if (m_players.TryGetValue(playerId, out delay))
        {
            delay.m_silence = 0f;
        }
    }

    /// <summary>
    /// The player may stay silent this much longer (a purchase window is open on its side).
    /// </summary>
    public void NeedPlayerWaitLong(int playerId, float time)
    {
        PlayerDelay delay;
        if (m_players.TryGetValue(playerId, out delay))
        {
            delay.m_extraWait = time;
        }
    }

    public void ResetPlayerWaitLong(int playerId)
    {
        PlayerDelay delay;
        if (m_players.TryGetValue(playerId, out delay))
        {
            delay.m_extraWait = 0f;
        }
    }

    /// <summary>
    /// Seconds since the player was last heard from; 0 for an unknown player.
    /// </summary>
    public float GetPlayerDelayIn(int playerId)
    {
        PlayerDelay delay;
        return m_players.TryGetValue(playerId, out delay) ? delay.m_silence : 0f;
    }

    public void Tick(float deltaTime)
    {
        NetworkConnection.INetworkAdapter adapter = m_connection.NetworkAdapter;
        float pingTime = adapter != null ? adapter.GetTimeToPing() : 0f;

        m_toDrop.Clear();
        List<int> ids = new List<int>(m_players.Keys);
        foreach (int playerId in ids)
        {
            PlayerDelay delay = m_players[playerId];
            delay.m_silence += deltaTime;
            delay.m_sincePing += deltaTime;

            if (adapter != null && delay.m_silence > adapter.GetMaxDelayForPlayer(playerId) + delay.m_extraWait)
            {
                m_toDrop.Add(playerId);
                continue;
            }

            if (pingTime > 0f && delay.m_sincePing >= pingTime)
            {
                delay.m_sincePing = 0f;
                m_connection.OnNeedPlayerPing(playerId);
            }
        }

        foreach (int playerId in m_toDrop)
        {
            if (m_players.ContainsKey(playerId))
            {
                m_players.Remove(playerId);
                m_connection.Kick(playerId);
            }
        }
    }
}
