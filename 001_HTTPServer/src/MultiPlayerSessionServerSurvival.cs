using LORROTEC.MultiplayerCommands;
using System.Collections;

public class MultiPlayerSessionServerSurvival : MultiPlayerSessionServer
{
	private MultiPlayerSessionSurvivalDesc m_survivalDesc;

	public MultiPlayerSessionServerSurvival(MultiPlayerSessionSurvivalDesc desc, int arenaType) :
		base(arenaType)
	{
		m_survivalDesc = desc;
		m_lobby = new LobbySurvival();
	}

	#region Interface realization

	public override string GetCurLevelName()
	{
		return m_survivalDesc.GetScene( ArenaType );
	}

	#endregion

	#region Handlers
	protected override void OnPlayerRemoved(PlayerInfo playerInfo)
	{
		if (m_mpManager.GetGameType() == SM_NetworkCore.GameType.Host)
		{
			CharacterHuman character = GetHumanById(playerInfo.Id);
			Hashtable statisticHT = SingletonGameObject<GameManager>.Instance.GetCurrentSession().GetRTCharacterStatistic(character).Statistic.GetHashTableResults();

			Hashtable stats = new Hashtable();
			stats.Add("score", statisticHT[StRealTime.Key.sc_score]);
			HTTPServer.Multiplayer.SendHostResult(playerInfo.MpuId, 0, GameManager.State.MPRealTimeMode, LevelType, 0, stats, statisticHT, OnSendSurvivalResult);
		}

		base.OnPlayerRemoved(playerInfo);
	}
	private void OnSendSurvivalResult(HTTPServer.Error error, Hashtable statistic, bool isNewBestScore)
	{
		if (error != HTTPServer.Error.None)
		{

		}
	}
	#endregion
}
