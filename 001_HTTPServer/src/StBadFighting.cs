using System;
using System.Collections.Generic;

/// <summary>
/// Counters for harm the player received.
/// </summary>
public class StBadFighting
{
    public enum Key
    {
        st_received_damage,
        st_stun_normal,
        st_lost_blood,
        st_punch_block,
        st_stuned_mace,
        st_flight_distance,
        st_stun_stars,

    }

    // prefix st_ so that keys do not conflict with keys of OTHER implementations of IStorable
    private Dictionary<Key, int> m_values = new Dictionary<Key, int>();

    public StBadFighting()
    {
        var count = Enum.GetValues(typeof(Key)).Length;
        for (int i = 0; i < count; i++)
        {
            m_values.Add((Key)i, 0);
        }
    }

    public Dictionary<Key, int> GetValues()
    {
        return m_values;
    }

}
