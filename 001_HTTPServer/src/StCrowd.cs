using System;
using System.Collections.Generic;

/// <summary>
/// Crowd reaction counters. Only some of these keys merge in multiplayer.
/// </summary>
public class StCrowd
{
    public enum Key
    {
        st_glory_points,
        st_glory_level1,
        st_glory_level2,
        st_rose_leaf_cnt,
        st_booded_crowd,
        st_gifts_crowd,
        st_tears_of_joy, // счётчик слёз радости из 2к-замесов
        st_food,
        st_cash,
        st_earthquake,
        st_bonus_glory,
    }

    // prefix st_ so that keys do not conflict with keys of OTHER implementations of IStorable
    private Dictionary<Key, int> m_values = new Dictionary<Key, int>();

    public StCrowd()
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
