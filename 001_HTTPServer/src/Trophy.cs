/// <summary>
/// One trophy of the hall of fame as the server reports it: its level, the progress toward the
/// next level and the wins by mode. The trophy ids are the server's numbers, in this order.
/// </summary>
public class Trophy
{
    public enum Trophies
    {
        Rudis,
        Headcutter,
        Gladiator,
        Defensor,
        Triumphator,
        Duelist,
        Survivor,
        RegionChampion,
        WorldChampion,
        Number
    }

    /// <summary>
    /// What the trophy is made of at its level: the lower third bronze, then silver, then gold.
    /// </summary>
    public enum Material
    {
        None,
        Bronze,
        Silver,
        Gold
    }

    public Trophies Type { get; private set; }
    public int CurrentLevel { get; private set; }
    public int MaxLevel { get; private set; }
    public int NextLevel { get; private set; }
    public int CurrentProgress { get; private set; }
    public int ProgressNeededForCurrentLevel { get; private set; }
    public int ProgressNeededForNextLevel { get; private set; }
    public int WinDefensoris { get; private set; }
    public int WinTriumphales { get; private set; }
    public int WinPVP { get; private set; }

    public Trophy(Trophies type)
    {
        Type = type;
    }

    public void SetProgress(HallOfFameParsingItem.TrophyProgress progress)
    {
        CurrentLevel = progress.m_currentLevel;
        MaxLevel = progress.m_maxLevel;
        NextLevel = progress.m_nextLevel;
        CurrentProgress = progress.m_totalScore;
        ProgressNeededForCurrentLevel = progress.m_neededCurrentLevelProgress;
        ProgressNeededForNextLevel = progress.m_neededNextLevelProgress;
        WinDefensoris = progress.m_winDefensoris;
        WinTriumphales = progress.m_winTriumphales;
        WinPVP = progress.m_winPVP;
    }

    public void SetLevel(int currentLevel, int maxLevel)
    {
        CurrentLevel = currentLevel;
        MaxLevel = maxLevel;
    }

    public bool IsMaxLevel()
    {
        return MaxLevel > 0 && CurrentLevel >= MaxLevel;
    }

    public Material GetMaterial()
    {
        if (CurrentLevel <= 0 || MaxLevel <= 0)
        {
            return Material.None;
        }
        // For example with 9 levels: 1-3 bronze, 4-6 silver, 7-9 gold.
        int third = (CurrentLevel * 3 + MaxLevel - 1) / MaxLevel;
        if (third <= 1)
        {
            return Material.Bronze;
        }
        return third == 2 ? Material.Silver : Material.Gold;
    }

    public override string ToString()
    {
        return Type + " " + CurrentLevel + "/" + MaxLevel + " (" + CurrentProgress + "/" + ProgressNeededForNextLevel + ")";
    }
}
