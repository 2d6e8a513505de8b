/*
 * Holds one integer counter for each Key value, all zero after construction. The counters are read
 * and written through the indexer and exported as a Hashtable keyed by each key's integer value.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class StRealTime
{
    private Dictionary<StRealTime.Key, int> m_values = new Dictionary<StRealTime.Key, int>();
    public StRealTime()
    {
        // Casting 0 to count-1 to Key matches the members only while Key declares no explicit
        // values, because members are then numbered consecutively from 0.
        int count = Enum.GetValues(typeof(StRealTime.Key)).Length;
        for (int i = 0; i < count; ++i)
            m_values.Add((StRealTime.Key)i, 0);
    }

    public Hashtable GetHashTableResults()
    {
        Hashtable a = new Hashtable();

        // Keys become plain ints; for example, sc_wins becomes 0 and sc_kills becomes 1.
        foreach (KeyValuePair<StRealTime.Key, int> keyValue in m_values)
            a.Add((int)keyValue.Key, keyValue.Value);

        return a;
    }

    public int this[StRealTime.Key key]
    {
        // Reading a key that is not in the dictionary throws KeyNotFoundException, while the
        // setter adds it.
        get { return m_values[key]; }
        set { m_values[key] = value; }
    }

    public enum Key
    {
        // SC singleplayer
        sc_wins,
        sc_kills,
        sc_score,
        sc_kills_higher_level,
        sc_cut_off_heads_standard,
        sc_cut_off_heads_thin,
        sc_cut_off_heads_fat,
        sc_cut_off_heads_giant,
        sc_kills_trap_vortex,
        sc_kills_trap_foothold,
        sc_kills_trap_fire_flame,
        sc_kills_trap_stake_of_vengence,
        sc_cut_off_hands_by_sword,
        sc_cut_off_heads_by_mace,
        sc_cut_off_legs_by_sprear,
        sc_kills_in_a_row,
        sc_win_all_trophies,
        // SC mp
        sc_region_champion,
        sc_world_champion,
        // hits of the player's weapons by part
        st_sword_hits_to_head,
        st_sword_hits_to_body,
        st_mace_hits_to_body,
        st_spear_hits_to_body,
    }
}
