/*
 * Holds one integer counter for each general statistic, plus two dates: the start day and the last
 * day played. The constructor sets every key to 0 and both dates to the current time. Callers then
 * read and change counters through the dictionary that GetValues returns, while the dates have
 * their own accessors.
 */
using System;
using System.Collections.Generic;

public class StGeneral
{
    public enum Key
    {
        st_game_time = 0,
        st_fight_all,
        st_vict_all,
        st_vict_fighting,
        st_vict_fighting_time,
        st_vict_stonecutter,
        st_vict_stonecutter_time,
        st_vict_no_block,
        st_vict_no_super,      // без суперов
        st_vict_with_handfight,// с разоружением врагов
        st_vict_no_enemies_harmed, // без урона врагам
        st_def_fighting,
        st_def_fighting_standart,
        st_def_fighting_time,
        st_def_stonecutter,
        st_def_stonecutter_time,
        st_death_count,
        st_stars_count,
        st_treble_stars_count,
        st_achievement_count,
        st_money_sum,     // серебро всего
        st_money_spent_sum, // серебра потрачено
        st_gold_sum,
        st_gold_spent_sum, 
        st_exp_sum,
	    st_remit,

		st_meters_run, 
		st_calories,
		st_day_in_row,

	    st_used_different_weapons, 
	    st_different_heads_collected, 
    }

    private DateTime m_dayBegin;
    /// <summary>
    /// Storage key under which StatisticsStore saves and loads the start day; the last-day key
    /// below is used the same way.
    /// </summary>
    public static string sm_dayBegin = "st_day_begin";
    private DateTime m_lastDayGame;
    public static string sm_lastDayGame = "st_last_day_game";
    // prefix st_ so that keys do not conflict with keys of OTHER implementations of IStorable
    private Dictionary<Key, int> m_values = new Dictionary<Key, int>();

    public StGeneral()
    {
        // Keys are added by casting 0..count-1 to Key, which covers every member only while the
        // enum values stay contiguous from 0. An explicit gap would add an unnamed value and leave
        // a named member without an entry.
        var count = Enum.GetValues(typeof(Key)).Length;
        for (int i = 0; i < count; i++)
        {
            m_values.Add((Key)i, 0);
        }
        m_dayBegin = DateTime.Now;
        m_lastDayGame = DateTime.Now;
    }

    public Dictionary<Key, int> GetValues()
    {
        return m_values;
    }

    public DateTime GetDayBegin()
    {
        return m_dayBegin;
    }

    public void SetDayBegin(DateTime dayBegin)
    {
        m_dayBegin = dayBegin;
    }

    public DateTime GetLastDayGame()
    {
        return m_lastDayGame;
    }

    public void SetLastDayGame(DateTime lastDayGame)
    {
        m_lastDayGame = lastDayGame;
    }
    
    /// <summary>
    /// Overwrites the achievement counter instead of adding to it.
    /// </summary>
    public void SetCountAchived(int count)
    {
        m_values[Key.st_achievement_count] = count;
    }

}
