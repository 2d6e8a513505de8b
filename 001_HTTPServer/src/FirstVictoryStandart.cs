/*
 * Ingame achievement, met after m_victoryTimes victories counted in the descriptor's
 * m_inStandartMode value, one by default. Init subscribes to the current session and seeds
 * progress from its matching victory counter; DeInit unsubscribes.
 */
using System;


[Serializable]
public class FirstVictoryStandart : Achievement, IGameSessionListener
{
    [UnityEngine.SerializeField]
    int m_victoryTimes = 1;


    public FirstVictoryStandart ()
    {
        m_isIngame = true;
    }

    public override void Init ()
    {
        base.Init();

        GameManager.Instance.GetCurrentSession().AddListener(this);

        SetCurrentProgress(GameManager.Instance.GetCurrentSession().GetCount(StGeneral.Key.st_vict_fighting));
        SetTargetProgress(m_victoryTimes);
    }


    public override void DeInit ()
    {
        GameManager.Instance.GetCurrentSession().RemoveListener(this);
    }


    // #comment: IGameSessionListener{
    public void OnVictory(VictoryDesc victoryDesc)
    {
        if (IsAchieved())
        {
            return;
        }

        // Only the descriptor's m_inStandartMode value is read here; its other mode counts are
        // ignored by this class.
        SetCurrentProgress(victoryDesc.m_inStandartMode);

        if (victoryDesc.m_inStandartMode >= m_victoryTimes)
        {
            Achieve();
        }
    }

    public void OnLooseChain(int count)
    {
    }
    // #comment: IGameSessionListener}
}
