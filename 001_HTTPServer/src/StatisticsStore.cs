/*
 * Adds persistence to Statistics through an IStorage. Each counter is saved as an int under its
 * enum member name, the two dates as strings, helmet and weapon-name sets as per-name 0/1 flags,
 * and inventory weapon lists as ';'-joined strings. Load reads the same keys back in the same
 * shapes, so the save and load code for a category must be changed together. The real-time
 * category is reset but neither saved nor loaded. Several steps act on lists held by the Profile
 * singleton rather than on this object.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class StatisticsStore : Statistics, IStorable
{
    public StatisticsStore()
        : base() { }


	/// <summary>
	/// Categories are written one after another under flat keys, so enum member names double as
	/// storage keys and must stay distinct across categories.
	/// </summary>
	public void Save(IStorage storage)
	{
		SaveGeneral(storage);
    	SaveGoodFighting(storage);
    	SaveBadFighting(storage);
    	SaveCrowd(storage);
    	SaveInventory(storage);
    	SaveChain(storage);
		SaveTraps(storage);
    }

    /// <summary>
    /// Each loader overwrites every key of its category from storage, so values held in memory
    /// before the call do not survive.
    /// </summary>
    public void Load(IStorage storage)
    {
		 LoadGeneral(storage);
    	 LoadGoodFighting(storage);
    	 LoadBadFighting(storage);
    	 LoadCrowd(storage);
    	 LoadInventory(storage);
    	 LoadChain(storage);
		 LoadTraps(storage);
    }

    /// <summary>
    /// Replaces every category with a fresh zero-filled object. It then empties the helmet list of
    /// the Profile's Statistics, which need not be this object, and the Profile's two weapon-name
    /// lists.
    /// </summary>
    public void Reset()
    {
        m_general = new StGeneral();
        m_goodFighting = new StGoodFighting();
        m_badFighting = new StBadFighting();
        m_crowd = new StCrowd();
        m_inventory = new StInventory();
		m_traps = new StTraps();
        m_chain = new StChain();
      
		m_multiplayer = new StRealTime();
        SingletonGameObject<Profile>.Instance.GetStatistics().GetCollectedHelmetsFromCutoffHeads().Clear();

		SingletonGameObject<Profile>.Instance.GetNamesDifferentUsedWeapons().Clear();
		SingletonGameObject<Profile>.Instance.GetNamesDifferentWeaponsKilled().Clear();
    }

	private void SaveGeneral(IStorage storage)
	{
		var values = m_general.GetValues();
		foreach (var item in values)
		{
			// Counters are written under the bare enum name, for example st_day_in_row, which is
			// the key LoadGeneral reads.
			storage.SetInt(item.Key.ToString(), item.Value);
		}
		// store DateTime as string, in the ISO form that DateTime.Parse reads in every locale

		storage.SetString (StGeneral.sm_dayBegin, m_general.GetDayBegin().Date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
		storage.SetString (StGeneral.sm_lastDayGame, m_general.GetLastDayGame().Date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));

		List<string> helmetsFromCatoffHeadsCollected = SingletonGameObject<Profile>.Instance.GetStatistics().GetCollectedHelmetsFromCutoffHeads();
		// Names from the AI helmet list are saved, the same list that loading reads. Every helmet
		// flag is written, so a cleared entry is overwritten with 0 in storage.
		foreach (var helmetAI in SingletonGameObject<Profile>.Instance.GetNamesAllAIHelmets())
		{
			storage.SetInt(helmetAI, helmetsFromCatoffHeadsCollected.Contains(helmetAI) ? 1 : 0);
		}

		List<string> diff_used = SingletonGameObject<Profile>.Instance.GetNamesDifferentUsedWeapons();
		foreach (var diffU in SingletonGameObject<Profile>.Instance.GetNamesAllWeapons())
		{
			// Writes one flag per known weapon name with the diff_used_ prefix: 1 when the name is
			// in the used list, 0 otherwise. Names missing from the full weapon list are not
			// saved.
			storage.SetInt("diff_used_" + diffU, diff_used.Contains(diffU) ? 1 : 0);
		}

		List<string> diff_killed = SingletonGameObject<Profile>.Instance.GetNamesDifferentWeaponsKilled();
		foreach (var diffU in SingletonGameObject<Profile>.Instance.GetNamesAllWeapons())
		{
			// Same scheme with the diff_killed_ prefix for the list of weapons used for kills.
			storage.SetInt("diff_killed_" + diffU, diff_killed.Contains(diffU) ? 1 : 0);
		}
	}
	
	private void SaveGoodFighting(IStorage storage)
	{
	    var values = m_goodFighting.GetValues();
	    foreach (var item in values)
        {
            storage.SetInt(item.Key.ToString(), item.Value);
        }
	}
	
	private void SaveBadFighting(IStorage storage)
	{
         var values = m_badFighting.GetValues();
         foreach (var item in values)
         {
             storage.SetInt(item.Key.ToString(), item.Value);
         }
	}
	
	private void SaveCrowd(IStorage storage)
	{
         var values = m_crowd.GetValues();
         foreach (var item in values)
         {
             storage.SetInt(item.Key.ToString(), item.Value);
         }
	}

    private void SaveInventory(IStorage storage)
    {
        var values = m_inventory.GetValues();
        foreach (var item in values)
        {
            storage.SetInt(item.Key.ToString(), item.Value);
        }

        var weapons = m_inventory.GetWeapons();
        foreach (var item in weapons)
        {
            // For example, a list holding the names a and b is saved as a;b.
            if (item.Value.Count != 0)
            {
                // Names are joined with ';', which loading splits back apart. A name that contains
                // ';' would come back split. Empty lists are stored as an empty string and load as empty.
                string res = item.Value.Aggregate((c, v) => c + ";" + v);
                storage.SetString(item.Key.ToString(), res);
            }
            else
            {
                storage.SetString(item.Key.ToString(), "");
            }
        }
    }    

    private void LoadChain(IStorage storage)
	{
	    var values = m_chain.GetValues();
        // Walks keys as 0..Count-1. This matches the enum only while its values are contiguous
        // from 0 and the dictionary holds exactly one entry per key; every other indexed loader
        // here depends on the same condition.
        for (int i = 0; i < values.Count; i++)
        {
            StChain.Key key = (StChain.Key)i;
            values[key] = storage.GetInt(key.ToString());
        }
	}

    private void SaveChain(IStorage storage)
    {
        var i = m_chain.GetValues();
        foreach (var item in i)
        {
            storage.SetInt(item.Key.ToString(), item.Value);
        }
    }

	private void LoadGeneral(IStorage storage)
	{
	     var values = m_general.GetValues();
         for (int i = 0; i < values.Count; i++)
         {
             StGeneral.Key key = (StGeneral.Key)i;
             values[key] = storage.GetInt(key.ToString());
         }
		// A missing date falls back to today, written and then parsed as a short date. A date saved
		// as a short date before is still read in the current locale.
		DateTime dayBegin = DateTime.Parse (storage.GetString (StGeneral.sm_dayBegin, DateTime.Now.ToShortDateString()));
		DateTime lastDayGame = DateTime.Parse (storage.GetString (StGeneral.sm_lastDayGame, DateTime.Now.ToShortDateString ()));
		
		m_general.SetDayBegin (dayBegin);
		m_general.SetLastDayGame (lastDayGame);
		List<string> helmetsFromCatoffHeads = SingletonGameObject<Profile>.Instance.GetStatistics().GetCollectedHelmetsFromCutoffHeads();
		// The Profile's list is emptied first so that only names flagged 1 in storage remain; 0 is
		// passed as the default for a flag that was never saved.
		helmetsFromCatoffHeads.Clear();
		// Helmets are loaded from the AI helmet list, the same list they are saved against.
		foreach (var helmetAI in SingletonGameObject<Profile>.Instance.GetNamesAllAIHelmets())
        {
			if (storage.GetInt(helmetAI, 0) == 1)
				helmetsFromCatoffHeads.Add(helmetAI);
        }

		List<string> diff_used = SingletonGameObject<Profile>.Instance.GetNamesDifferentUsedWeapons();
		// Rebuilt the same way from the diff_used_ flags, with 0 as the default for a name never
		// saved.
		diff_used.Clear();
		foreach (var diffUsed in SingletonGameObject<Profile>.Instance.GetNamesAllWeapons())
		{
			if (storage.GetInt("diff_used_" + diffUsed, 0) == 1)
				diff_used.Add(diffUsed);
		}

		List<string> diff_killed = SingletonGameObject<Profile>.Instance.GetNamesDifferentWeaponsKilled();
		// Rebuilt from the diff_killed_ flags in the same way.
		diff_killed.Clear();
		foreach (var diffKilled in SingletonGameObject<Profile>.Instance.GetNamesAllWeapons())
		{
			if (storage.GetInt("diff_killed_" + diffKilled, 0) == 1)
				diff_killed.Add(diffKilled);
		}
	}
	
	private void LoadGoodFighting(IStorage storage)
	{
	     var values = m_goodFighting.GetValues();
         for (int i = 0; i < values.Count; i++)
         {
             StGoodFighting.Key key = (StGoodFighting.Key)i;
             values[key] = storage.GetInt(key.ToString());
         }
	}
	
	private void LoadBadFighting(IStorage storage)
	{
	     var values = m_badFighting.GetValues();
         for (int i = 0; i < values.Count; i++)
         {
             StBadFighting.Key key = (StBadFighting.Key)i;
             values[key] = storage.GetInt(key.ToString());
         }
	}
	
	private void LoadCrowd(IStorage storage)
	{
	    var values = m_crowd.GetValues();
        for (int i = 0; i < values.Count; i++)
        {
            StCrowd.Key key = (StCrowd.Key)i;
            values[key] = storage.GetInt(key.ToString());
        }
	}

    private void LoadInventory(IStorage storage)
    {
        var values = m_inventory.GetValues();
        for (int i = 0; i < values.Count; i++)
        {
            StInventory.Key key = (StInventory.Key) i;
            values[key] = storage.GetInt(key.ToString());
        }

        var weapons = m_inventory.GetWeapons();
        // Every weapon key gets a new list that replaces the old one. A stored a;b becomes two
        // entries, while null or empty text gives an empty list.
        for (int i = 0; i < weapons.Count; i++)
        {
            StInventory.WeaponKey key = (StInventory.WeaponKey) i;
            var res = storage.GetString(key.ToString());
            weapons[key] = string.IsNullOrEmpty(res) ? new List<string>() : res.Split(';').ToList();
        }
    }
    
    /// <summary>
    /// Overwrites each trap counter from the storage key named after it.
    /// </summary>
    private void LoadTraps(IStorage storage)
	{
	    var values = m_traps.GetValues();
        for (int i = 0; i < values.Count; i++)
        {
            StTraps.Key key = (StTraps.Key)i;
            values[key] = storage.GetInt(key.ToString());
        }
	}
    
    /// <summary>
    /// Writes each trap counter under its enum name; Save calls this last.
    /// </summary>
    private void SaveTraps(IStorage storage)
	{
        var values = m_traps.GetValues();
        foreach (var item in values)
        {
            storage.SetInt(item.Key.ToString(), item.Value);
        }
	}
}
