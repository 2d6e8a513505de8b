/*
 * Base for HTTP transactions. DoFirstOperation records a positive ID in the profile's pending list
 * and saves, and DoLastOperation removes it and saves, so the ID stays recorded until
 * DoLastOperation runs for it. IDs of zero or less are never stored.
 */
#define MP_CLIENT


using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;

public class Transaction
{
	public Transaction()
	{
	}
	
	/// <summary>
	/// Calls are compiled away unless DEBUG_TRANSACTION is defined.
	/// </summary>
	[Conditional("DEBUG_TRANSACTION")]
	static void Log(string msg)
	{
	}
	
	public virtual void DoFirstOperation(int transactionID)
	{
		AddTransaction(transactionID);
	}

	public virtual void DoLastOperation(int transactionID, ParsingItem res)
	{
		RemoveTransaction(transactionID);
	}

	public virtual ParsingItem CreateFromDictionary(IDictionary ht)
	{
		ParsingItem item = new ParsingItem();
		// Null means the dictionary could not be parsed.
		if(item.CreateFromDictionary(ht))
			return item;
		return null;
	}

	void AddTransaction(int transactionID)
	{
		if(transactionID > 0)
		{
			Profile.Instance.GetCurrentSettings().AddHTTPTransaction(transactionID);
			Profile.Instance.SaveAll();
		}
	}
	
	void RemoveTransaction(int transactionID)
	{
		if(transactionID > 0)
		{
			Profile.Instance.GetCurrentSettings().GetHTTPTransactions().Remove(transactionID);
			Profile.Instance.SaveAll();
		}
	}
}
