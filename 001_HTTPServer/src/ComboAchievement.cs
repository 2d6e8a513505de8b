/// <summary>
/// Ingame achievement, met when the session's longest combo chain reaches a serialized threshold.
/// Init subscribes to the current session and seeds progress from the stored maximum; DeInit
/// unsubscribes. Only OnMaxCombo acts; OnCombo counts are ignored.
/// </summary>
[System.Serializable]
public class ComboAchievement : Achievement, IAttackSessionListener
{
    [UnityEngine.SerializeField]
    int m_comboToAchieve;


    public ComboAchievement ()
    {
        // Marking it ingame makes the manager start it in OnGameBegin rather than at its own Init.
        m_isIngame = true;
    }


    public override void Init ()
    {
        base.Init();

        GameManager.Instance.GetCurrentSession().AddListener(this);

        SetCurrentProgress(GameManager.Instance.GetCurrentSession().GetCount(StChain.Key.st_max_combo_chain));
        SetTargetProgress(m_comboToAchieve);
    }


    public override void DeInit ()
    {
        GameManager.Instance.GetCurrentSession().RemoveListener(this);
    }


    // #comment: IAttackSessionListener{
    public void OnMaxCombo(int maxCombo)
    {
        if (IsAchieved())
        {
            return;
        }

        // Progress follows the reported maximum directly. With a threshold of 10, a maximum of 9
        // leaves it unmet and 10 achieves.
        SetCurrentProgress(maxCombo);

        if (maxCombo >= m_comboToAchieve)
        {
            Achieve();
        }
    }

    public void OnHit(int bloodShed, int damage)
    {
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

    public void OnCombo(int count)
    {
    }
    // #comment: IAttackSessionListener}
}
