using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine;

using JsonFx.Json;

using IGCryptoUtils = global::IGCryptoUtils;


namespace HTTPServer
{
	/// <summary>
	/// Client calls to the multiplayer user endpoint; every public call returns at once and reports
	/// through its callback after the coroutine finishes.
	/// </summary>
	public class Authentication : Utils
	{
		
		/// <summary>
		/// Compiled out unless DEBUG_HTTP_SERVER_AUTHENTICATION is defined, so calls to it cost
		/// nothing in normal builds.
		/// </summary>
		[Conditional("DEBUG_HTTP_SERVER_AUTHENTICATION")]
		[DebuggerStepThrough]
		private static void Log(string msg) {
		}
		
		/// <summary>
		/// Ends with "?" so each call can append "mode=..." directly as the first query parameter.
		/// </summary>
		public static string GetAuthenticationUrl() { return ServerUrl + "multiplayer/mp_user.php?"; }
		
		#region BindEmail
		
		public static void BindEmail(int id, string password, bool needSubscribe, string token, string email, Action<Error> callback) {
			StartCoroutine(BindEmailAsync(id, password, needSubscribe, token, email, callback));
		}
		
		/// <summary>
		/// The reply is parsed with TryParseAnswer, not the RSA-signed variant, so this reply is
		/// not checked for a signature.
		/// </summary>
		public static IEnumerator BindEmailAsync(int id, string password, bool needSubscribe, string token, string email, Action<Error> callback) {
			Hashtable data = new Hashtable();
			data.Add("mpu_id", id);
			data.Add("mpu_password", password);
			data.Add("mpu_token", token);
			data.Add("mpu_email", email);
			data.Add("mpu_need_subscribe", needSubscribe);

			WWWForm form = PackDataSignRSA(data, IGCryptoUtils.DataType.ClientToServer);

			WWW www = new WWW(GetAuthenticationUrl() + "mode=bind_and_confirm", form);
			yield return www;
			
			try {
				Answer answer;
				// Any parse failure is turned into an exception so the catch below reports
				// Error.AnswerError through the single callback path.
				if (!TryParseAnswer(www, out answer, false, false)) throw new Exception("!TryParseAnswerSignRSA");
				// Server-side errors pass through unchanged; only transport or parse failures
				// become AnswerError.
				callback.Invoke(answer.m_error);
			} catch (System.Exception ex) {
				callback.Invoke(Error.AnswerError);
			}
		}
		
		#endregion//BindEmail
		
		#region ChangePassword
		
		public static void ChangePassword(int id, string password, string token, string newPassword, Action<Error> callback) {
			StartCoroutine(ChangePasswordAsync(id, password, token, newPassword, callback));
		}
		
		/// <summary>
		/// The current password and token go with the new password, so the server can check the
		/// caller before changing it.
		/// </summary>
		public static IEnumerator ChangePasswordAsync(int id, string password, string token, string newPassword, Action<Error> callback) {
			Hashtable data = new Hashtable();		
			data.Add("mpu_id", id);
			data.Add("mpu_password", password);
			data.Add("mpu_token", token);
			data.Add("mpu_new_password", newPassword);
			
			WWWForm form = PackDataSignRSA(data, IGCryptoUtils.DataType.ClientToServer);
			
			WWW www = new WWW(GetAuthenticationUrl() + "mode=change_password", form);
			yield return www;
			
			try {
				Answer answer;
				if (!TryParseAnswer(www, out answer, false, false)) throw new Exception("!TryParseAnswer");
				callback.Invoke(answer.m_error);
			} catch (System.Exception ex) {
				callback.Invoke(Error.AnswerError);
			}
		}
		
		#endregion//ChangePassword
		
		#region Login
		
		public static void LoginByID(int id, string password, string deviceId, string fbId, string steamId, string advId, string venId, string platform, Action<Error, LoginParsingItem> callback) {
			StartCoroutine(LoginByIDAsync(id, password, deviceId, fbId, steamId, advId, venId, platform, callback));
		}
		
