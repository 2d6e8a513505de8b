/*
 * Holds one integer counter per trap statistic, each seeded to zero so any key can be read or
 * incremented directly.
 */
using System;
using System.Collections.Generic;

public class StTraps
{
    public enum Key
    {
        st_hit_int_foothold,
        st_sent_trap_hands_of_fate,
        st_kill_trap_all,
        st_kill_trap_fire_flame,
        st_kill_trap_vortex,
        st_kill_trap_stake_of_vengence,
        st_kill_trap_hands_of_fate,
        st_kill_trap_foothold,
        st_kill_player_trap_fire_flame,
        st_kill_player_trap_vortex,
        st_kill_player_trap_foothold,
    }

    private Dictionary<Key, int> m_values = new Dictionary<Key, int>();

    public StTraps()
    {
        int keyCount = Enum.GetValues(typeof(Key)).Length;
        for (int i = 0; i < keyCount; i++)
        {
            m_values.Add((Key)i, 0);
        }
    }

    public Dictionary<Key, int> GetValues()
    {
        // Hands out the live dictionary, so changes made by callers persist in this object.
        return m_values;
    }
};
