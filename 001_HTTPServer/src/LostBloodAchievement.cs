/// <summary>
/// Ingame achievement, met when the bloodshed reported on a hit reaches m_bloodToAchieve times 100.
/// Init subscribes to the current session, seeds progress from the session's enemy-blood count and
/// sets the scaled target; DeInit unsubscribes.
/// </summary>
[System.Serializable]
public class LostBloodAchievement : Achievement, IAttackSessionListener
{
    [UnityEngine.SerializeField]
    int m_bloodToAchieve;


    public LostBloodAchievement ()
    {
        m_isIngame = true;
    }

    public override void Init ()
    {
        base.Init();

        GameManager.Instance.GetCurrentSession().AddListener(this);

        SetCurrentProgress(GameManager.Instance.GetCurrentSession().GetCount(StGoodFighting.Key.st_lost_blood_enemy));
        SetTargetProgress(m_bloodToAchieve * 100);
    }


    public override void DeInit ()
    {
        GameManager.Instance.GetCurrentSession().RemoveListener(this);
    }


    // #comment: IAttackSessionListener{
    public void OnHit(int bloodShed, int damage)
    {
        if (IsAchieved())
        {
            return;
        }

        // The check uses the same scaled value as the target. With m_bloodToAchieve 5 the target
        // is 500, so a report of 499 only moves progress and 500 achieves.
        SetCurrentProgress(bloodShed);

        if (bloodShed >= m_bloodToAchieve * 100)
        {
            Achieve();
        }
    }

    public void OnHitInFoothold(int characterCount)
    {
    }

    public void OnSpecialHited(int flightDistance, int starCount)
    {
    }

    public void OnSuccessfulDodge(int vsLion)
    {
    }

    public void OnMaxCombo(int maxCombo)
    {
    }

    public void OnCombo(int count)
    {
    }
    // #comment: IAttackSessionListener}
}
