/*
 * Clears the profile's booster inventory in the first operation. After the reply, records the
 * parsed revision as the profile's deposit revision. Incoming dictionaries are parsed into a
 * BoostersParsingItem.
 */
using System.Collections.Generic;
using System.Diagnostics;

public class MoveBoostersTransaction : Transaction
{

	public MoveBoostersTransaction()
	{
	}

	[Conditional("DEBUG_MOVE_BOOSTERS_TRANSACTION")]
	private static void Log(string msg)
	{
	}

	public override void DoFirstOperation(int transactionID)
	{
		Dictionary<InventoryItem, int> boosters = SingletonGameObject<Profile>.Instance.GetInventory().GetBoosters();
		boosters.Clear();
		base.DoFirstOperation(transactionID);
	}

	public override void DoLastOperation(int transactionID, ParsingItem res)
	{
		if (null != res)
		{
			BoostersParsingItem BoostersParsingItem = res as BoostersParsingItem;
			SingletonGameObject<Profile>.Instance.GetCurrentSettings().SetDepositRevision(BoostersParsingItem.m_revision);
		}
		base.DoLastOperation(transactionID, res);
	}

	public override ParsingItem CreateFromDictionary(System.Collections.IDictionary ht)
	{
		BoostersParsingItem boostersParsingItem = new BoostersParsingItem();
		if (boostersParsingItem.CreateFromDictionary(ht))
		{
			return boostersParsingItem;
		}
		// A failed parse returns null, so DoLastOperation skips the revision update but still
		// calls the base operation.
		return null;
	}

}
