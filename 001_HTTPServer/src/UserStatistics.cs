/*
 * Sends a statistics report to statistics/user_stats.php on the server. CollectStats starts a
 * coroutine either with level 0, which asks the server for the level, or with a level and request
 * parsed from a four-part command. The coroutine stops when the level is 0 or out of range.
 * Otherwise it posts device, build and account identifiers, profile progress, equipment and
 * statistics-screen counters. Levels 2 and 4 add the settings UID as fb_id, and levels 3 and 4 add
 * the compressed binary save. A hash of summary values goes with the report, and any error in the
 * server answer is swallowed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class UserStatistics
{
	[Conditional("DEBUG_USER_STATISTICS")]
	private static void Log(string msg)
	{
	}

	/// <summary>
	/// Adds one field per key listed in each StatisticsScreen array, named by the key's string and
	/// filled with the value from the matching statistics section.
	/// </summary>
	private static void CollectStaticictScreen(WWWForm form)
	{
		Statistics statictics = SingletonGameObject<Profile>.Instance.GetStatistics();
		foreach (StGeneral.Key i in StatisticsScreen.sm_stGeneral)
		{
			form.AddField(i.ToString(), statictics.GetGeneral().GetValues()[i]);
		}
		foreach (StGoodFighting.Key j in StatisticsScreen.sm_stGoodFighting)
		{
			form.AddField(j.ToString(), statictics.GetGoodFighting().GetValues()[j]);
		}
		foreach (StTraps.Key k in StatisticsScreen.sm_stTraps)
		{
			form.AddField(k.ToString(), statictics.GetTraps().GetValues()[k]);
		}
		foreach (StCrowd.Key l in StatisticsScreen.sm_stCrowd)
		{
			form.AddField(l.ToString(), statictics.GetCrowd().GetValues()[l]);
		}
		foreach (StBadFighting.Key m in StatisticsScreen.sm_stBadFighting)
		{
			form.AddField(m.ToString(), statictics.GetBadFighting().GetValues()[m]);
		}
		foreach (StChain.Key n in StatisticsScreen.sm_stChain)
		{
			form.AddField(n.ToString(), statictics.GetChain().GetValues()[n]);
		}
		foreach (StInventory.Key o in StatisticsScreen.sm_stInventory)
		{
			form.AddField(o.ToString(), statictics.GetInventory().GetValues()[o]);
		}
	}

	public static void CollectStats()
	{
		// Level 0 makes the coroutine ask the server for the level; the coroutine runs on the
		// Profile singleton.
		SingletonGameObject<Profile>.Instance.StartCoroutine(CollectStatsAsync(0, string.Empty));
	}

	public static void CollectStats(MonoBehaviour go, string[] splits)
	{
		// Needs exactly four parts: index 1 is the request text and index 3 is the level. For
		// example, ["x","req","y","2"] gives level 2 with request "req"; a non-integer level does
		// nothing.
		if (splits.Length != 4)
		{
			return;
		}
		int level;
		if (!int.TryParse(splits[3], out level))
		{
			return;
		}
		go.StartCoroutine(CollectStatsAsync(level, splits[1]));
	}

	private static IEnumerator CollectStatsAsync(int constUserStatsLevel, string request)
	{
		string url = HTTPServer.Utils.ServerUrl + "statistics/user_stats.php";
		// With no network, the coroutine ends before sending any request.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			yield break;
		}
		int userStatsLevel;
		// A positive caller level skips the server query; zero or a negative level asks the
		// server.
		if (constUserStatsLevel > 0)
		{
			userStatsLevel = constUserStatsLevel;
		}
		else
		{
			WWW m_load = new WWW(string.Concat(new string[]
			{
				url,
				"?mode=get_level&uid=",
				SecurityManager.GetDeviceUniqueIdentifier(),
				"&adv_id=",
				InfoHelper.AdvertisingIdentifier,
				"&ven_id=",
				InfoHelper.VendorId,
				"&mpu_id=",
                SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId.ToString()
			}));
			// Waits for the download; a transport error or a non-integer body ends the coroutine
			// silently.
			yield return m_load;
			if (m_load.error != null)
			{
				yield break;
			}
			if (!int.TryParse(m_load.text, out userStatsLevel))
			{
				yield break;
			}
		}
		if (userStatsLevel == 0)
		{
			yield break;
		}
		// Only levels 1 to 4 send a report: 1 is the base report, 2 adds fb_id, 3 adds the save,
		// and 4 adds both.
		if (userStatsLevel < 0 || userStatsLevel >= 5)
		{
			yield break;
		}
		CurrentSettings cs = SingletonGameObject<Profile>.Instance.GetCurrentSettings();
		WWWForm form = new WWWForm();
		form.AddField("format_version", "1.3");
		form.AddField("build_version", InfoHelper.BundleVersion);
		form.AddField("uid", SecurityManager.GetDeviceUniqueIdentifier());
		form.AddField("adv_id", InfoHelper.AdvertisingIdentifier);
		form.AddField("ven_id", InfoHelper.VendorId);
		form.AddField("mpu_id", SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId);
		form.AddField("mpu_region", SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerRegionCode);
		form.AddField("platform", Application.platform.ToString());
		form.AddField("device_name", SystemInfo.deviceName);
		form.AddField("device_model", SystemInfo.deviceModel);
		form.AddField("cpu_frequency", SingletonGameObject<QualityManager>.Instance.GetCpuFrequency());
		form.AddField("graphics_device_name", SystemInfo.graphicsDeviceName);
		form.AddField("memory_size", SystemInfo.systemMemorySize);
		form.AddField("quality_changed", (!SingletonGameObject<Profile>.Instance.GetGraphicsQualitySettings().GetIsUsed()) ? 0 : 1);
		form.AddField("system_language", Application.systemLanguage.ToString());
		form.AddField("user_stats_level", userStatsLevel);
		form.AddField("request", request);
		bool getFbId = userStatsLevel == 2 || userStatsLevel == 4;
		bool getAllSave = userStatsLevel == 3 || userStatsLevel == 4;
		string fb_id = string.Empty;
		if (getFbId)
		{
			fb_id = cs.GetUID();
		}
		// fb_id is always sent, but stays empty at levels 1 and 3.
		form.AddField("fb_id", fb_id);
		if (getAllSave)
		{
			byte[] data = Singleton<BinaryStorage>.Instance.GetAsByteArrayCompressed();
			form.AddBinaryData("bin_save", data, "bin_save");
		}
		Money money = SingletonGameObject<Profile>.Instance.GetMoney();
		Experience exp = SingletonGameObject<Profile>.Instance.GetExperience();
		StoryProgress sp = SingletonGameObject<Profile>.Instance.GetStoryProgress();
		Inventory inventory = SingletonGameObject<Profile>.Instance.GetInventory();
		Dictionary<StGeneral.Key, int> stGeneral = SingletonGameObject<Profile>.Instance.GetStatistics().GetGeneral().GetValues();
		Dictionary<StInventory.Key, int> stInventory = SingletonGameObject<Profile>.Instance.GetStatistics().GetInventory().GetValues();

		form.AddField("gold", money.GetGold());
		form.AddField("dinarius", money.GetDenarius());
		form.AddField("character_level", exp.GetLevel());
		form.AddField("location_level", sp.GetCurrentLevel());
		form.AddField("armor", inventory.GetArmor().GetName());

		form.AddField("helmet", inventory.GetHelmet().GetName());

		form.AddField("left_weapon", inventory.GetLeftHand().GetName());

		form.AddField("right_weapon", inventory.GetRightHand().GetName());

		// These Dictionary lookups throw if a key is missing, which ends the coroutine before it
		// posts anything.
		form.AddField("bribe_count", stGeneral[StGeneral.Key.st_remit]);

		form.AddField("macler_global_count", stInventory[StInventory.Key.st_macler_items]);

		form.AddField("macler_garlic_count", stInventory[StInventory.Key.st_potion_water]);

		form.AddField("macler_salvia_count", stInventory[StInventory.Key.st_potion_health]);

		CollectStaticictScreen(form);
		// Joins the id, device name, gold, denarius, character level and location level with no
		// separators. The result is hashed as UTF-8 and sent as hex in command_hash, alongside the
		// same values in the form.
		string summaryStr = string.Concat(new object[]
		{
			SecurityManager.GetDeviceUniqueIdentifier(),
			SystemInfo.deviceName,
			money.GetGold(),
			money.GetDenarius(),
			exp.GetLevel(),
			sp.GetCurrentLevel()
		});
		byte[] dataBytes = ConvertExtensions.ToBytesFromUTF8(summaryStr);
		byte[] hash = IGCryptoUtils.GetHash(dataBytes, IGCryptoUtils.DataType.UserStatistic);
		string command_hash = ConvertExtensions.ToHexString(hash);
		form.AddField("command_hash", command_hash);
		// Supplying a WWWForm makes this a POST, with mode=send in the query.
		WWW load = new WWW(url + "?mode=send", form);
		yield return load;
		// Parses the answer and checks it for errors; any exception is caught and discarded, so a
		// failed send leaves no trace.
		try
		{
			HTTPServer.Answer answer = HTTPServer.Utils.ParseAnswer(load, false, false);
			answer.CheckError();
		}
		catch (Exception)
		{
		}
		yield break;
	}
}
