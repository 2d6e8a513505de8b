/*
 * Groups the end-of-game achievements as serialized fields and returns them as one list. The two
 * achievement types register as listeners on the current game session in Init and must be removed
 * with DeInit. Init seeds current progress from a session statistic, and the session callbacks
 * then update progress and call Achieve once the configured target is reached.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GameEndConditionAchievements
{
	[SerializeField] LooseAchievement m_looseChain1;
	[SerializeField] LooseAchievement m_looseChain2;
	[SerializeField] LooseAchievement m_looseChain3;

	[SerializeField] FirstVictoryStandart m_firstWinStandart;
	[SerializeField] FirstVictoryStandartTime m_firstWinStandartTime;
	[SerializeField] FirstVictoryStonecater m_firstWinStonecatter;
	[SerializeField] FirstVictoryStonecatterTime m_firstWinStonecatterTime;

	[SerializeField] WinWithoutKillAchievement m_winWithNoKill;

	/// <summary>
	/// A new list is built on each call, in field order: the three losing-chain achievements, then
	/// the four first-victory ones, then the no-kill one.
	/// </summary>
	public List<Achievement> GetAchiements()
	{
		return new List<Achievement> {
			m_looseChain1, 
			m_looseChain2, 
			m_looseChain3,
			m_firstWinStandart,
			m_firstWinStandartTime,
			m_firstWinStonecatter,
			m_firstWinStonecatterTime,
			m_winWithNoKill,
		};
	}
}

[System.Serializable]
public class LooseAchievement : Achievement, IGameSessionListener
{
	[SerializeField] int m_looseToAchieve;

	public LooseAchievement() : base()
	{
		m_isIngame = true;
	}

	public override void Init()
	{
		base.Init();
		SingletonGameObject<GameManager>.Instance.GetCurrentSession().AddListener(this);
		// Seeding from the session's lose-chain count lets a session already in progress show the
		// right progress when Init runs.
		SetCurrentProgress(SingletonGameObject<GameManager>.Instance.GetCurrentSession().GetCount(StChain.Key.st_lose_chain));
		SetTargetProgress(m_looseToAchieve);
	}

	public override void DeInit()
	{
		SingletonGameObject<GameManager>.Instance.GetCurrentSession().RemoveListener(this);
	}

	public void OnLooseChain(int count)
	{
		// Once achieved, progress stops updating.
		if (IsAchieved())
			return;

		SetCurrentProgress(count);

		// With m_looseToAchieve = 3, a count of 3 in single mode calls Achieve; in any other mode
		// only the progress is updated.
		if (count >= m_looseToAchieve && SingletonGameObject<GameManager>.Instance.IsSingleMode())
			Achieve();
	}

	/// <summary>
	/// Empty because this achievement only tracks losing chains, but the listener interface
	/// requires the method.
	/// </summary>
	public void OnVictory(VictoryDesc victoryDesc) { }
}

[System.Serializable]
public class VictoryWithoutBlockAchievement : Achievement, IGameSessionListener
{
	[SerializeField] int m_victoryTimes;

	public VictoryWithoutBlockAchievement() : base()
	{
		m_isIngame = true;
	}

	public override void Init()
	{
		base.Init();
		SingletonGameObject<GameManager>.Instance.GetCurrentSession().AddListener(this);
		SetCurrentProgress(SingletonGameObject<GameManager>.Instance.GetCurrentSession().GetCount(StGeneral.Key.st_vict_no_block));
		SetTargetProgress(m_victoryTimes);
	}

	public override void DeInit()
	{
		SingletonGameObject<GameManager>.Instance.GetCurrentSession().RemoveListener(this);
	}

	public void OnVictory(VictoryDesc victoryDesc)
	{
		if (IsAchieved())
			return;

		// Progress is taken straight from the descriptor's m_withNoBlockUsed value instead of
		// being counted up here.
		SetCurrentProgress(victoryDesc.m_withNoBlockUsed);

		if (victoryDesc.m_withNoBlockUsed >= m_victoryTimes)
			Achieve();
	}

	/// <summary>
	/// Losing chains do not affect this achievement.
	/// </summary>
	public void OnLooseChain(int count) { }
}
