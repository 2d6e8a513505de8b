using System;
using System.Collections.Generic;
using LORROTEC.MultiplayerCommands;

/// <summary>
/// The PvP lobby: besides the players, each one's score, wins, stars and whether it leads, as the
/// host sends them. Statistic follows the order of Players.
/// </summary>
public class LobbyPvP : LobbyBase
{
    public List<PlayerStatisticPVP> Statistic { get; private set; }

    /// <summary>
    /// (player id, is leader)
    /// </summary>
    public Action<int, bool> EventLeaderUpdated;

    /// <summary>
    /// (player id, old score, new score)
    /// </summary>
    public Action<int, int, int> EventScoresUpdated;

    /// <summary>
    /// (player id, stars, old stars)
    /// </summary>
    public Action<int, int, int> EventStarsUpdated;

    /// <summary>
    /// (player id, old wins, new wins, boosters won with them)
    /// </summary>
    public Action<int, int, int, List<int>> EventWinsUpdated;

    public Action<int> EventStatisticUpdated;
    public Action<int> EventPlayerRemovedFromStatistic;

    private readonly Dictionary<int, int> m_stars = new Dictionary<int, int>();
    private readonly HashSet<int> m_leaders = new HashSet<int>();

    public LobbyPvP()
    {
        Statistic = new List<PlayerStatisticPVP>();
    }

    public PlayerStatisticPVP GetPlayerStatistic(int playerId)
    {
        return Statistic.Find(s => s.Id == playerId);
    }

    public bool IsLeader(int playerId)
    {
        return m_leaders.Contains(playerId);
    }

    public int GetStars(int playerId)
    {
        int stars;
        m_stars.TryGetValue(playerId, out stars);
        return stars;
    }

    public void UpdateLeader(int playerId, bool isLeader)
    {
        if (isLeader)
        {
            m_leaders.Add(playerId);
        }
        else
        {
            m_leaders.Remove(playerId);
        }
        EventLeaderUpdated.SafeInvoke(playerId, isLeader);
    }

    public void UpdateScore(int playerId, int score)
    {
        PlayerStatisticPVP statistic = GetPlayerStatistic(playerId);
        if (statistic == null)
        {
            return;
        }
        int old = statistic.Score;
        statistic.Score = score;
        EventScoresUpdated.SafeInvoke(playerId, old, score);
        EventStatisticUpdated.SafeInvoke(playerId);
    }

    public void UpdateStars(int playerId, int stars)
    {
        int old = GetStars(playerId);
        m_stars[playerId] = stars;
        EventStarsUpdated.SafeInvoke(playerId, stars, old);
    }

    /// <summary>
    /// withBoosters: whether the win brings the player boosters (none are named by the host's
    /// command, so the list is empty).
    /// </summary>
    public void UpdateWins(int playerId, int wins, bool withBoosters)
    {
        PlayerStatisticPVP statistic = GetPlayerStatistic(playerId);
        if (statistic == null)
        {
            return;
        }
        int old = statistic.Wins;
        statistic.Wins = wins;
        EventWinsUpdated.SafeInvoke(playerId, old, wins, new List<int>());
        EventStatisticUpdated.SafeInvoke(playerId);
    }

    protected override void OnPlayerAdded(PlayerInfo info)
    {
        Statistic.Insert(Math.Min(GetPlayerIndex(info.Id), Statistic.Count), NewStatistic(info));
        EventStatisticUpdated.SafeInvoke(info.Id);
    }

    protected override void OnPlayerUpdated(PlayerInfo info)
    {
        PlayerStatisticPVP statistic = GetPlayerStatistic(info.Id);
        if (statistic == null)
        {
            return;
        }
        statistic.MpuId = info.MpuId;
        statistic.Name = info.Name;
        statistic.Platform = info.Platform.ToString();
        statistic.FamePoints = info.FamePoints;
        statistic.AOFLevel = info.AOFLevel;
        EventStatisticUpdated.SafeInvoke(info.Id);
    }

    /// <summary>
    /// The statistic is gone when the listeners hear of it, while the player is still in Players
    /// (its index still found).
    /// </summary>
    protected override void OnPlayerRemoving(PlayerInfo info)
    {
        Statistic.RemoveAll(s => s.Id == info.Id);
        EventPlayerRemovedFromStatistic.SafeInvoke(info.Id);
        m_stars.Remove(info.Id);
        m_leaders.Remove(info.Id);
    }

    private static PlayerStatisticPVP NewStatistic(PlayerInfo info)
    {
        return new PlayerStatisticPVP(info.Id, info.MpuId, info.Name, info.Platform.ToString(), info.FamePoints, info.AOFLevel);
    }
}
