/*
 * Counts the victories in the current game session in which no enemy was harmed, and achieves once
 * the count that a victory reports reaches m_victoryTimes.
 */
using UnityEngine;

/// <summary>
/// Unlocks once the session counts m_victoryTimes victories in which no enemy was harmed.
/// </summary>
[System.Serializable]
public class WinWithoutKillAchievement : Achievement, IGameSessionListener
{
    [SerializeField] int m_victoryTimes = 1;

    public WinWithoutKillAchievement() : base()
    {
        m_isIngame = true;
    }

    public override void Init()
    {
        base.Init();
        // The listener added here is the one DeInit removes, so the two calls must be paired.
        SingletonGameObject<GameManager>.Instance.GetCurrentSession().AddListener(this);
        SetTargetProgress(m_victoryTimes);
    }

    public override void DeInit()
    {
        SingletonGameObject<GameManager>.Instance.GetCurrentSession().RemoveListener(this);
    }

    public void OnVictory(VictoryDesc victoryDesc)
    {
        // Victories after the achievement are ignored, so Achieve is reached at most once from
        // here.
        if (IsAchieved())
            return;

        // Progress is set to the session's own count rather than added to, so with m_victoryTimes
        // 3 a victory reporting 2 shows 2 of 3.
        SetCurrentProgress(victoryDesc.m_withNoEnemiesHarmed);

        if (victoryDesc.m_withNoEnemiesHarmed >= m_victoryTimes)
            Achieve();
    }

    public void OnLooseChain(int count) { }
}
