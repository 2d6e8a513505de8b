/*
 * Ingame achievement, met when a special hit reports a star count at or above m_starsToCount. Init
 * subscribes to the current session and seeds progress from its stun-star count; DeInit
 * unsubscribes.
 */
using System;


[Serializable]
public class StarCounterAchievement : Achievement, IAttackSessionListener
{
    [UnityEngine.SerializeField]
    int m_starsToCount;


    public StarCounterAchievement ()
    {
        m_isIngame = true;
    }


    public override void Init ()
    {
        base.Init();

        GameManager.Instance.GetCurrentSession().AddListener(this);

        SetCurrentProgress(GameManager.Instance.GetCurrentSession().GetCount(StBadFighting.Key.st_stun_stars));
        SetTargetProgress(m_starsToCount);
    }


    public override void DeInit ()
    {
        GameManager.Instance.GetCurrentSession().RemoveListener(this);
    }


    // #comment: IAttackSessionListener{
    public void OnSpecialHited(int flightDistance, int starCount)
    {
        if (IsAchieved())
        {
            return;
        }

        // Reads only starCount from the callback that FlightAchievement uses for distance. With a
        // target of 100, a report of 120 replaces progress and achieves.
        SetCurrentProgress(starCount);

        if (starCount >= m_starsToCount)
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
