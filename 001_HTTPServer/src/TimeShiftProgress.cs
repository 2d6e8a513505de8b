/// <summary>
/// Tracks player scores for two game modes across four arenas, each arena chosen by level type: one
/// mode keeps only a best score per arena, the other also keeps a running score, a checkpoint
/// counter and four per-checkpoint bests. The AddNewScore overloads update an arena's record and
/// the mode-wide totals together, so the totals move in step with the arena bests. Save and Load
/// walk every arena and then the four totals through an IStorage, using string keys built from mode
/// and level type, so both must build the same keys to round-trip. SetSurvival and SetGlory
/// overwrite the in-memory values from parsed season data without touching storage.
/// </summary>
[System.Serializable]
public class TimeShiftProgress : IStorable
{
	public class LevelProgress : IStorable
	{
		public int BestScore { get; set; }

		private string BestScoreKey { get; set; }

		public LevelProgress(TimeShiftManager.GameMode gameMode, GameManager.LevelType levelType)
		{
			// The key joins the mode enum's name with the level's numeric value, so Glory with a
			// level value of 2 gives "ts_Glory_2_best_score"; renaming an enum member or
			// renumbering a level changes the key and orphans saved data.
			BestScoreKey = "ts_" + gameMode + "_" + (int)levelType + "_best_score";
		}

		public virtual void Save(IStorage storage)
		{
			storage.SetInt(BestScoreKey, BestScore);
		}

		public virtual void Load(IStorage storage)
		{
			BestScore = storage.GetInt(BestScoreKey);
		}

