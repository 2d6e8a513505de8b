/*
 * Wraps a set of Tango-related server calls as fire-and-forget static methods, each of which
 * starts a coroutine through StartCoroutine and reports its outcome through a callback. Every
 * coroutine builds a request, waits for the response, passes it to TryParseAnswerSign, rejects any
 * answer whose m_error is non-zero, then extracts the payload. On every path shown, each coroutine
 * invokes its callback exactly once: false with null or -1 on any failure, true with the parsed
 * data on success. All endpoints share the ServerUrl prefix from Utils.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace HTTPServer
{
	public class Tango : Utils
	{	
		public Tango() : base()
		{	
		}
		
		/// <summary>
		/// Callers of Log are removed at compile time unless HTTP_SERVER_TANGO_DEBUG is defined,
		/// and DebuggerStepThrough keeps the debugger from stepping into it.
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough]
		[System.Diagnostics.Conditional("HTTP_SERVER_TANGO_DEBUG")]
		private static void Log(string message)
		{
		}
		
		public static void SendInfo(int UserID, string TangoID, System.Action<bool> callback)
		{	
			StartCoroutine( SendInfoAsync(UserID, TangoID, callback) );
		}
		
		/// <summary>
		/// Sends its values in the query string rather than as a signed form. With uid 5 and id
		/// "abc", the URL ends in "send_tg_info.php?&amp;uid=5&amp;tgid=abc".
		/// </summary>
		public static IEnumerator SendInfoAsync(int userID, string TangoID, System.Action<bool> callback)
		{
			WWW www = new WWW( GetSendInfoURI() + "&uid="+userID.ToString() + "&tgid=" + TangoID);
			yield return www;
			
			Answer answer;
			if (!TryParseAnswerSign(www, out answer))
			{	
				callback(false);
				yield break; 
			}
			
			// A parsed answer can still carry a server error, so success requires m_error to be
			// exactly 0.
			if (answer.m_error != 0)
			{
				callback(false);
				yield break; 
			}
			
			callback(true);
		}
		
		public static string GetSendInfoURI()
		{
			return ServerUrl + "tango/send_tg_info.php?" ;
		}
		
		public static void CheckGifts(int userID, string token, System.Action<bool, IList> callback)
		{
			StartCoroutine( CheckGiftsAsync(userID, token, callback) );
		}
	
		/// <summary>
		/// On success the callback receives the list read from the "data" key of the answer. If
		/// that key cannot be read as a list, the callback gets false and null.
		/// </summary>
		private static IEnumerator CheckGiftsAsync(int userID, string token, System.Action<bool, IList> callback)
		{
			WWW www = new WWW(GetGiftsUrl() + "&uid=" + userID.ToString()+ "&token="+token);
			yield return www;
			
			Answer answer;
			if (! TryParseAnswerSign(www, out answer))
			{
				callback(false, null);
				yield break; 
			}
			
			if (answer.m_error != 0)
			{
				callback(false, null);
				yield break; 
			}
			
			IList uids;
			
			if (! answer.m_data.GetList("data", out uids, true))
			{
				callback(false, null);
				yield break; // ----- Keep Early Breakout! -----
			}
			
			callback(true, uids);
		}
		
		public static void ConfirmGiftsReceived(int userID, string token, IList giftsIDs, System.Action<bool> callback)
		{
			StartCoroutine(ConfirmGiftsReceivedAsync(userID, token, giftsIDs, callback));
		}
		
		/// <summary>
		/// Each gift id is converted with Convert.ToInt32 before packing. For example, the string
		/// "12" becomes the int 12. A non-numeric string throws FormatException, which ends the
		/// coroutine before the request is sent or the callback runs.
		/// </summary>
		public static IEnumerator ConfirmGiftsReceivedAsync(int userID, string token, IList giftsIDs, System.Action<bool> callback)
		{	
			List<int> intList = new List<int>();
			foreach(var strVart in giftsIDs)
			{
				intList.Add(System.Convert.ToInt32(strVart));
			}
			
			// Reassigns only the local parameter, so the caller's list is left unchanged.
			giftsIDs = intList;
			
			Hashtable data = new Hashtable();
			data.Add("uid", userID.ToString() );
			data.Add("token", token );
			data.Add("gifts_ids", giftsIDs );
			
			// PackDataSign turns the table into the POST form for the request. The same
			// Hashtable-to-form step is used by every POST call in this class.
			WWWForm form = PackDataSign(data, IGCryptoUtils.DataType.ClientToServer);
			
			WWW www = new WWW(ConfirmGiftReceivedtUrl(), form);
			
			yield return www;
			
			Answer answer;
			if (! TryParseAnswerSign(www, out answer))
			{
				callback(false);
				yield break; // ----- Keep Early Breakout! -----
			}
			
			if (answer.m_error != 0)
			{
				callback(false);
				yield break; // ----- Keep Early Breakout! -----
			}
			
			callback(true);
		}
		
		public static void GetInviteDiffTimes(int userID, string token, List<string> friendsTgIDsList,
		                                        System.Action<bool, FriendsDiffTimesParsingItem> callback)
		{
			StartCoroutine(GetInviteDiffTimesAsync(userID, token, friendsTgIDsList, callback));
		}
		
		/// <summary>
		/// The uid goes into the table as an int here, while some other calls add it as a string.
		/// Values are passed to PackDataSign exactly as given.
		/// </summary>
		private static IEnumerator GetInviteDiffTimesAsync(int userID, string token, List<string> friendsTgIDsList, 
		                                                     System.Action<bool, FriendsDiffTimesParsingItem> callback)
		{
			Hashtable dataHashTable = new Hashtable();
			dataHashTable.Add("uid", userID);
			dataHashTable.Add("token", token);
			dataHashTable.Add("friends_tg_ids", friendsTgIDsList);
			
			var form = PackDataSign(dataHashTable, IGCryptoUtils.DataType.ClientToServer);
			
			WWW www = new WWW(GetInviteTimersUrl(), form);
			yield return www;
			
			Answer answer;
			if (! TryParseAnswerSign(www, out answer))
			{
				callback(false, null);
				yield break; // ----- Keep Early Breakout! -----
			}
			
			if (answer.m_error != 0)
			{
				callback(false, null);
				yield break; // ----- Keep Early Breakout! -----
			}
			
			FriendsDiffTimesParsingItem res = FriendsDiffTimesParsingItem.CreateFromDictionary(answer.m_data);
			
			// CreateFromDictionary returning null counts as failure, so success and a non-null
			// result always go together.
			callback(res != null, res);
		}
		
		
		public static void SendInviteTimers(int userID, string token, List<string> friendsTgIDs, 
		                                      System.Action<bool, int> callback)
		{
			StartCoroutine(SendInviteTimersAsync(userID, token, friendsTgIDs, callback));
		}

		/// <summary>
		/// On success the callback receives the integer read from "new_inv_fr_count". On every
		/// failure it receives -1, so a caller should check the bool before using the count.
		/// </summary>
		private static IEnumerator SendInviteTimersAsync(int userID, string token, List<string> friendsTgIDs, 
		                                                  System.Action<bool, int> callback)
		{
			Hashtable dataHashTable = new Hashtable();
			dataHashTable.Add("uid", userID);
			dataHashTable.Add("token", token);
			dataHashTable.Add("fr_ids", friendsTgIDs);
			
			var form = PackDataSign(dataHashTable, IGCryptoUtils.DataType.ClientToServer);
			
			WWW www = new WWW(SendInviteTimersUrl(), form);
			yield return www;
			
			Answer answer;
			if (! TryParseAnswerSign(www, out answer))
			{
				callback(false, -1);
				yield break; // ----- Keep Early Breakout! -----
			}
			
			if (answer.m_error != 0)
			{
				callback(false, -1);
				yield break; // ----- Keep Early Breakout! -----
			}
			
			int newInvitedFriendsCount = -1;
			if (! answer.m_data.GetInt("new_inv_fr_count", out newInvitedFriendsCount, true))
			{
				callback(false, -1);
				yield break; // ----- Keep Early Breakout! -----
			}
			
			callback(true, newInvitedFriendsCount);
		}
		
		
		public static string FriendsInfoUrl
		{
			get { return ServerUrl + "tango/get_tg_friends_info.php?"; }
		}
		
		public static void GetFriendsProfiles(int userID, string token, List<string> tangoFriendsIDs, System.Action<bool, FriendsInfoParsingItemTango> callback)
		{
			StartCoroutine( GetFriendsProfilesAsync( userID, token, tangoFriendsIDs, callback) );
		}
		
		private static IEnumerator GetFriendsProfilesAsync(int userID, string token, List<string> tangoFriendsIDs,
		                                                     System.Action<bool, FriendsInfoParsingItemTango> callback)
		{
			Hashtable dataHashTable = new Hashtable();
			dataHashTable.Add("uid", userID.ToString());
			dataHashTable.Add("token", token);
			dataHashTable.Add("tg_friends_ids", tangoFriendsIDs);
			WWWForm form = PackDataSign(dataHashTable, IGCryptoUtils.DataType.ClientToServer);
			// Unlike the other calls, this one uses WWWTimeout with a 15-second limit. It appends
			// "mode=get_tg_ig_friends" directly after the "?" that ends FriendsInfoUrl.
			WWWTimeout www = new WWWTimeout(FriendsInfoUrl + "mode=get_tg_ig_friends", form, 15f);
			// The request is polled once per frame until IsDone, rather than yielding the request
			// object itself.
			while( !www.IsDone ) { yield return 0; }
			
			Answer answer;
			if (! TryParseAnswerSign(www, out answer))
			{	
				callback(false, null);
				yield break; 
			}
			
			if (answer.m_error != 0)
			{
				callback(false, null);
				yield break; 
			}
			
			FriendsInfoParsingItemTango res = FriendsInfoParsingItemTango.CreateFromDictionary( answer.m_data );
			if (res != null)
			{
				callback(true, res);
			}
			else
			{
				callback(false, null);
			}
			yield break;
		}
		
		public static void SendGift(int uid, string toTgId, ShopItem giftID, string token, System.Action<bool, string, ShopItem> callback)
		{
			StartCoroutine(SendGiftAsync(uid, toTgId, giftID, token, callback));
		}
		
		/// <summary>
		/// The gift's m_id is read before any request is made, so a null gift throws here. On
		/// success, toTgId and the gift are passed back unchanged, which lets the caller match the
		/// result to the send.
		/// </summary>
		private static IEnumerator SendGiftAsync(int uid, string toTgId, ShopItem gift, string token, System.Action<bool, string, ShopItem> callback)
		{
			Hashtable data = new Hashtable(); 
			data.Add("token", token);
			data.Add("gift_id", gift.m_id.ToString());
			data.Add("uid", uid.ToString());
			data.Add("to_tg_id", toTgId);
			WWWForm form = PackDataSign(data, IGCryptoUtils.DataType.ClientToServer);
			
			WWW www = new WWW(GetSendGiftUrl(), form);
			
			yield return www;
			
			Answer answer;
			
			if (! TryParseAnswerSign(www, out answer))
			{
				callback(false, null, null);
				yield break;
			}
			
			if (answer.m_error != 0)
			{
				callback(false, null, null);
				yield break;
			}
			
			callback(true, toTgId, gift);
		}
		
		
		/// <summary>
		/// Every URL helper returns ServerUrl plus a script path that ends in "?". Query parameters
		/// are appended directly after that.
		/// </summary>
		public static string GetGiftsUrl()
		{
			return ServerUrl + "tango/get_tg_gifts.php?" ;
		}
		
		public static string ConfirmGiftReceivedtUrl()
		{
			return ServerUrl + "tango/confirm_tg_gifts.php?" ;
		}

		public static string GetInviteTimersUrl()
		{
			return ServerUrl + "tango/get_tg_invite_timers.php?";	
		}

		public static string SendInviteTimersUrl()
		{
			return ServerUrl + "tango/send_tg_invite_timers.php?";
		}

		public static string GetSendGiftUrl()
		{
			return ServerUrl + "tango/send_tg_gift.php?";
		}
	}
}
