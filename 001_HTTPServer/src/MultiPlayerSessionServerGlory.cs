using LORROTEC.MultiplayerCommands;
using System.Collections;

/// <summary>
/// Glory session run on the host; reports each leaving player's score to the game server as mode 1.
/// </summary>
public class MultiPlayerSessionServerGlory : MultiPlayerSessionServer
{
	private MultiPlayerSessionGloryDesc m_gloryDesc;

	public MultiPlayerSessionServerGlory(MultiPlayerSessionGloryDesc desc, int arenaType) :
		base(arenaType)
	{
		m_gloryDesc = desc;
		m_lobby = new LobbyGlory();
	}

	#region Handlers
	public override string GetCurLevelName()
	{
		return m_gloryDesc.GetScene(ArenaType);
	}

	/// <summary>
	/// Runs on every peer, but only the host reads the statistic and sends it; base removal always
	/// runs afterwards.
	/// </summary>
	protected override void OnPlayerRemoved(PlayerInfo playerInfo)
	{
		if (m_mpManager.GetGameType() == SM_NetworkCore.GameType.Host)
		{
			CharacterHuman character = GetHumanById(playerInfo.Id);
			Hashtable statisticHT = SingletonGameObject<GameManager>.Instance.GetCurrentSession().GetRTCharacterStatistic(character).Statistic.GetHashTableResults();

			Hashtable stats = new Hashtable();
			stats.Add("score", statisticHT[StRealTime.Key.sc_score]);
			// Mode 1 marks a glory result; survival sends 0 and PvP sends 2 through the same call.
			HTTPServer.Multiplayer.SendHostResult(playerInfo.MpuId, 1, GameManager.State.MPRealTimeMode, LevelType, 0, stats, statisticHT, OnSendGloryResult);
		}

		base.OnPlayerRemoved(playerInfo);
	}
	private void OnSendGloryResult(HTTPServer.Error error, Hashtable statistic, bool isNewBestScore)
	{
		if (error != HTTPServer.Error.None)
		{

		}
	}
	#endregion
}
