using System.Collections.Generic;
using System.Linq;
using System;
using System.Diagnostics;

public class HTTPTransactionManager : Singleton<HTTPTransactionManager>
{
	public enum Operation
	{
		// Boosters
		MoveBoosters = 0,
		TakeBoosters
	}

	/// <summary>
	/// The state of transaction and action.
	/// From the very beginning transaction has state NotExist.
	/// If you do first operations before action then state goes into Incomplete state.
	/// When action succesfully ends then state goes into Complete state.
	/// It means that some process not neccessary had been succesfully ended.
	/// If you make something wrong then transaction goes in Canceled state
	/// </summary>
	public enum State
	{	
		NotExist = 0,
		Incomplete,
		Complete,
		Canceled
	}

	private Dictionary <Operation, Transaction> m_transactions = 	new Dictionary<Operation, Transaction>();

#region Constructor Destructor and help functions

	/// <summary>
	/// Builds one Transaction per Operation by reflection on the name
	/// "&lt;Operation&gt;Transaction". For example, MoveBoosters looks up the class
	/// MoveBoostersTransaction. A new enum value needs a class of that name, or it falls back to
	/// the base Transaction after the assert.
	/// </summary>
	public HTTPTransactionManager()
	{
		// Check if some transaction was not created : it is programmer`s error actually
		List<Operation> operations = Enum.GetValues(typeof(Operation)).Cast<Operation>().ToList();
		foreach(Operation operation in operations)
		{
			Transaction trans = null;
			// A plain type name is searched only in the calling assembly and mscorlib, so the
			// class must live in this assembly and outside any namespace.
			Type type = Type.GetType(operation + "Transaction");
			if (type != null)
			{
				trans = Activator.CreateInstance(type) as Transaction;
			}
			else
			{
				Assert.Throw("Undefined transaction " + operation + ". May be you forgot create class " + operation + "Transaction? Class Transaction will be used by default");
				trans = new Transaction();
			}
			// Every enum value gets an entry once construction completes. The dictionary indexers
			// below rely on that.
			m_transactions.Add(operation, trans);
		}
	}

	/// <summary>
	/// Calls to this method are removed by the compiler unless DEBUG_LOG_HTTP_TRANSACTION_MANAGER
	/// is defined.
	/// </summary>
	[Conditional("DEBUG_LOG_HTTP_TRANSACTION_MANAGER")]
	private void Log(string message)
	{
	}
#endregion

#region Actions
	public void DoFirstOperation(Operation operation, int transactionID)
	{
		m_transactions[operation].DoFirstOperation(transactionID);
	}

	public void DoLastOperation(Operation operation, int transactionID, ParsingItem res)
	{
		m_transactions[operation].DoLastOperation(transactionID, res);
	}

	/// <summary>
	/// With null info, the transaction is finished with ID 0 and a null result. If parsing fails,
	/// err is set to UnknownError, the last operation is not run and null is returned. err is
	/// written only on that failure.
	/// </summary>
	public ParsingItem DoAction(Operation operation, ref HTTPServer.Error err, TransactionsParsingItem.TransactionsInfo info)
	{
		int transactionID = 0;
		ParsingItem res = null;

		if (info != null)
		{
			transactionID = info.m_transactionID;
			res = m_transactions[operation].CreateFromDictionary(JsonFxExtensions.DictionaryFromJson(info.m_operationResult));
			
			if (res == null)
			{
				err = HTTPServer.Error.UnknownError;
				return res;
			}
		}		
		DoLastOperation(operation, transactionID, res);
		return res;
	}
#endregion

#region Interface Implementation

	protected override void Init()
	{
	}

	protected override void DeInit()
	{
	}
#endregion
}
