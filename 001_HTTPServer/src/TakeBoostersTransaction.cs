/*
 * Grants boosters from a server reply: each positive count goes into the inventory, the deposit
 * revision is stored, and the base then clears the pending ID.
 */
#define NOT_IG_FREE
#define MP_CLIENT
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class TakeBoostersTransaction : Transaction
{
	public TakeBoostersTransaction()
	{
	}
	
	[Conditional("DEBUG_TAKE_BOOSTERS_TRANSACTION")]
	static void Log(string msg)
	{
	}

	public override void DoLastOperation(int transactionID, ParsingItem res)
	{
		if(res != null)
		{
			BoostersParsingItem pi = res as BoostersParsingItem;
			foreach(KeyValuePair<int, int> pair in pi.m_boosters)
			{
				// Zero or negative counts are skipped.
				if(pair.Value > 0)	
					Profile.Instance.GetInventory().AddBooster(pair.Key, pair.Value);
			}
			Profile.Instance.GetCurrentSettings().SetDepositRevision(pi.m_revision);
		}
		base.DoLastOperation(transactionID, res);
	}

	public override ParsingItem CreateFromDictionary(IDictionary ht)
	{
		BoostersParsingItem item = new BoostersParsingItem();
		// Null means the dictionary could not be parsed.
		if(item.CreateFromDictionary(ht))
			return item;
		return null;
	}

}
