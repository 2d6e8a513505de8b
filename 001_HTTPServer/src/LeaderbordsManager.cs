using System.Collections.Generic;

/// <summary>
/// Fills the platform leaderboards with the player's totals after a battle: experience, stars
/// and victories. A value is sent only when it grew since the last fill.
/// </summary>
public class LeaderbordsManager : Singleton<LeaderbordsManager>
{
    public const string ExperienceBoard = "leaderboard_experience";
    public const string StarsBoard = "leaderboard_stars";
    public const string VictoriesBoard = "leaderboard_victories";

    private Dictionary<string, long> m_lastScores = new Dictionary<string, long>();

    public void FillLeaderboards()
    {
        Profile profile = Profile.Instance;
        Report(ExperienceBoard, profile.GetExperience().GetExperience());
        Report(StarsBoard, profile.GetStatistics()[StGeneral.Key.st_stars_count]);
        Report(VictoriesBoard, profile.GetStatistics()[StGeneral.Key.st_vict_all]);
    }

    private void Report(string board, long score)
    {
        long last;
        if (m_lastScores.TryGetValue(board, out last) && last >= score)
        {
            return;
        }
        m_lastScores[board] = score;
        GameCenterManager.Instance.ReportScore(board, score);
    }
}
