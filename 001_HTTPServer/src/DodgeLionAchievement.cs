/*
 * Ingame achievement, met when the session's count of successful dodges against the lion reaches
 * m_dodge, which is 50 unless serialized data sets it otherwise. Init subscribes to the current
 * session and seeds progress; DeInit unsubscribes.
 */
using System;


[Serializable]
public class DodgeLionAchievement : Achievement, IAttackSessionListener
{
    [UnityEngine.SerializeField]
    int m_dodge = 50;


    public DodgeLionAchievement ()
    {
        m_isIngame = true;
    }


    public override void Init ()
    {
        base.Init();

        GameManager.Instance.GetCurrentSession().AddListener(this);

        SetCurrentProgress(GameManager.Instance.GetCurrentSession().GetCount(StGoodFighting.Key.st_evasion_lion));
        SetTargetProgress(m_dodge);
    }


    public override void DeInit ()
    {
        GameManager.Instance.GetCurrentSession().RemoveListener(this);
    }


    public void OnSuccessfulDodge(int vsLion)
    {
        if (IsAchieved())
        {
            return;
        }

        // The argument replaces progress rather than adding to it, so a value of 50 meets the
        // default target.
        SetCurrentProgress(vsLion);

        if (vsLion >= m_dodge)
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

    public void OnMaxCombo(int maxCombo)
    {
    }

    public void OnCombo(int count)
    {
    }
}