		/// <summary>
		/// The reply must pass the RSA signature check before any login data is used.
		/// </summary>
		public static IEnumerator LoginByIDAsync(int id, string password, string deviceId, string fbId, string steamId, string advId, string venId, string platform, Action<Error, LoginParsingItem> callback) {
			Hashtable data = new Hashtable();		
			data.Add("mpu_id", id);
			data.Add("mpu_uid", deviceId);
			data.Add("mpu_password", password);
			data.Add("mpu_fbid", fbId);
			data.Add("mpu_steam_id", steamId);
			data.Add("mpu_adv_id", advId);
			data.Add("mpu_ven_id", venId);
			data.Add("mpu_platform", platform);
			
			WWWForm form = PackDataSignRSA(data, IGCryptoUtils.DataType.ClientToServer);
			
			WWW www = new WWW(GetAuthenticationUrl() + "mode=login", form);
			yield return www; 
			
			try {
				Answer answer;
				// A reply that fails the signature check is handled the same as an unreadable one:
				// AnswerError with no item.
				if (!TryParseAnswerSignRSA(www, out answer)) throw new Exception("!TryParseAnswerSignRSA");

				if(answer.m_error == Error.None)
				{
					// The password is handed to the item because the reply data alone is not used
					// to build it.
					LoginParsingItem loginParsingItem = LoginParsingItem.CreateFromDictionary(answer.m_data, password);
					if(loginParsingItem != null)
					{
						callback.Invoke(answer.m_error, loginParsingItem);
					}
					else
					{
						// A successful reply whose data cannot be turned into an item still
						// reports Error.None, so callers must check the item for null as well.
						callback.Invoke(answer.m_error, null);
					}
				}
				else
				{
					callback.Invoke(answer.m_error, null);
				}
			} catch (System.Exception ex) {
				callback.Invoke(Error.AnswerError, null);
			}
		}	
		
		public static void LoginByEmail(string email, string password, string deviceId, string fbId, string steamId, string advId, string venId, string platform, Action<Error, LoginParsingItem> callback) {
			StartCoroutine(LoginByEmailAsync(email, password, deviceId, fbId, steamId, advId, venId, platform, callback));
		}
		
		/// <summary>
		/// Same flow as LoginByIDAsync, keyed by e-mail instead of id.
		/// </summary>
		public static IEnumerator LoginByEmailAsync(string email, string password, string deviceId, string fbId, string steamId, string advId, string venId, string platform, Action<Error, LoginParsingItem> callback) {
			Hashtable data = new Hashtable();		
			data.Add("mpu_email", email);
			data.Add("mpu_uid", deviceId);
			data.Add("mpu_password", password);
			data.Add("mpu_fbid", fbId);
			data.Add("mpu_steam_id", steamId);
			data.Add("mpu_adv_id", advId);
			data.Add("mpu_ven_id", venId);
			data.Add("mpu_platform", platform);
			
			WWWForm form = PackDataSignRSA(data, IGCryptoUtils.DataType.ClientToServer);
			
			WWW www = new WWW(GetAuthenticationUrl() + "mode=login_email", form);
			yield return www; 
			
			try {
				Answer answer;
				if (!TryParseAnswerSignRSA(www, out answer)) throw new Exception("!TryParseAnswerSignRSA");
				
				if(answer.m_error == Error.None)
				{
					LoginParsingItem loginParsingItem = LoginParsingItem.CreateFromDictionary(answer.m_data, password);
					if(loginParsingItem != null)
					{
						callback.Invoke(answer.m_error, loginParsingItem);
					}
					else
					{
						callback.Invoke(answer.m_error, null);
					}
				}
				else
				{
					callback.Invoke(answer.m_error, null);
				}
			} catch (System.Exception ex) {
				callback.Invoke(Error.AnswerError, null);
			}	
		}	
		
		#endregion//Login
		
		#region RestoreData
		
		public static void RestoreData(string email, Action<bool> callback) {
			StartCoroutine(RestoreDataAsync(email, callback));
		}
		
		/// <summary>
		/// Reports only success or failure; the server's error code is dropped, so callers cannot
		/// tell a network failure from a rejected e-mail.
		/// </summary>
		public static IEnumerator RestoreDataAsync(string email, Action<bool> callback) {
			Hashtable data = new Hashtable();
			data.Add("mpu_email", email);
			
			WWWForm form = PackDataSignRSA(data, IGCryptoUtils.DataType.ClientToServer);

			WWW www = new WWW(GetAuthenticationUrl() + "mode=restore", form);
			yield return www; 
		
			try {
				Answer answer;
				if (!TryParseAnswer(www, out answer, false, false)) throw new Exception("!TryParseAnswer");
				
				if(answer.m_error == Error.None) callback.Invoke(true);
				else callback.Invoke(false);
			} catch (System.Exception ex) {
				callback.Invoke(false);
			}
		}
		
		#endregion//RestoreData
		
		#region Register
		
		public static void Register(string nickname, string password, string deviceId, string fbId, string steamId, string advId, string venId, string platform, Action<bool, LoginParsingItem> callback) {
			StartCoroutine(RegisterAsync(nickname, password, deviceId, fbId, steamId, advId, venId, platform, callback));	
		}
		
