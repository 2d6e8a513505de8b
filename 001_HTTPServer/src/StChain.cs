using System;
using System.Collections.Generic;

/// <summary>
/// Current and best win, loss and combo streaks. Merge keeps the maximum of these values rather
/// than adding them.
/// </summary>
public class StChain
{
    public enum Key
    {
        st_vict_chain,
        st_lose_chain,
        st_vict_maxchain,
        st_lose_maxchain,
        st_gore_chain,
        st_max_combo_chain,
        st_max_master_combo4_chain,
        st_max_master_combo6_chain,
        st_max_grand_master_combo_chain,
    }

    // prefix st_ so that keys do not conflict with keys of OTHER implementations of IStorable
    private Dictionary<Key, int> m_values = new Dictionary<Key, int>();

    public StChain()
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
