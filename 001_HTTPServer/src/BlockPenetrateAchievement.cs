/// <summary>
/// Ingame achievement, met when the session's spear-penetrate count reaches a serialized threshold.
/// Init subscribes to the current session and seeds progress before setting the target; DeInit
/// unsubscribes. Only OnSpearPenetrate acts.
/// </summary>
[System.Serializable]
public class BlockPenetrateAchievement : Achievement, IWeaponSessionListener
{
    [UnityEngine.SerializeField]
    int m_penetrateToAchieve;


    public BlockPenetrateAchievement ()
    {
        m_isIngame = true;
    }


    public override void Init ()
    {
        base.Init();

        GameManager.Instance.GetCurrentSession().AddListener(this);

        SetCurrentProgress(GameManager.Instance.GetCurrentSession().GetCount(StGoodFighting.Key.st_penetrate_block_different));
        SetTargetProgress(m_penetrateToAchieve);
    }


    public override void DeInit ()
    {
        GameManager.Instance.GetCurrentSession().RemoveListener(this);
    }


    // #comment: IWeaponSessionListener{
    public void OnSpearPenetrate(int differentCount)
    {
        if (IsAchieved())
        {
            return;
        }

        // Progress takes the reported value as given. For example, with a threshold of 4, a report
        // of 5 sets progress to 5 and achieves.
        SetCurrentProgress(differentCount);

        if (differentCount >= m_penetrateToAchieve)
        {
            Achieve();
        }
    }
    
    public void OnSwordBleed(int differentCount)
    {
    }

    public void OnMaceStun(int differentCount)
    {
    }
    // #comment: IWeaponSessionListener}
}