		/// <summary>
		/// Keeps the maximum: only a strictly greater score replaces the best, so a tie returns
		/// false and leaves the value as it was.
		/// </summary>
		public bool UpdateBestScore(int newScore)
		{
			if (newScore > BestScore)
			{
				BestScore = newScore;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Virtual so the survival subclass can clear its extra fields while still clearing the
		/// best score through base.Reset.
		/// </summary>
		public virtual void Reset()
		{
			BestScore = 0;
		}
	}

	/// <summary>
	/// Adds a run in progress: CurScore accumulates across checkpoints, and CurCheckPoint indexes
	/// CheckPointBestScore, kept within 0..3 by AddNewScore's wrap.
	/// </summary>
	public class LevelSurvivalProgress : LevelProgress
	{
		public int CurScore { get; set; }

		public int CurCheckPoint { get; set; }

		public int[] CheckPointBestScore { get; set; }

		private string CurScoreKey { get; set; }

		private string CurCheckPointKey { get; set; }

		private string CheckPointBestScoreKey { get; set; }

		public LevelSurvivalProgress(TimeShiftManager.GameMode gameMode, GameManager.LevelType levelType)
			: base(gameMode, levelType)
		{
			// Four slots match the checkpoint counter's wrap after index 3; Save, Load and Reset
			// loop over Length, so they follow this size.
			CheckPointBestScore = new int[4];
			CurScoreKey = "ts_" + gameMode + "_" + (int)levelType + "_cur_score";
			CurCheckPointKey = "ts_" + gameMode + "_" + (int)levelType + "_cur_cp";
			// The trailing underscore leaves room for the slot index appended per checkpoint,
			// giving keys ending "_best_score_0" to "_best_score_3", distinct from the base key
			// ending "_best_score".
			CheckPointBestScoreKey = "ts_" + gameMode + "_" + (int)levelType + "_best_score_";
		}

		/// <summary>
		/// There is no bounds check, so a checkPoint outside 0..3 throws IndexOutOfRangeException;
		/// it uses the same strict-greater rule as UpdateBestScore.
		/// </summary>
		public bool UpdateCheckPointBestScore(int checkPoint, int newScore)
		{
			if (newScore > CheckPointBestScore[checkPoint])
			{
				CheckPointBestScore[checkPoint] = newScore;
				return true;
			}
			return false;
		}

		public int GetCheckPointBestScore(int checkPoint)
		{
			return CheckPointBestScore[checkPoint];
		}

		public override void Save(IStorage storage)
		{
			// The base call writes the overall best score first, so one call persists the whole
			// arena.
			base.Save(storage);
			storage.SetInt(CurScoreKey, CurScore);
			storage.SetInt(CurCheckPointKey, CurCheckPoint);
			for (int i = 0; i < CheckPointBestScore.Length; i++)
			{
				storage.SetInt(CheckPointBestScoreKey + i, CheckPointBestScore[i]);
			}
		}

		public override void Load(IStorage storage)
		{
			base.Load(storage);
			CurScore = storage.GetInt(CurScoreKey);
			CurCheckPoint = storage.GetInt(CurCheckPointKey);
			for (int i = 0; i < CheckPointBestScore.Length; i++)
			{
				CheckPointBestScore[i] = storage.GetInt(CheckPointBestScoreKey + i);
			}
		}

		public override void Reset()
		{
			base.Reset();
			CurScore = 0;
			CurCheckPoint = 0;
			for (int i = 0; i < CheckPointBestScore.Length; i++)
			{
				CheckPointBestScore[i] = 0;
			}
		}
	}

	public int SurvivalBestShot { get; private set; }

	public int SurvivalMarathon { get; private set; }

	public LevelSurvivalProgress SurvivalArena01 { get; private set; }

	public LevelSurvivalProgress SurvivalArena02 { get; private set; }

	public LevelSurvivalProgress SurvivalArena03 { get; private set; }

	public LevelSurvivalProgress SurvivalArena04 { get; private set; }

	public int GloryBestShot { get; private set; }

	public int GloryMarathon { get; private set; }

	public LevelProgress GloryArena01 { get; private set; }

	public LevelProgress GloryArena02 { get; private set; }

	public LevelProgress GloryArena03 { get; private set; }

	public LevelProgress GloryArena04 { get; private set; }

	public TimeShiftProgress()
	{
		SurvivalArena01 = new LevelSurvivalProgress(TimeShiftManager.GameMode.Survival, GameManager.LevelType.Forest);
		SurvivalArena02 = new LevelSurvivalProgress(TimeShiftManager.GameMode.Survival, GameManager.LevelType.Desert);
		SurvivalArena03 = new LevelSurvivalProgress(TimeShiftManager.GameMode.Survival, GameManager.LevelType.Mountain);
		SurvivalArena04 = new LevelSurvivalProgress(TimeShiftManager.GameMode.Survival, GameManager.LevelType.City);
		GloryArena01 = new LevelProgress(TimeShiftManager.GameMode.Glory, GameManager.LevelType.Forest);
		GloryArena02 = new LevelProgress(TimeShiftManager.GameMode.Glory, GameManager.LevelType.Desert);
		GloryArena03 = new LevelProgress(TimeShiftManager.GameMode.Glory, GameManager.LevelType.Mountain);
		GloryArena04 = new LevelProgress(TimeShiftManager.GameMode.Glory, GameManager.LevelType.City);
		SurvivalBestShot = 0;
		SurvivalMarathon = 0;
		GloryBestShot = 0;
		GloryMarathon = 0;
	}

	/// <summary>
	/// Every score adds to GloryMarathon, while GloryBestShot grows only by the improvement over
	/// the old best, which is read before it is overwritten. Starting from zeroed values,
	/// GloryBestShot therefore equals the sum of the four arena bests. Example: best 50, score 80
	/// adds 30 and sets best to 80; a later score of 40 adds nothing and returns false.
	/// </summary>
	public bool AddNewScore(GameManager.LevelType levelType, int score)
	{
		LevelProgress gloryProgress = GetGloryProgress(levelType);
		bool result = false;
		GloryMarathon += score;
		if (score > gloryProgress.BestScore)
		{
			GloryBestShot += score - gloryProgress.BestScore;
			gloryProgress.BestScore = score;
			result = true;
		}
		return result;
	}

	/// <summary>
	/// The score is recorded against the arena's stored CurCheckPoint and added to the running
	/// CurScore, and the best and SurvivalBestShot grow by the running total's improvement.
	/// Example: CurScore 30, best 70, score 50 gives CurScore 80, SurvivalBestShot plus 10, best
	/// 80, and a return of true.
	/// </summary>
	public bool AddNewScore(GameManager.LevelType levelType, int curCheckPoint, int score)
	{
		LevelSurvivalProgress survivalProgress = GetSurvivalProgress(levelType);
		survivalProgress.UpdateCheckPointBestScore(survivalProgress.CurCheckPoint, score);
		bool result = false;
		SurvivalMarathon += score;
		survivalProgress.CurScore += score;
		if (survivalProgress.CurScore > survivalProgress.BestScore)
		{
			SurvivalBestShot += survivalProgress.CurScore - survivalProgress.BestScore;
			survivalProgress.BestScore = survivalProgress.CurScore;
			result = true;
		}
		// After checkpoint index 3 the run ends: the counter and running score return to zero, so
		// the next score starts a new run at checkpoint 0; otherwise the counter advances by one.
		// The reset comes after the best update, so the finished run's total has already been
		// counted.
		if (survivalProgress.CurCheckPoint >= 3)
		{
			survivalProgress.CurCheckPoint = 0;
			survivalProgress.CurScore = 0;
		}
		else
		{
			survivalProgress.CurCheckPoint++;
		}
		return result;
	}

	/// <summary>
	/// Maps each of the four level types to its arena; any other value goes to Assert.Throw, and
	/// null is returned after it.
	/// </summary>
	public LevelSurvivalProgress GetSurvivalProgress(GameManager.LevelType levelType)
	{
		switch (levelType)
		{
		case GameManager.LevelType.Forest:
			return SurvivalArena01;
		case GameManager.LevelType.Desert:
			return SurvivalArena02;
		case GameManager.LevelType.Mountain:
			return SurvivalArena03;
		case GameManager.LevelType.City:
			return SurvivalArena04;
		default:
			Assert.Throw("Unknown level type " + levelType, null);
			return null;
		}
	}

	public LevelProgress GetGloryProgress(GameManager.LevelType levelType)
	{
		switch (levelType)
		{
		case GameManager.LevelType.Forest:
			return GloryArena01;
		case GameManager.LevelType.Desert:
			return GloryArena02;
		case GameManager.LevelType.Mountain:
			return GloryArena03;
		case GameManager.LevelType.City:
			return GloryArena04;
		default:
			Assert.Throw("Unknown level type " + levelType, null);
			return null;
		}
	}

	/// <summary>
	/// Arenas are written first, then the four totals under keys such as "ts_Survival_bestshot";
	/// any change to a key here must be mirrored in Load.
	/// </summary>
	public void Save(IStorage storage)
	{
		SurvivalArena01.Save(storage);
		SurvivalArena02.Save(storage);
		SurvivalArena03.Save(storage);
		SurvivalArena04.Save(storage);
		GloryArena01.Save(storage);
		GloryArena02.Save(storage);
		GloryArena03.Save(storage);
		GloryArena04.Save(storage);
		storage.SetInt("ts_" + TimeShiftManager.GameMode.Survival + "_bestshot", SurvivalBestShot);
		storage.SetInt("ts_" + TimeShiftManager.GameMode.Survival + "_marathon", SurvivalMarathon);
		storage.SetInt("ts_" + TimeShiftManager.GameMode.Glory + "_bestshot", GloryBestShot);
		storage.SetInt("ts_" + TimeShiftManager.GameMode.Glory + "_marathon", GloryMarathon);
	}

	/// <summary>
	/// Every field, including the checkpoint slots, is replaced from storage rather than merged
	/// with the values in memory.
	/// </summary>
	public void Load(IStorage storage)
	{
		SurvivalArena01.Load(storage);
		SurvivalArena02.Load(storage);
		SurvivalArena03.Load(storage);
		SurvivalArena04.Load(storage);
		GloryArena01.Load(storage);
		GloryArena02.Load(storage);
		GloryArena03.Load(storage);
		GloryArena04.Load(storage);
		SurvivalBestShot = storage.GetInt("ts_" + TimeShiftManager.GameMode.Survival + "_bestshot");
		SurvivalMarathon = storage.GetInt("ts_" + TimeShiftManager.GameMode.Survival + "_marathon");
		GloryBestShot = storage.GetInt("ts_" + TimeShiftManager.GameMode.Glory + "_bestshot");
		GloryMarathon = storage.GetInt("ts_" + TimeShiftManager.GameMode.Glory + "_marathon");
	}

	/// <summary>
	/// Survival arenas also clear their run state and checkpoint bests here; the stored values stay
	/// as they are until Save is called.
	/// </summary>
	public void Reset()
	{
		SurvivalArena01.Reset();
		SurvivalArena02.Reset();
		SurvivalArena03.Reset();
		SurvivalArena04.Reset();
		GloryArena01.Reset();
		GloryArena02.Reset();
		GloryArena03.Reset();
		GloryArena04.Reset();
		SurvivalBestShot = 0;
		SurvivalMarathon = 0;
		GloryBestShot = 0;
		GloryMarathon = 0;
	}

	/// <summary>
	/// Copies the survival totals, arena bests, running scores and checkpoint counters from the
	/// parsed data; the per-checkpoint bests are not set and keep their current values.
	/// </summary>
	public void SetSurvival(CurrentSeasonParsingItem res)
	{
		CurrentSeasonParsingItem.PlayerProgress m_player = res.m_player;
		SurvivalBestShot = m_player.m_bestShotResult;
		SurvivalMarathon = m_player.m_marathonResult;
		SurvivalArena01.BestScore = m_player.m_arena01BestScore;
		SurvivalArena02.BestScore = m_player.m_arena02BestScore;
		SurvivalArena03.BestScore = m_player.m_arena03BestScore;
		SurvivalArena04.BestScore = m_player.m_arena04BestScore;
		SurvivalArena01.CurScore = m_player.m_arena01CurScore;
		SurvivalArena02.CurScore = m_player.m_arena02CurScore;
		SurvivalArena03.CurScore = m_player.m_arena03CurScore;
		SurvivalArena04.CurScore = m_player.m_arena04CurScore;
		SurvivalArena01.CurCheckPoint = m_player.m_arena01CheckPoint;
		SurvivalArena02.CurCheckPoint = m_player.m_arena02CheckPoint;
		SurvivalArena03.CurCheckPoint = m_player.m_arena03CheckPoint;
		SurvivalArena04.CurCheckPoint = m_player.m_arena04CheckPoint;
	}

	/// <summary>
	/// Reads the same player fields as SetSurvival for totals and bests, but not the running-score
	/// or checkpoint fields, which glory arenas lack.
	/// </summary>
	public void SetGlory(CurrentSeasonParsingItem res)
	{
		CurrentSeasonParsingItem.PlayerProgress m_player = res.m_player;
		GloryBestShot = m_player.m_bestShotResult;
		GloryMarathon = m_player.m_marathonResult;
		GloryArena01.BestScore = m_player.m_arena01BestScore;
		GloryArena02.BestScore = m_player.m_arena02BestScore;
		GloryArena03.BestScore = m_player.m_arena03BestScore;
		GloryArena04.BestScore = m_player.m_arena04BestScore;
	}
}