		/// <summary>
		/// Unlike login, any server error is reported as false rather than passed on, and the error
		/// text is discarded.
		/// </summary>
		public static IEnumerator RegisterAsync(string nickname, string password, string deviceId, string fbId, string steamId, string advId, string venId, string platform, Action<bool, LoginParsingItem> callback) {
			Hashtable data = new Hashtable();
			data.Add("mpu_name", nickname);
			data.Add("mpu_password", password);
			data.Add("mpu_uid", deviceId);
			data.Add("mpu_fbid", fbId);
			data.Add("mpu_steam_id", steamId);
			data.Add("mpu_adv_id", advId);
			data.Add("mpu_ven_id", venId);
			data.Add("mpu_platform", platform);
			
			WWWForm form = PackDataSignRSA(data, IGCryptoUtils.DataType.ClientToServer);
			
			WWW www = new WWW(GetAuthenticationUrl() + "mode=register", form);
			yield return www; 
			
			try {
				Answer answer;
				if (!TryParseAnswerSignRSA(www, out answer)) throw new Exception("!TryParseAnswerSignRSA");
				
				if (answer.m_error == Error.None) {
					LoginParsingItem item = LoginParsingItem.CreateFromDictionary(answer.m_data, password);
					if (item != null) callback.Invoke(true, item);
					else callback.Invoke(false, null);
				} else {
					// Thrown only to reach the shared failure path in the catch.
					throw new Exception("Error: " + answer.m_errorText);
				}
			} catch (System.Exception ex) {
				callback.Invoke(false, null);
			}
		}
		
		#endregion//Register
		
		#region Rename
		
		public static void Rename(int id, string token, string password, string newName, Action<Error> callback) {
			StartCoroutine(RenameAsync(id, token, password, newName, callback));
		}
		
		public static IEnumerator RenameAsync(int id, string token, string password, string newName, Action<Error> callback) {
			Hashtable data = new Hashtable();		
			data.Add("mpu_id", id);
			data.Add("mpu_password", password);
			data.Add("mpu_token", token);
			data.Add("mpu_name_new", newName);
			
			WWWForm form = PackDataSignRSA(data, IGCryptoUtils.DataType.ClientToServer);
			
			WWW www = new WWW(GetAuthenticationUrl() + "mode=rename", form);
			yield return www;
			
			try {
				Answer answer;
				// Rename replies, like login and register replies, must carry a valid RSA
				// signature.
				if (!TryParseAnswerSignRSA(www, out answer)) throw new Exception("!TryParseAnswerSignRSA");
				callback.Invoke(answer.m_error);
			} catch (System.Exception ex) {
				callback.Invoke(Error.AnswerError);
			}
		}
		
		#endregion//Rename
	
		#region GetSocialNetworkID
        
		public static void GetSocialNetworkID (	int id,
												Action<bool, string, string> callback
											  )
        {
            StartCoroutine(GetSocialNetworkIDAsync(id, callback));
        }
		
		/// <summary>
		/// The request is sent unsigned, with only the id as a form field.
		/// </summary>
		public static IEnumerator GetSocialNetworkIDAsync (	int id,
															Action<bool, string, string> callback
														   )
		{
			// Waits one frame before building the request, so the request always starts at least
			// one frame after the call.
			yield return null;
			WWWForm form = new WWWForm();
            form.AddField("mpu_id", id);

			string mode = "mode=fbid";
			
			WWW www = new WWW(GetAuthenticationUrl() + mode, form);
			
			yield return www;
			
			try {
				Answer answer = ParseAnswer(www, false, false);
				// CheckError presumably throws on a server error, which reaches the catch and
				// reports false with empty ids.
				answer.CheckError();
				
				string steamId = string.Empty;
				string snID = answer.m_data.GetString("mpu_fbid");
				steamId = answer.m_data.GetString("mpu_steam_id");
				callback.Invoke(true, snID, steamId);
			} catch (System.Exception ex) {
                callback.Invoke(false, String.Empty, String.Empty);
			}
        }
		#endregion//GetSocialNetworkID
		
		#region SendSocialNetworkInfo
		
		public static void SendSocialNetworkInfo(int id, string token, string snId, Action<bool> callback) {
            Profile.Instance.StartCoroutine(SendSNInfoAsync(id, token, snId, callback));
		}
		
