/*
 * Builds a balance award record from a loosely typed dictionary. It reads eleven integer fields,
 * each stored under a fixed snake_case key, and gives back null instead of a partial record if any
 * read fails.
 */
using System.Collections;
using System.Collections.Generic;

public class BalanceAwardParsingItem
{
	public int m_level;
	public int m_balanceVersion;
	public int m_denariiWinTimeshift;
	public int m_denariiStarPvp;
	public int m_expKillPvp;
	public int m_expWinPvp;
	public int m_expWinTimeshift;
	public int m_denariiKillPvp;
	public int m_expStarPvp;
	public int m_goldWinPvp;
	public int m_goldWinTimeshift;

	/// <summary>
	/// Reads the keys one by one, straight into the new object's fields. The first GetInt that
	/// returns false stops parsing and returns null, so callers get either a record with every
	/// field read or nothing. The values already read are discarded.
	/// </summary>
	public static BalanceAwardParsingItem CreateFromDictionary(IDictionary parameters)
	{
		BalanceAwardParsingItem balanceAwardItem = new BalanceAwardParsingItem();

		if (!parameters.GetInt("level", out balanceAwardItem.m_level, true))
		{
			return null;
		}
		if (!parameters.GetInt("balance_version", out balanceAwardItem.m_balanceVersion, true))
		{
			return null;
		}
		if (!parameters.GetInt("denarii_win_timeshift", out balanceAwardItem.m_denariiWinTimeshift, true))
		{
			return null;
		}
		if (!parameters.GetInt("denarii_star_pvp", out balanceAwardItem.m_denariiStarPvp, true))
		{
			return null;
		}
		if (!parameters.GetInt("exp_kill_pvp", out balanceAwardItem.m_expKillPvp, true))
		{
			return null;
		}
		if (!parameters.GetInt("exp_win_pvp", out balanceAwardItem.m_expWinPvp, true))
		{
			return null;
		}
		if (!parameters.GetInt("exp_win_timeshift", out balanceAwardItem.m_expWinTimeshift, true))
		{
			return null;
		}
		if (!parameters.GetInt("denarii_kill_pvp", out balanceAwardItem.m_denariiKillPvp, true))
		{
			return null;
		}
		if (!parameters.GetInt("exp_star_pvp", out balanceAwardItem.m_expStarPvp, true))
		{
			return null;
		}
		if (!parameters.GetInt("gold_win_pvp", out balanceAwardItem.m_goldWinPvp, true))
		{
			return null;
		}
		if (!parameters.GetInt("gold_win_timeshift", out balanceAwardItem.m_goldWinTimeshift, true))
		{
			return null;
		}
		return balanceAwardItem;
	}
}
