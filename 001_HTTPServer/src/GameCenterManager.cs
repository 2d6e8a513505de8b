using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's bridge to the platform game service (achievements, leaderboard scores and their screens). The port has
/// no such service: the player is never signed in, so progress is only kept here, per service id,
/// until a sign-in would send it, and the service's screens are not shown.
/// </summary>
public class GameCenterManager : Singleton<GameCenterManager>
{
    public event Action<bool> EventAchievementsReseted;

    private bool m_isAuthenticated = false;
    // Last progress in percent per service id, not yet sent.
    private Dictionary<string, float> m_pendingProgress = new Dictionary<string, float>();

    public bool IsAuthenticated()
    {
        return m_isAuthenticated;
    }

    /// <summary>
    /// The progress in percent the service holds for an achievement id (0 when unknown).
    /// </summary>
    public float GetAchievementProgress(string gameCenterId)
    {
        float progress;
        if (gameCenterId != null && m_pendingProgress.TryGetValue(gameCenterId, out progress))
        {
            return progress;
        }
        return 0.0f;
    }

    public void ReportAchievementProgress(Achievement achievement)
    {
        if (achievement == null || string.IsNullOrEmpty(achievement.GetGameCenterId()))
        {
            return;
        }
        float percent = achievement.IsAchieved() ? 100.0f : 0.0f;
        float reported;
        if (m_pendingProgress.TryGetValue(achievement.GetGameCenterId(), out reported) && reported >= percent)
        {
            return;
        }
        m_pendingProgress[achievement.GetGameCenterId()] = percent;
        if (!m_isAuthenticated)
        {
            Debug.Log("GameCenterManager: not signed in, progress of " + achievement.GetGameCenterId() + " kept");
        }
    }

    public void ReportScore(string leaderboardId, long score)
    {
        if (!m_isAuthenticated)
        {
            Debug.Log("GameCenterManager: not signed in, score " + score + " for " + leaderboardId + " not sent");
        }
    }

    public void ReportAllAchievementsProgress(List<Achievement> achievements)
    {
        foreach (Achievement achievement in achievements)
        {
            ReportAchievementProgress(achievement);
        }
    }

    /// <summary>
    /// Drops the kept progress; EventAchievementsReseted tells whether the service reset it too.
    /// </summary>
    public void ResetAllAchievements()
    {
        m_pendingProgress.Clear();
        EventAchievementsReseted.SafeInvoke(true);
    }

    public void ShowLeaderboard()
    {
        if (!m_isAuthenticated)
        {
            Debug.Log("GameCenterManager: not signed in, no leaderboard");
        }
    }

    public void ShowAchievements()
    {
        if (!m_isAuthenticated)
        {
            Debug.Log("GameCenterManager: not signed in, no achievements screen");
        }
    }
}
