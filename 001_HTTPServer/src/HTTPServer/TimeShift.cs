/*
 * Wraps the HTTP calls of the time-shift mode: checking the protocol version, downloading the
 * offline database, finding an opponent, fetching rivals and resetting a stage. Each public method
 * starts the matching Async coroutine through StartCoroutine, and the Async methods can also be
 * run directly by a caller that drives its own coroutines. Every Async method builds a URL or a
 * form, waits one frame at a time until the request is done, then parses the Answer. It reports
 * the outcome only through the callback, never by return value or exception.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using Random = UnityEngine.Random;

namespace HTTPServer
{
	public class TimeShift : Utils
	{
		/// <summary>
		/// Because of the Conditional attribute, calls to Log are removed at compile time unless
		/// DEBUG_HTTP_SERVER_TIMESHIFT is defined. Its body is empty either way.
		/// </summary>
		[DebuggerStepThrough]
		[Conditional("DEBUG_HTTP_SERVER_TIMESHIFT")]
		static void Log( string msg )
		{
		}

		public static string GetTimeShiftUrl(){
			return ServerUrl + "timeshift/";
		}

		/// <summary>
		/// The URL already ends in "?", so GetOfflineDBAsync appends its parameters without adding
		/// another separator.
		/// </summary>
		public static string GetOfflineDBUrl()
		{
			return ServerUrl + "timeshift/get_offline_db.php?";
		}

		public static void ValidateProtocolVersion(int protocolVersion, Action<Error> callback)
		{
			StartCoroutine(ValidateProtocolVersionAsync(protocolVersion, callback));
		}

		public static System.Collections.IEnumerator ValidateProtocolVersionAsync(int protocolVersion, Action<Error> callback)
		{
			string url = GetTimeShiftUrl() + "validate_protocol_version.php?version=" + protocolVersion;
			WWWTimeout www = new WWWTimeout(url, 5.0f);
			// Yielding 0 resumes the coroutine on the next frame, so the request is polled once
			// per frame rather than blocking the main thread.
			while ( !www.IsDone )
				yield return 0;

			try
			{
				Answer answer = TimeShift.ParseAnswer(www);
				answer.CheckError();
				// The success callback runs inside the try block. If it throws, the catch below
				// invokes the callback a second time with that exception's error type.
				callback(Error.None);
			}
			catch ( System.Exception ex )
			{
				callback(ex.GetErrorType());
			}
		}

		public static System.Collections.IEnumerator GetOfflineDBAsync(bool devs, int actualBalanceVersion, Action<Error, int, byte[]> callback)
		{
			string url = GetOfflineDBUrl();
			// For example, devs = true and actualBalanceVersion = 12 give
			// "…timeshift/get_offline_db.php?client_version=12&mode=devs".
			url += "client_version=" + actualBalanceVersion + "&mode=" + (devs ? "devs" : "users");

			WWWTimeout www = new WWWTimeout(url, 5.0f);
			while ( !www.IsDone )
				yield return 0;

			try
			{
				Answer answer = TimeShift.ParseAnswer(www);
				answer.CheckError();
				int version = answer.m_data.GetInt("version");
				byte[] db = answer.m_data.GetBytes("db");

				TimeShiftOfflineDB offlineDB = new TimeShiftOfflineDB();
				// The bytes are loaded into a throwaway TimeShiftOfflineDB only to check that they
				// parse. A failed Load becomes an AnswerError through the catch below.
				if ( !offlineDB.Load(db) )
					throw new Answer.Exception(Error.AnswerError, "TimeShiftOfflineDB.CreateFromBytes");
				// The caller receives the raw bytes and the server's version, not the loaded
				// object, so it must load the database again itself.
				callback(Error.None, version, db);
			}
			catch ( System.Exception ex )
			{
				callback(ex.GetErrorType(), 0, null);
			}
		}

		public static void FindOpponent(int uid, string token, TimeShiftManager.GameMode mode, GameManager.LevelType arenaType, int checkPoint, Action<bool, TimeShiftOfflineDB.OpponentInfo> callback)
		{
			StartCoroutine(FindOpponentAsync(uid, token, mode, arenaType, checkPoint, callback));
		}

		public static System.Collections.IEnumerator FindOpponentAsync(int uid, string token, TimeShiftManager.GameMode mode, GameManager.LevelType arenaType, int checkPoint, Action<bool, TimeShiftOfflineDB.OpponentInfo> callback)
		{
			string url = GetTimeShiftUrl();
			url += "find_opponent.php?uid=" + uid;
			// The arena type is sent as its integer value, while mode is sent as the enum member's
			// name from ToString.
			url += "&arena_type=" + (int)arenaType;
			url += "&check_point=" + checkPoint;
			url += "&token=" + token;
			url += "&mode=" + mode.ToString();
			WWWTimeout www = new WWWTimeout(url, 5.0f);
			while ( !www.IsDone )
				yield return 0;

			try
			{
				Answer answer = TimeShift.ParseAnswer(www);
				answer.CheckError();
				TimeShiftOfflineDB.OpponentInfo opp = TimeShiftOfflineDB.OpponentInfo.CreateFromDictionary(answer.m_data);
				if ( opp == null )
					throw new System.Exception("TimeShiftOfflineDB.OpponentInfo.CreateFromDictionary");
				callback(true, opp);
			}
			catch ( System.Exception )
			{
				// Every failure here is reduced to false with a null opponent. The error type from
				// the exception is dropped, unlike in the Error-based callbacks.
				callback(false, null);
			}
		}

		public static void GetRivals(int uid, string token, List<int> rivalIds, Action<Error, LeaderBoardLiteParsingItem> callback)
		{
			StartCoroutine(GetRivalsAsync(uid, token, rivalIds, callback));
		}

		public static System.Collections.IEnumerator GetRivalsAsync(int uid, string token, List<int> rivalIds, Action<Error, LeaderBoardLiteParsingItem> callback)
		{
			string mode = "lite";
			
			Hashtable data = new Hashtable();
			data.Add(@"uid", uid);
			data.Add(@"token", token);
			// The index overload of Select is used and the index is ignored, so [3, 7, 12] becomes
			// "3,7,12". An empty list sends an empty string.
			string rivals = string.Join(",", rivalIds.Select((i, s) => i.ToString()).ToArray());
			data.Add(@"rival_uids", rivals);
			WWWForm form = Utils.PackData(data, IGCryptoUtils.DataType.ClientToServer, false, false);
			string	url = Multiplayer.GetRivalsUrl ();
			// Only mode travels in the query string; uid, token and the rival list go in the
			// packed POST form.
			WWWTimeout	www = new WWWTimeout ( url + "?mode=" + mode, form, 15f);
			
			while ( !www.IsDone )
				yield return 0;
			
			Answer	answer;
			// Failures are mapped in three steps: an unparsable answer gives UnknownError, a
			// server error passes its own code through, and an unreadable payload gives
			// InvalidJSON.
			if ( ! Utils.TryParseAnswer (www, out answer, false, false))
			{
				callback ( Error.UnknownError, null );
				yield break;
			}
			if ( answer.m_error != Error.None )
			{
				callback ( answer.m_error, null );
				yield break;
			}
			
			LeaderBoardLiteParsingItem	res	= LeaderBoardLiteParsingItem.CreateFromDictionary ( answer.m_data, false, true );
			if ( res == null )
			{
				callback ( Error.InvalidJSON, null );
				yield break;
			}
			
			callback ( Error.None, res );
		}

		public static void FindOpponentLite(int uid, string token, int rivalId, Action<bool, TimeShiftOfflineDB.OpponentInfo> callback)
		{
			StartCoroutine(FindOpponentLiteAsync(uid, token, rivalId, callback));
		}

		public static System.Collections.IEnumerator FindOpponentLiteAsync(int uid, string token, int rivalId, Action<bool, TimeShiftOfflineDB.OpponentInfo> callback)
		{
			string mode = "lite_with_friends";
			WWWForm form = null;
			// For example, uid 5 and rivalId 9 give
			// "…find_opponent.php?uid=5&token=…&mode=lite_with_friends&rival_id=9", sent as a
			// plain GET.
			string url = GetTimeShiftUrl() + "find_opponent.php?uid=" + uid + "&token=" + token + "&mode=" + mode + "&rival_id=" + rivalId.ToString();
			WWWTimeout www = null;
			if (form != null) {
				www = new WWWTimeout(url, form, 5.0f);
			}
			else {
				www = new WWWTimeout(url, 5.0f);
			}
			while ( !www.IsDone )
				yield return 0;

			try
			{
				Answer answer = TimeShift.ParseAnswer(www);
				answer.CheckError();
				TimeShiftOfflineDB.OpponentInfo opp = TimeShiftOfflineDB.OpponentInfo.CreateFromDictionary(answer.m_data);
				if ( opp == null )
					throw new System.Exception("TimeShiftOfflineDB.OpponentInfo.CreateFromDictionary");
				callback(true, opp);
			}
			catch ( System.Exception )
			{
				callback(false, null);
			}
		}

		public static void ResetStage(int uid, string token, GameManager.LevelType arenaType, Action<bool, CurrentSeasonParsingItem> callback)
		{
			StartCoroutine(ResetStageAsync(uid, token, arenaType, callback));
		}

		public static System.Collections.IEnumerator ResetStageAsync(int uid, string token, GameManager.LevelType arenaType, Action<bool, CurrentSeasonParsingItem> callback)
		{
			Hashtable ht = new Hashtable();
			ht.Add(@"uid", uid);
			ht.Add(@"token", token);
			ht.Add(@"arena_type", (int)arenaType);
			// This request is packed with PackDataSign, whereas GetRivalsAsync uses PackData and
			// the time-shift GET calls send the token in the URL.
			WWWForm form = Utils.PackDataSign(ht, IGCryptoUtils.DataType.ClientToServer);
			
			string url = GetTimeShiftUrl() + "surv_reset_stage.php";
			WWWTimeout www = new WWWTimeout(url, form, 5.0f);
			
			while ( !www.IsDone )
				yield return 0;

			try
			{
				Answer answer = TimeShift.ParseAnswer(www);
				answer.CheckError();
				CurrentSeasonParsingItem res = CurrentSeasonParsingItem.CreateFromDictionary(answer.m_data);
				// A payload that does not build a CurrentSeasonParsingItem is reported as false,
				// the same as a network or server error.
				if ( res == null ) {
					callback(false, null);
					yield break;
				}

				callback(true, res);
			}
			catch ( System.Exception )
			{
				callback(false, null);
			}
		}
	}
}
