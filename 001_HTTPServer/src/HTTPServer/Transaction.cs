/*
 * Runs a server-side transaction protocol in which an operation is first added, then confirmed or
 * cancelled, and incomplete transactions can be checked and replayed later. Every request is
 * packed with PackDataSignRSA and every answer is read with TryParseAnswerSignRSA, over plain WWW
 * rather than the WWWTimeout used in TimeShift. Each public method starts its Async coroutine.
 * DoTransaction chains Add, a local first operation, and Confirm. RollbackTransaction decides, for
 * each transaction, whether to confirm, cancel or just re-apply it, based on its state and on
 * whether its id is still in the caller's list. HTTPTransactionManager applies the local effects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using Random = UnityEngine.Random;

namespace HTTPServer
{
	public class Transaction : Utils
	{
		/// <summary>
		/// Calls to Log are compiled out unless DEBUG_HTTP_SERVER_TRANSACTION is defined, and the
		/// body is empty either way.
		/// </summary>
		[Conditional("DEBUG_HTTP_SERVER_TRANSACTION")]
		static void Log( string msg )
		{
		}

		public static string CheckTransactionsURL() { return ServerUrl + "transaction/check_transactions.php"; }
		public static string AddTransactionURL() { return ServerUrl + "transaction/add_transaction.php"; }
		public static string ConfirmTransactionURL() { return ServerUrl + "transaction/confirm_transaction.php"; }
		public static string CancelTransactionURL() { return ServerUrl + "transaction/cancel_transaction.php"; }

		public static void CheckTransactions(int mpuID, string mpuPassword, List<int> incompleteTransactions, Action<Error, TransactionsParsingItem, List<int>> callback)
		{
			StartCoroutine(CheckTransactionsAsync(mpuID, mpuPassword, incompleteTransactions, callback));
		}

		/// <summary>
		/// The incompleteTransactions list is sent as required_ids. The same list instance is
		/// passed back in every callback, so the caller can match results to what it asked for.
		/// </summary>
		public static IEnumerator CheckTransactionsAsync(int mpuID, string mpuPassword, List<int> incompleteTransactions, Action<Error, TransactionsParsingItem, List<int>> callback)
		{
			Hashtable ht = new Hashtable();
			ht.Add(@"mpu_id", mpuID);
			ht.Add(@"mpu_password", mpuPassword);
			ht.Add(@"required_ids", incompleteTransactions);
			WWWForm form = Utils.PackDataSignRSA(ht, IGCryptoUtils.DataType.ClientToServer);

			WWW www = new WWW(CheckTransactionsURL(), form);
			
			while ( !www.isDone )
				yield return 0;
			
			Answer answer;
			// A failure to parse or verify the signed answer is reported as AnswerError, which
			// keeps it apart from error codes the server itself returns.
			if ( !Utils.TryParseAnswerSignRSA(www, out answer) )
			{
				callback(Error.AnswerError, null, incompleteTransactions);
				yield break;
			}
			
			if ( answer.m_error == Error.None )
			{
				TransactionsParsingItem res = TransactionsParsingItem.CreateFromDictionary(answer.m_data);
				if ( res == null )
				{
					callback(Error.UnknownError, null, incompleteTransactions);
					yield break;
				}
				callback(Error.None, res, incompleteTransactions);
			}
			else
				callback(answer.m_error, null, incompleteTransactions);
		}

		public static void AddTransaction(int mpuID, string mpuPassword, string dataJson, HTTPTransactionManager.Operation operation, Action<Error, int> callback)
		{
			StartCoroutine(AddTransactionAsync(mpuID, mpuPassword, dataJson, operation, callback));
		}
		
		public static IEnumerator AddTransactionAsync(int mpuID, string mpuPassword, string dataJson, HTTPTransactionManager.Operation operation, Action<Error, int> callback)
		{
			Hashtable ht = new Hashtable();
			ht.Add(@"mpu_id", mpuID);
			ht.Add(@"mpu_password", mpuPassword);
			ht.Add(@"data_json", dataJson);
			ht.Add(@"operation_id", (int)operation);
			WWWForm form = Utils.PackDataSignRSA(ht, IGCryptoUtils.DataType.ClientToServer);
			
			WWW www = new WWW(AddTransactionURL(), form);
			
			while ( !www.isDone )
				yield return 0;
			
			Answer answer;
			if ( !Utils.TryParseAnswerSignRSA(www, out answer) )
			{
				callback(Error.AnswerError, 0);
				yield break;
			}
			
			if ( answer.m_error != Error.None )
			{
				callback(answer.m_error, 0);
				yield break;
			}
			
			TransactionsParsingItem res = TransactionsParsingItem.CreateFromDictionary(answer.m_data);
			if ( res == null )
			{
				callback(Error.UnknownError, 0);
				yield break;
			}
			// The server answer is read as a transaction list, and the id of the first entry is
			// the new transaction. An empty list is treated as UnknownError, and 0 is passed as
			// the id.
			if ( res.m_transactions.Count == 0 )
			{
				callback(Error.UnknownError, 0);
				yield break;
			}
			callback(Error.None, res.m_transactions[0].m_transactionID);
		}

		public static void ConfirmTransaction(int mpuID, string mpuPassword, int transactionID, Action<Error, TransactionsParsingItem.TransactionsInfo> callback)
		{
			StartCoroutine(ConfirmTransactionAsync(mpuID, mpuPassword, transactionID, callback));
		}
		
		/// <summary>
		/// Shares its answer handling with CancelTransactionAsync. The first transaction in the
		/// answer is returned, or null with an error code.
		/// </summary>
		public static IEnumerator ConfirmTransactionAsync(int mpuID, string mpuPassword, int transactionID, Action<Error, TransactionsParsingItem.TransactionsInfo> callback)
		{
			Hashtable ht = new Hashtable();
			ht.Add(@"mpu_id", mpuID);
			ht.Add(@"mpu_password", mpuPassword);
			ht.Add(@"transaction_id", transactionID);
			WWWForm form = Utils.PackDataSignRSA(ht, IGCryptoUtils.DataType.ClientToServer);
			
			WWW www = new WWW(ConfirmTransactionURL(), form);
			
			while ( !www.isDone )
				yield return 0;
			
			Answer answer;
			if ( !Utils.TryParseAnswerSignRSA(www, out answer) )
			{
				callback(Error.AnswerError, null);
				yield break;
			}
			
			if ( answer.m_error != Error.None )
			{
				callback(answer.m_error, null);
				yield break;
			}
			
			TransactionsParsingItem res = TransactionsParsingItem.CreateFromDictionary(answer.m_data);
			if ( res == null )
			{
				callback(Error.UnknownError, null);
				yield break;
			}
			if ( res.m_transactions.Count == 0 )
			{
				callback(Error.UnknownError, null);
				yield break;
			}
			callback(Error.None, res.m_transactions[0]);
		}

		public static void CancelTransaction(int mpuID, string mpuPassword, int transactionID, Action<Error, TransactionsParsingItem.TransactionsInfo> callback)
		{
			StartCoroutine(CancelTransactionAsync(mpuID, mpuPassword, transactionID, callback));
		}
		
		public static IEnumerator CancelTransactionAsync(int mpuID, string mpuPassword, int transactionID, Action<Error, TransactionsParsingItem.TransactionsInfo> callback)
		{
			Hashtable ht = new Hashtable();
			ht.Add(@"mpu_id", mpuID);
			ht.Add(@"mpu_password", mpuPassword);
			ht.Add(@"transaction_id", transactionID);
			WWWForm form = Utils.PackDataSignRSA(ht, IGCryptoUtils.DataType.ClientToServer);
			
			WWW www = new WWW(CancelTransactionURL(), form);
			
			while ( !www.isDone )
				yield return 0;
			
			Answer answer;
			if ( !Utils.TryParseAnswerSignRSA(www, out answer) ) {
				callback(Error.AnswerError, null);
				yield break;
			}
			
			if ( answer.m_error != Error.None )
			{
				callback(answer.m_error, null);
				yield break;
			}
			
			TransactionsParsingItem res = TransactionsParsingItem.CreateFromDictionary(answer.m_data);
			if ( res == null )
			{
				callback(Error.UnknownError, null);
				yield break;
			}
			if ( res.m_transactions.Count == 0 )
			{
				callback(Error.UnknownError, null);
				yield break;
			}

			callback(Error.None, res.m_transactions[0]);
		}

		public static void DoTransaction(int mpuID, string mpuPassword, string dataJson, HTTPTransactionManager.Operation operation, Action<Error, TransactionsParsingItem.TransactionsInfo> callback)
		{
			StartCoroutine(DoTransactionAsync(mpuID, mpuPassword, dataJson, operation, callback));
		}
		
		public static IEnumerator DoTransactionAsync(int mpuID, string mpuPassword, string dataJson, HTTPTransactionManager.Operation operation, Action<Error, TransactionsParsingItem.TransactionsInfo> callback)
		{
			// The local first operation runs only after the server has returned a transaction id.
			// Confirmation is requested only after that, so the caller's callback fires once, with
			// Confirm's result or with Add's error.
			AddTransaction(mpuID, mpuPassword, dataJson, operation, delegate(Error err, int tID) {
				if ( err == Error.None )
				{
					Singleton<HTTPTransactionManager>.Instance.DoFirstOperation(operation, tID);
					ConfirmTransaction(mpuID, mpuPassword, tID, callback);
				}
				else
					callback(err, null);
			});
			// The coroutine ends at once. The real work continues in the coroutines started by
			// AddTransaction and ConfirmTransaction, so this coroutine finishing does not mean the
			// transaction is done.
			yield break;
		}

		/// <summary>
		/// Decision table: if the id is in currentTransactions, an Incomplete transaction is
		/// confirmed then applied, and a Complete one is applied directly. If it is absent, an
		/// Incomplete transaction is cancelled. Any other combination reaches Assert.Throw. For
		/// example, id 42 in state Incomplete is confirmed when the list is [42] and cancelled when
		/// it is [].
		/// </summary>
		public static void RollbackTransaction(int mpuID, string mpuPassword, TransactionsParsingItem.TransactionsInfo transaction, List<int> currentTransactions, Action<TransactionsParsingItem.TransactionsInfo> callback)
		{
			if ( currentTransactions.Contains(transaction.m_transactionID) )
			{
				switch ( (HTTPTransactionManager.State)transaction.m_transactionState )
				{
				case HTTPTransactionManager.State.Incomplete :
					ConfirmTransaction(mpuID, mpuPassword, transaction.m_transactionID, delegate(Error err, TransactionsParsingItem.TransactionsInfo info) {
						// DoAction receives Confirm's error and info as they are, so on a failed
						// confirmation it gets a non-None error and a null info.
						Singleton<HTTPTransactionManager>.Instance.DoAction((HTTPTransactionManager.Operation)transaction.m_operationID, ref err, info);
						// The callback always gets the transaction that was passed in, not the
						// info returned by the server.
						callback(transaction);
					});
					break;
				case HTTPTransactionManager.State.Complete :
					Error error = Error.None;
					// A Complete transaction needs no server call, so the local action is replayed
					// with Error.None and the stored transaction itself.
					Singleton<HTTPTransactionManager>.Instance.DoAction((HTTPTransactionManager.Operation)transaction.m_operationID, ref error, transaction);
					callback(transaction);
					break;
				default :
					Assert.Throw("Invalid state " + (HTTPTransactionManager.State)transaction.m_transactionState + " for transaction " + transaction.m_transactionID);
					// Whatever the assertion does, this path still reports the transaction to the
					// callback.
					callback(transaction);
					break;
				}
			}
			else
			{
				switch ( (HTTPTransactionManager.State)transaction.m_transactionState )
				{
				case HTTPTransactionManager.State.Incomplete :
					// The cancel result, success or error, is ignored; the callback gets the
					// original transaction in either case.
					CancelTransaction(mpuID, mpuPassword, transaction.m_transactionID, delegate(Error err, TransactionsParsingItem.TransactionsInfo info) {
						callback(transaction);
					});
					break;
				default :
					Assert.Throw("Invalid state " + (HTTPTransactionManager.State)transaction.m_transactionState + " for transaction " + transaction.m_transactionID);
					callback(transaction);
					break;
				}
			}
			
		}
	}
}
