/// <summary>
/// Ingame achievement, met when the session's calorie count reaches a serialized threshold. Init
/// subscribes to the current session and seeds progress; DeInit unsubscribes. Step and cutter
/// callbacks are ignored.
/// </summary>
[System.Serializable]
public class CaloriesAchievement : Achievement, IPlayerSessionListener
{
    [UnityEngine.SerializeField]
    int m_caloriesToAchieve;


    public CaloriesAchievement ()
    {
        m_isIngame = true;
    }


    public override void Init ()
    {
        base.Init();

        GameManager.Instance.GetCurrentSession().AddListener(this);

        SetCurrentProgress(GameManager.Instance.GetCurrentSession().GetCount(StGeneral.Key.st_calories));
        SetTargetProgress(m_caloriesToAchieve);
    }


    public override void DeInit ()
    {
        GameManager.Instance.GetCurrentSession().RemoveListener(this);
    }


    // #comment: IPlayerSessionListener{
    public void OnStep(int meters)
    {
    }

    public void OnBrokeCutter(int count)
    {
    }

    public void OnWeightLoss(int caloryCount)
    {
        if (IsAchieved())
        {
            return;
        }

        // The reported count replaces progress. With a threshold of 500, a report of 480 only
        // moves progress and 520 achieves.
        SetCurrentProgress(caloryCount);

        if (caloryCount >= m_caloriesToAchieve)
        {
            Achieve();
        }
    }
    // #comment: IPlayerSessionListener}
}
