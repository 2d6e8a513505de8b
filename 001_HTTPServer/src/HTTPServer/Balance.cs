using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine;

using JsonFx.Json;

using IGCryptoUtils = global::IGCryptoUtils;
using Debug = UnityEngine.Debug;

namespace HTTPServer {
	/// <summary>
	/// Editor-side upload of economy settings; each upload asks the server for the next version
	/// number first, then sends data signed with the caller's private key.
	/// </summary>
	public class Balance : Utils {

		/// <summary>
		/// Compiled out unless DEBUG_HTTP_SERVER_BALANCE is defined.
		/// </summary>
		[Conditional("DEBUG_HTTP_SERVER_BALANCE")]
		private static void Log(string msg)
		{
		}

		public static string GetBalanceExperienceUrl() { return ServerUrl + "balance/experience.php?"; }
		public static string GetBalanceMoneyUrl() { return ServerUrl + "balance/money.php?"; }
		public static string GetBalanceShopUrl() { return ServerUrl + "balance/shop.php?"; }

		/// <summary>
		/// Results are only logged; there is no callback, so the caller cannot find out whether the
		/// upload succeeded.
		/// </summary>
		public static IEnumerator SendBalanceExpAsync(Experience exp, string xmlPrivateKey)
		{

			string url = GetBalanceExperienceUrl() + "mode=get_next_version";
			WWW www = new WWW(url);
			while (!www.isDone) yield return 0;

			Answer answerNext;
			if (!TryParseAnswerSign(www, out answerNext)) {
				Debug.LogWarning("!TryParseAnswerSign mode=get_next_version");
				yield break;
			}
			if (answerNext.m_error != Error.None) {
				Debug.LogWarning("Request '" + url + "' rejected! " + answerNext.m_errorText);
				yield break;
			}

			int nextVersion;
			// The upload is dropped if next_version is missing or not an int; the raw JSON is
			// logged to help diagnose it.
			if (!answerNext.m_data.GetInt("next_version", out nextVersion, true)) {
				Debug.LogWarning("Wrong format! " + answerNext.m_json);
				yield break;
			}

			url = GetBalanceExperienceUrl() + "mode=add";

			Hashtable data = new Hashtable();
			Hashtable balance = new Hashtable();
			// Putting the server-issued version inside the signed JSON ties the signature to that
			// version, so a signed payload is not valid under any other version.
			balance.Add("balance_version", nextVersion);
			
			balance.Add("global_exp_coeficient", exp.GetGlobalExpCoeficient());
			balance.Add("global_money_coeficient", exp.GetGlobalMoneyCoeficient());
			balance.Add("diff_arena_more_or_equal", exp.GetExpDiffArenaLevel().m_moreOrEqual);
			balance.Add("diff_arena_less", exp.GetExpDiffArenaLevel().m_less);

			// The signature covers the exact UTF-8 bytes of this JSON string, so the string sent
			// must be this one, unchanged.
			string balanceJson = balance.ToJson();
			data.Add("balance_json", balanceJson);
			// Signed twice: the payload with the Balance key here, and the whole form with the
			// EditorToServer key by PackDataSign.
			byte[] signature = IGCryptoUtils.SignData(balanceJson.ToBytesFromUTF8(), IGCryptoUtils.DataType.Balance, xmlPrivateKey);
			data.Add("signature", signature.ToBase64String());

			WWWForm form = PackDataSign(data, IGCryptoUtils.DataType.EditorToServer);
			www = new WWW(url, form);
			while (!www.isDone) yield return 0;

			Answer answerBalanceExp;
			if (!TryParseAnswerSign(www, out answerBalanceExp)) {
				Debug.LogWarning("!TryParseAnswerSign");
				yield break;
			}
			// Success needs no action; only rejections are logged.
			if (answerBalanceExp.m_error == Error.None) {
			} else {
				Debug.LogWarning("Request '" + url + "' rejected! Error is '" + answerBalanceExp.m_errorText + "'");
			}
		}

