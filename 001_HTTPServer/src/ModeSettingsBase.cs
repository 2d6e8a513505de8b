/*
 * Base settings for a game mode: its skills, the selected weapon, armor and booster IDs, and a
 * season number saved under a key prefixed by the mode name. Nested ModeRankComparer remembers the
 * last and previous ranks for marathon and best-shot play and reports which way a rank moved.
 * WinnerAward turns award amounts into a translated message and grants them to the profile, and
 * GetWinnerAwardConfig maps a place to one award in an AwardConfig. LoadList and SaveList store
 * integer lists under indexed keys.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

[System.Serializable]
public class ModeSettingsBase
{
	[SerializeField] private Skills m_skills = new Skills();

	public class ModeRankComparer
	{
		/// <summary>
		/// Full keys put "m_" or "bs_" before these and the caller's key after them.
		/// </summary>
		private const string sm_prevRank = "mode_prev_rank_";
		private const string sm_lastRank = "mode_last_rank_";
		#region Serializated properties
		private int LastRankMarathon { get; set; }
		private int PrevRankMarathon { get; set; }
		private int LastRankBestShot { get; set; }
		private int PrevRankBestShot { get; set; }
		#endregion
		#region Serializator stuff
		public ModeRankComparer()
		{		
			// int.MaxValue marks a rank not yet recorded; the comparison properties return 0 while
			// the previous rank holds it.
			LastRankMarathon = int.MaxValue;
			PrevRankMarathon = int.MaxValue;
			LastRankBestShot = int.MaxValue;
			PrevRankBestShot = int.MaxValue;
		}
		public void Save(IStorage storage, string key)
		{
			storage.SetInt("m_" + sm_lastRank + key, LastRankMarathon);
            storage.SetInt("m_" + sm_prevRank + key, PrevRankMarathon);
			storage.SetInt("bs_" + sm_lastRank + key, LastRankBestShot);
			storage.SetInt("bs_" + sm_prevRank + key, PrevRankBestShot);

		}

        public void Load(IStorage storage, string key)
        {
            LastRankMarathon = storage.GetInt("m_" + sm_lastRank + key, LastRankMarathon);
            PrevRankMarathon = storage.GetInt("m_" + sm_prevRank + key, PrevRankMarathon);
			LastRankBestShot = storage.GetInt("bs_" + sm_lastRank + key, LastRankBestShot);
			PrevRankBestShot = storage.GetInt("bs_" + sm_prevRank + key, PrevRankBestShot);
		}
		#endregion
		#region Menu API
		/// <summary>
		/// Copies the last ranks into the previous ones, so DetectRankChanges returns 0 until a new
		/// rank arrives.
		/// </summary>
		public void EndBattle()
		{
			PrevRankMarathon = LastRankMarathon;
			PrevRankBestShot = LastRankBestShot;
		}

		public void Reset()
		{
			LastRankMarathon = int.MaxValue;
			PrevRankMarathon = int.MaxValue;
			LastRankBestShot = int.MaxValue;
			PrevRankBestShot = int.MaxValue;
		}
		/// <summary>
		/// Records currentRank only when it differs from the last one, moving the old last rank
		/// into previous. The result is previous.CompareTo(last): previous 10 and current 7 give 1,
		/// previous 7 and current 10 give -1.
		/// </summary>
		public int DetectRankChanges(int currentRank, bool isBestShot)
		{
			if (isBestShot)
			{
				if (LastRankBestShot != currentRank)
				{
					PrevRankBestShot = LastRankBestShot;
					LastRankBestShot = currentRank;
				}
				return RankCompareBestShot;
			}

			if (LastRankMarathon != currentRank)
			{
				PrevRankMarathon = LastRankMarathon;
				LastRankMarathon = currentRank;
			}
			return RankCompareMarathon;
		}

		int RankCompareMarathon
		{
			get
			{
				if (PrevRankMarathon == int.MaxValue)
					return 0;
				return PrevRankMarathon.CompareTo(LastRankMarathon);
			}
		}
		int RankCompareBestShot
		{
			get
			{
				if (PrevRankBestShot == int.MaxValue)
					return 0;
				return PrevRankBestShot.CompareTo(LastRankBestShot);
			}
		}
		#endregion
	}

	[Serializable]
	public class WinnerAward
	{
		public int m_boosterEachType = 1;
		public int m_randomBoosters = 1;
		public int m_gold = 1;

		public string m_textureId = string.Empty;

		public string m_facebookLinkName = string.Empty;
		public string m_facebookLinkToImage = string.Empty;

		/// <summary>
		/// Joins the nonzero parts with the translated "and" label, e.g. booster text, then the
		/// "and" label, then gold text when random boosters are 0.
		/// </summary>
		public string GetTranslatedMessage()
		{
			string mes = string.Empty;

			if (m_boosterEachType > 0)
			{
				mes += "lbl_award_booster_each_type".Translate()
					.Replace("{n}", m_boosterEachType.ToString());
			}
			if (m_randomBoosters > 0)
			{
				if (!string.IsNullOrEmpty(mes))
					mes += " " + "lbl_and".Translate() + " ";

				mes += "lbl_award_random_boosters".Translate()
					.Replace("{n}", m_randomBoosters.ToString());
			}
			if (m_gold > 0)
			{
				if (!string.IsNullOrEmpty(mes))
					mes += " " + "lbl_and".Translate() + " ";

				mes += "lbl_award_gold".Translate()
					.Replace("{n}", m_gold.ToString());
			}
			return mes;
		}
		public void AddToProfile()
		{
			List<ShopItemBooster> boosters = Singleton<ShopManager>.Instance.GetBoosters();

			if (m_boosterEachType > 0)
			{
				boosters.ForEach(i => i.Buy(null, m_boosterEachType));
			}
			if (m_randomBoosters > 0)
			{
				// Integer Random.Range excludes its upper bound, so each index falls within 0 to
				// boosters.Count - 1; the same booster can be picked twice.
				List<int> ids = new List<int>();
				for (int i = 0; i < m_randomBoosters; i++)
					ids.Add(UnityEngine.Random.Range(0, boosters.Count));

				foreach (int id in ids)
					boosters[id].Buy(null, 1);
			}

			// Gold is added whatever its amount, then the whole profile is saved.
			SingletonGameObject<Profile>.Instance.GetMoney().AddGold(m_gold);
			SingletonGameObject<Profile>.Instance.SaveAll();
		}
	}

	[Serializable]
	protected class AwardConfig
	{
		public WinnerAward m_worldWinner1 = new WinnerAward();
		public WinnerAward m_worldWinner2 = new WinnerAward();
		public WinnerAward m_worldWinner3 = new WinnerAward();
		public WinnerAward m_othersWorldWinner = new WinnerAward();

		public WinnerAward m_regionWinner1 = new WinnerAward();
		public WinnerAward m_regionWinner2 = new WinnerAward();
		public WinnerAward m_regionWinner3 = new WinnerAward();
	}


	public ModeSettingsBase() { }
	public ModeSettingsBase(string mode)
	{
		// The field initializer runs before this body, so mode "x" gives the key "xcur_season".
		m_currentSeasonNumber = mode + m_currentSeasonNumber;
	}

	public Skills Skills
	{
		get { return m_skills; }
		set { m_skills = value; }
	}
	public virtual void ResetSkills(int multiplier)
	{
		Skills.Reset();
	}
	
	string m_currentSeasonNumber = "cur_season";
	public int CurrentSeasonNumber
	{
		get;
		set;
	}

	public int WeaponSetID { get; set; }
	
	public int ArmorSetID { get; set; }

	public int FirstBoosterID { get; set; }

	public int SecondBoosterID { get; set; }

	public int ThirdBoosterID { get; set; }

	public int SkillsPoints { get; set; }


	public void ResetBoosters()
	{
		int def = 0;
		
		ThirdBoosterID = def;
		SecondBoosterID = def;
		FirstBoosterID = def;
	}

	/// <summary>
	/// Reads forKey0, forKey1 and so on until the first missing index.
	/// </summary>
	protected void LoadList(IStorage storage, List<int> list, string forKey)
	{
		int i = 0;
		list.Clear();

		while(storage.HasKey(forKey + i))
		{
			list.Add(storage.GetInt(forKey + i));
			i++;
		}
	}
	protected void SaveList(IStorage storage, List<int> list, string forKey)
	{
		int i = 0;
		for(i = 0; i < list.Count; ++i)
		{
			storage.SetInt(forKey + i, list[i]);
		}
		// Deleting the key after the last entry cuts off a longer list saved earlier: saving 3
		// over 5 deletes forKey3, so LoadList stops there.
		storage.DeleteKey(forKey + i);
	}

	public virtual void Load(IStorage storage)
	{
		CurrentSeasonNumber = storage.GetInt(m_currentSeasonNumber, -1);
	}
	public virtual void Save(IStorage storage)
	{
		storage.SetInt(m_currentSeasonNumber, CurrentSeasonNumber);
	}

	/// <summary>
	/// World places 4 to 10 share m_othersWorldWinner, and region awards exist only for places 1 to
	/// 3; any other place goes to Assert.Throw and returns null.
	/// </summary>
	protected WinnerAward GetWinnerAwardConfig(AwardConfig forAwardConfig, bool isWorld, int place)
	{
		if (isWorld)
		{
			switch (place)
			{
				case 1: return forAwardConfig.m_worldWinner1;
				case 2: return forAwardConfig.m_worldWinner2;
				case 3: return forAwardConfig.m_worldWinner3;
				case 4:
				case 5: 
				case 6:
				case 7:
				case 8:
				case 9:
				case 10: return forAwardConfig.m_othersWorldWinner;
				default:
					Assert.Throw("Wrong place " + place + " for World Winner!"); 
					return null;
			}
		}

		switch (place)
		{
			case 1: return forAwardConfig.m_regionWinner1;
			case 2: return forAwardConfig.m_regionWinner2;
			case 3: return forAwardConfig.m_regionWinner3;
			default:
				Assert.Throw("Wrong place " + place + " for Region Winner!");
				return null;
		}
	}
}
