/// <summary>
/// Ingame achievement, met when the session's sword-bleed count reaches a serialized threshold.
/// Init subscribes to the current session and seeds progress from its stored count; DeInit
/// unsubscribes.
/// </summary>
[System.Serializable]
public class BleedSwordAchievement : Achievement, IWeaponSessionListener
{
    [UnityEngine.SerializeField]
    int m_bleedToAchieve;


    public BleedSwordAchievement ()
    {
        m_isIngame = true;
    }


    public override void Init ()
    {
        base.Init();

        GameManager.Instance.GetCurrentSession().AddListener(this);

        SetCurrentProgress(GameManager.Instance.GetCurrentSession().GetCount(StGoodFighting.Key.st_bleed_enemy_different));
        SetTargetProgress(m_bleedToAchieve);
    }


    public override void DeInit ()
    {
        GameManager.Instance.GetCurrentSession().RemoveListener(this);
    }


    // #comment: IWeaponSessionListener{
    public void OnMaceStun(int differentCount)
    {
    }
      
    public void OnSpearPenetrate(int differentCount)
    {
    }

    /// <summary>
    /// The reported count replaces progress rather than adding to it. With a threshold of 3,
    /// reports of 1, 2 and 3 complete it on the third.
    /// </summary>
    public void OnSwordBleed(int differentCount)
    {
        if (IsAchieved())
        {
            return;
        }

        SetCurrentProgress(differentCount);

        if (differentCount >= m_bleedToAchieve)
        {
            Achieve();
        }
    }
    // #comment: IWeaponSessionListener}
}