		public static IEnumerator SendBalanceMoneyAsync(Money money, string xmlPrivateKey)
		{
			string url = GetBalanceMoneyUrl() + "mode=get_next_version";
			WWW www = new WWW(url);
			while (!www.isDone) yield return 0;
			
			Answer answerNext;
			if (!TryParseAnswerSign(www, out answerNext)) {
				Debug.LogWarning("!TryParseAnswerSign mode=get_next_version");
				yield break;
			}
			if (answerNext.m_error != Error.None) {
				Debug.LogWarning("Request '" + url + "' rejected! " + answerNext.m_errorText);
				yield break;
			}
			
			int nextVersion;
			if (!answerNext.m_data.GetInt("next_version", out nextVersion, true)) {
				Debug.LogWarning("Wrong format! " + answerNext.m_json);
				yield break;
			}
			
			url = GetBalanceMoneyUrl() + "mode=add";
			
			Hashtable data = new Hashtable();
			Hashtable balance = new Hashtable();
			
			balance.Add("balance_version", nextVersion);
			
			balance.Add("gold_bribery", money.GetGoldBribery());
			balance.Add("rent_price", money.GetRentPrice());
			balance.Add("gold_reset_skill", money.GetGoldResetSkill());
			balance.Add("gold_buy_skill_points", money.GetGoldBuySkillPoints());
			
			// Ten garlic price bands, each covering five area levels, plus one band for level 46
			// and above.
			Money.GarlicPrices gp = money.GetGarlicPrices();
			balance.Add("cost_on_area_level1to5", gp.m_garlicCostOnAreaLevel1to5);
			balance.Add("cost_on_area_level6to10", gp.m_garlicCostOnAreaLevel6to10);
			balance.Add("cost_on_area_level11to15", gp.m_garlicCostOnAreaLevel11to15);
			balance.Add("cost_on_area_level16to20", gp.m_garlicCostOnAreaLevel16to20);
			balance.Add("cost_on_area_level21to25", gp.m_garlicCostOnAreaLevel21to25);
			balance.Add("cost_on_area_level26to30", gp.m_garlicCostOnAreaLevel26to30);
			balance.Add("cost_on_area_level31to35", gp.m_garlicCostOnAreaLevel31to35);
			balance.Add("cost_on_area_level36to40", gp.m_garlicCostOnAreaLevel36to40);
			balance.Add("cost_on_area_level41to45", gp.m_garlicCostOnAreaLevel41to45);
			balance.Add("cost_on_area_level46and_more", gp.m_garlicCostOnAreaLevel46andMore);
			
			string balanceJson = balance.ToJson();
			data.Add("balance_json", balanceJson);
			byte[] signature = IGCryptoUtils.SignData(balanceJson.ToBytesFromUTF8(), IGCryptoUtils.DataType.Balance, xmlPrivateKey);
			data.Add("signature", signature.ToBase64String());
			
			WWWForm form = PackDataSign(data, IGCryptoUtils.DataType.EditorToServer);
			www = new WWW(url, form);
			while (!www.isDone) yield return 0;
			
			Answer answerBalanceExp;
			if (!TryParseAnswerSign(www, out answerBalanceExp)) {
				Debug.LogWarning("!TryParseAnswerSign");
				yield break;
			}
			if (answerBalanceExp.m_error == Error.None) {
			} else {
				Debug.LogWarning("Request '" + url + "' rejected! Error is '" + answerBalanceExp.m_errorText + "'");
			}
		}

		/// <summary>
		/// Shop data is sent as base64 of the raw bytes, under the field "shop_xml"; the signed
		/// fields are "data_json" and "data_sign", not the names used by the other two uploads.
		/// </summary>
		public static IEnumerator SendBalanceShopAsync(byte[] shopBin, int formatShopFileVersion, string xmlPrivateKey)
		{
			string url = GetBalanceShopUrl() + "mode=get_next_version";
			WWW www = new WWW(url);
			while (!www.isDone) yield return 0;
			
			Answer answerNext;
			if (!TryParseAnswerSign(www, out answerNext)) {
				Debug.LogWarning("!TryParseAnswerSign mode=get_next_version");
				yield break;
			}
			if (answerNext.m_error != Error.None) {
				Debug.LogWarning("Request '" + url + "' rejected! " + answerNext.m_errorText);
				yield break;
			}
			
			int nextVersion;
			if (!answerNext.m_data.GetInt("next_version", out nextVersion, true)) {
				Debug.LogWarning("Wrong format! " + answerNext.m_json);
				yield break;
			}
			
			url = GetBalanceShopUrl() + "mode=add";
			
			Hashtable data = new Hashtable();
			Hashtable balance = new Hashtable();
			balance.Add("balance_version", nextVersion);

			// The format version travels inside the signed payload, so the server receives it
			// bound to the shop bytes.
			balance.Add("format_shop_file_version", formatShopFileVersion);
			balance.Add("shop_xml", shopBin.ToBase64String());

			string dataJson = balance.ToJson();
			data.Add("data_json", dataJson);
			byte[] signature = IGCryptoUtils.SignData(dataJson.ToBytesFromUTF8(), IGCryptoUtils.DataType.Balance, xmlPrivateKey);
			data.Add("data_sign", signature.ToBase64String());
			
			WWWForm form = PackDataSign(data, IGCryptoUtils.DataType.EditorToServer);
			www = new WWW(url, form);
			while (!www.isDone) yield return 0;
			
			Answer answerBalanceExp;
			if (!TryParseAnswerSign(www, out answerBalanceExp)) {
				Debug.LogWarning("!TryParseAnswerSign");
				yield break;
			}
			if (answerBalanceExp.m_error == Error.None) {
			} else {
				Debug.LogWarning("Request '" + url + "' rejected! Error is '" + answerBalanceExp.m_errorText + "'");
			}
		}

	}
}
