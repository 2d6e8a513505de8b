/*
 * Holds a player's real-time results, a best-shot and a marathon score for each of the Survival,
 * Glory and PvP modes. SetProgress fills one mode's pair from a parsed season item, and Save and
 * Load write and read all six values through an IStorage under matching keys, so a value saved is
 * found again by Load.
 */
using UnityEngine;
using GameMode = MultiPlayerManager.GameMode;

public class RealTimeProgress
{
	public int SurvivalBestShot { get; set; }
	public int SurvivalMarathon { get; set; }
	public int GloryBestShot { get; set; }
	public int GloryMarathon { get; set; }
	public int HotSandalsBestShot { get; set; }
	public int HotSandalsMarathon { get; set; }

	public RealTimeProgress ()
	{

	}

	/// <summary>
	/// Keys are "rt_" plus the enum member's name plus a suffix, for example
	/// "rt_Survival_bestshot"; Load must build exactly the same strings.
	/// </summary>
	public void Save(IStorage storage)
	{
		storage.SetInt ("rt_" + GameMode.Survival + "_bestshot", SurvivalBestShot);
		storage.SetInt ("rt_" + GameMode.Survival + "_marathon", SurvivalMarathon);
		
		storage.SetInt ("rt_" + GameMode.Glory + "_bestshot", GloryBestShot);
		storage.SetInt ("rt_" + GameMode.Glory + "_marathon", GloryMarathon);

		storage.SetInt("rt_" + GameMode.PvP + "_bestshot", HotSandalsBestShot);
		storage.SetInt("rt_" + GameMode.PvP + "_marathon", HotSandalsMarathon);
	}

	public void Load(IStorage storage)
	{
		SurvivalBestShot = storage.GetInt ("rt_" + GameMode.Survival + "_bestshot");
		SurvivalMarathon = storage.GetInt ("rt_" + GameMode.Survival + "_marathon");
		
		GloryBestShot = storage.GetInt ("rt_" + GameMode.Glory + "_bestshot");
		GloryMarathon = storage.GetInt ("rt_" + GameMode.Glory + "_marathon");

		HotSandalsBestShot = storage.GetInt("rt_" + GameMode.PvP + "_bestshot");
		HotSandalsMarathon = storage.GetInt("rt_" + GameMode.PvP + "_marathon");
	}

	/// <summary>
	/// Clears only the in-memory values; stored values stay until the next Save.
	/// </summary>
	public void Reset()
	{
		SurvivalBestShot = SurvivalMarathon = GloryBestShot = GloryMarathon = HotSandalsBestShot = HotSandalsMarathon = 0;
	}

	/// <summary>
	/// Only the given mode's two values are replaced; PvP results go into the HotSandals pair, and
	/// any other mode goes to Assert.Throw without changing a value.
	/// </summary>
	public void SetProgress(GameMode mode, CurrentSeasonParsingItem res)
	{
		CurrentSeasonParsingItem.PlayerProgress player = res.m_player;

		switch (mode)
		{
		case GameMode.Survival:
			SurvivalBestShot = player.m_bestShotResult;
			SurvivalMarathon = player.m_marathonResult;
			break;
		case GameMode.Glory:
			GloryBestShot = player.m_bestShotResult;
			GloryMarathon = player.m_marathonResult;
			break;
		case GameMode.PvP:
			HotSandalsBestShot = player.m_bestShotResult;
			HotSandalsMarathon = player.m_marathonResult;
			break;
		default:
			Assert.Throw("Unknown RT mode " + mode);
			break;
		}
	}
}
