/// <summary>
/// Unlocks when the player's experience level reaches m_levelToAchieve. It listens to the
/// profile's experience outside the arena too.
/// </summary>
[System.Serializable]
public class LevelAchievement : Achievement, IExperienceListener
{
    [UnityEngine.SerializeField]
    int m_levelToAchieve = 1;

    public LevelAchievement()
    {
    }

    public LevelAchievement(int levelToAchieve)
    {
        m_levelToAchieve = levelToAchieve;
    }

    public override void Init()
    {
        base.Init();
        Experience experience = SingletonGameObject<Profile>.Instance.GetExperience();
        experience.GetListeners().AddListener(this);
        SetTargetProgress(m_levelToAchieve);
        // Progress starts at the present level; the next level-up decides.
        SetCurrentProgress(experience.GetLevel());
    }

    public override void DeInit()
    {
        SingletonGameObject<Profile>.Instance.GetExperience().GetListeners().RemoveListener(this);
    }

    public void OnLevelUp(int level)
    {
        if (IsAchieved())
        {
            return;
        }
        SetCurrentProgress(level);
        if (level >= m_levelToAchieve)
        {
            Achieve();
        }
    }
}