		/// <summary>
		/// Started on Profile.Instance rather than through StartCoroutine, so it depends on that
		/// object staying alive until the reply arrives.
		/// </summary>
		private static IEnumerator SendSNInfoAsync(int id, string token, string snId, Action<bool> callback) {
			Hashtable data = new Hashtable();		
			data.Add("id", id);
			data.Add("token", token);

			// The form uses the short keys "id", "token" and "fbid", not the "mpu_" prefix used
			// elsewhere in this class.
			string idTag = "fbid";
			data.Add(idTag, snId);
			
			// Packed without an RSA signature, unlike the account calls above.
			WWWForm form = PackData(data, IGCryptoUtils.DataType.ClientToServer, false, false);
			string mode = "mode=fbinfo";
			string uri  = GetAuthenticationUrl();
			WWW www = new WWW(uri + mode, form);
            yield return www;

			try {
				Answer answer;
				if (!TryParseAnswer(www, out answer, false, false)) throw new Exception("!TryParseAnswer");
				if (answer.m_error != Error.None) throw new Exception("Error: " + answer.m_errorText);
				
				callback.Invoke(true);
			} catch (Exception ex) {
				callback.Invoke(false);
			}
		}
		
		#endregion//SendSocialNetworkInfo
		
		#region ConfirmEmail
		
		public static void ConfirmEmail(int id, string confirmString, Action<Error> callback) {
			StartCoroutine(ConfirmEmailAsync(id, confirmString, callback));
		}
		
		/// <summary>
		/// The confirm string is sent as given; whether it matches is decided by the server and
		/// returned as the error code.
		/// </summary>
		public static IEnumerator ConfirmEmailAsync(int id, string confirmString, Action<Error> callback) {
			Hashtable data = new Hashtable();		
			data.Add("mpu_id", id);
			data.Add("mpu_mail_confirm_string", confirmString);
			
			WWWForm form = PackDataSignRSA(data, IGCryptoUtils.DataType.ClientToServer);
			
			WWW www = new WWW(GetAuthenticationUrl() + "mode=confirm_mail", form);
			yield return www;
			
			try {
				Answer answer;
				if (!TryParseAnswer(www, out answer, false, false)) throw new Exception("!TryParseAnswerSignRSA");
				callback.Invoke(answer.m_error);
			} catch (System.Exception ex) {
				callback.Invoke(Error.AnswerError);
			}
		}
		
		#endregion//ConfirmEmail
		
		#region ResendConfirmEmail
		
		public static void ResendConfirmEmail(int id, Action<Error> callback) {
			StartCoroutine(ResendConfirmEmailAsync(id, callback));
		}
		
		public static IEnumerator ResendConfirmEmailAsync(int id, Action<Error> callback) {
			Hashtable data = new Hashtable();		
			data.Add("mpu_id", id);
			
			WWWForm form = PackDataSignRSA(data, IGCryptoUtils.DataType.ClientToServer);
			
			WWW www = new WWW(GetAuthenticationUrl() + "mode=resend_confirm_mail", form);
			yield return www;
			
			try {
				Answer answer;
				if (!TryParseAnswer(www, out answer, false, false)) throw new Exception("!TryParseAnswerSignRSA");
				callback.Invoke(answer.m_error);
			} catch (System.Exception ex) {
				callback.Invoke(Error.AnswerError);
			}
		}
		
		#endregion//ResendConfirmEmail
		
		#region GetSkipAdvertisement
		
		public static void GetSkipAdvertisement(int id, string email, Action<Error, bool> callback)
		{
			// The store type is read on the calling thread before the coroutine starts, so it
			// reflects the store at the time of the call.
			string storeType = StoreManager.GetStoreType().ToString();
			
			StartCoroutine(GetSkipAdvertisementAsync(id, email, storeType, callback));
		}
		
		public static IEnumerator GetSkipAdvertisementAsync(int id, string email, string storeType, Action<Error, bool> callback) 
		{
			Hashtable data = new Hashtable();		
			data.Add("mpu_id", id);
			data.Add("mpu_email", email);
			data.Add("mpu_store_type", storeType);
			
			WWWForm form = PackData(data, IGCryptoUtils.DataType.ClientToServer, false, false);
			
			WWW www = new WWW(GetAuthenticationUrl() + "mode=get_skip_advertisement", form);
			yield return www;
			
			try 
			{
				Answer answer = ParseAnswer(www, false, false);
				answer.CheckError();
				
				// A missing or non-bool "skip_ads" throws here and is reported as AnswerError with
				// false.
				bool skipAds = (bool)answer.m_data["skip_ads"];
				
				callback.Invoke(answer.m_error, skipAds);
			} 
			catch (Exception ex) 
			{
				callback.Invoke(Error.AnswerError, false);
			}
		}
		
		#endregion
	}
}
