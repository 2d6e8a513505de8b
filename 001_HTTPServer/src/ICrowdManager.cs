/// <summary>
/// Contract for a crowd-mood controller. Mood can be lowered, raised or set, and its minimum and
/// maximum can be queried. It also tracks glory points and two triumph levels. Subscribers learn of
/// mood changes through a callback property.
/// </summary>
public interface ICrowdManager
{
    System.Action<int> EventOnMoodChanged { get; set; }
    System.Action EventOnResetRulesNeed { get; set; }

    void DecreaseMood(int mood);
    void IncreaseMood(int delta);
    void SetMood(int mood);
    void SetMoodForce(int mood);
    void ResetGlory();
    bool GetTriumphFirstLevel();
    bool GetTriumphSecondLevel();
    void SetFirstLevelTriumph();
    void SetSecondLevelTriumph();
    int GetMaxMood();
    int GetMinMood();
    int GetMood();
    int GetGloryPoints();
    CrowdManager.CrowdMoodConfig GetMoodsConfig();
}
