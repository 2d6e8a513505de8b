/*
 * Ingame achievement, met after m_victoryTimes victories counted in the descriptor's
 * m_inStandartTimeMode value, one by default. Init subscribes to the current session and seeds
 * progress from its matching victory counter; DeInit unsubscribes.
 */
using System;


[Serializable]
public class FirstVictoryStandartTime : Achievement, IGameSessionListener
{
    [UnityEngine.SerializeField]
    int m_victoryTimes = 1;


    public FirstVictoryStandartTime ()
    {
        m_isIngame = true;
    }

    public override void Init ()
    {
        base.Init();

        GameManager.Instance.GetCurrentSession().AddListener(this);

        SetCurrentProgress(GameManager.Instance.GetCurrentSession().GetCount(StGeneral.Key.st_vict_fighting_time));
        SetTargetProgress(m_victoryTimes);
    }


    public override void DeInit ()
    {
        GameManager.Instance.GetCurrentSession().RemoveListener(this);
    }

    public void OnVictory(VictoryDesc victoryDesc)
    {
        if (IsAchieved())
        {
            return;
        }

        // The mode count replaces progress. With the default target of 1, the first nonzero report
        // achieves.
        SetCurrentProgress(victoryDesc.m_inStandartTimeMode);

        if (victoryDesc.m_inStandartTimeMode >= m_victoryTimes)
        {
            Achieve();
        }
    }

    public void OnLooseChain(int count)
    {
    }
}
