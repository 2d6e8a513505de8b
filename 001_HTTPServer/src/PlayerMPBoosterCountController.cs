using System.Collections.Generic;
using LORROTEC.MultiplayerCommands;

/// <summary>
/// A real-time multiplayer fighter's boosters: gained during the fight, counted here by shop id in
/// the order they were first gained.
/// </summary>
public class PlayerMPBoosterCountController : IBoosterCountController
{
    private PlayerInfo m_playerInfo;
    private Dictionary<int, int> m_counts = new Dictionary<int, int>();
    private List<int> m_ids = new List<int>();

    public PlayerMPBoosterCountController(PlayerInfo playerInfo)
    {
        m_playerInfo = playerInfo;
    }

    public int GetCount(int shopId)
    {
        int count;
        return m_counts.TryGetValue(shopId, out count) ? count : 0;
    }

    public void IncCount(int shopId)
    {
        if (!m_counts.ContainsKey(shopId))
        {
            m_counts.Add(shopId, 0);
            m_ids.Add(shopId);
        }
        ++m_counts[shopId];
    }

    /// <summary>
    /// A booster used up leaves the list, so the next one gained takes its place.
    /// </summary>
    public void DecCount(int shopId)
    {
        int count;
        if (!m_counts.TryGetValue(shopId, out count))
        {
            Assert.Throw("Player " + m_playerInfo.Name + " has no booster " + shopId);
            return;
        }
        if (count <= 1)
        {
            m_counts.Remove(shopId);
            m_ids.Remove(shopId);
            return;
        }
        m_counts[shopId] = count - 1;
    }

    public int[] GetBootersIDs()
    {
        return m_ids.ToArray();
    }
}
