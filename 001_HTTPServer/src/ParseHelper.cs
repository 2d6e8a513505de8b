/*
 * Logs into a Parse backend with the profile's UID and pulls the player's saved coins and sword
 * flag into the local profile. Init calls Login. SetUID replaces the UID, resets the retry budget,
 * and schedules Login and CheckPlayerData with delays of 1 and 11. The coroutines poll their
 * requests each frame until isDone. A failed login with code 404 leads to registration, and a
 * successful registration calls Login again.
 */
using System;
using System.Collections;
using System.Diagnostics;
using UnityEngine;

public class ParseHelper : SingletonGameObject<ParseHelper>
{
	private bool m_loggedIn;

	private int m_coins;

	private string m_uid = string.Empty;

	/// <summary>
	/// Decremented before each authentication attempt; starting at 2 allows attempts at 1 and 0,
	/// and the third run stops at -1.
	/// </summary>
	private int m_LoginTries = 2;

	[Conditional("DEBUG_PARSE_HELPER")]
	private void Log(string msg)
	{
	}

	protected override void Init()
	{
		this.Login();
	}

	/// <summary>
	/// Reloads m_uid from the current profile settings, overwriting any UID set earlier through
	/// SetUID.
	/// </summary>
	private bool CheckHasUid()
	{
		this.m_uid = SingletonGameObject<Profile>.Instance.GetCurrentSettings().GetUID();
		return this.m_uid != string.Empty;
	}

	public void Login()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			return;
		}
		if (!this.CheckHasUid())
		{
			return;
		}
	}

	private IEnumerator Login_routine()
	{
		if (--this.m_LoginTries < 0)
		{
			yield break;
		}
		// The password is the UID's hash code as a decimal string, the same value that
		// Register_routine stores.
		ParseInstance auth_user = ParseClass.Authenticate(this.m_uid, this.m_uid.GetHashCode().ToString());
		while (!auth_user.isDone)
		{
			yield return null;
		}
		if (auth_user.error != null)
		{
			if (auth_user.code == 404)
			{
				this.Register();
			}
		}
		else
		{
			this.m_loggedIn = true;
		}
		yield break;
	}

	private void Register()
	{
	}

	private IEnumerator Register_routine()
	{
		ParseInstance user = ParseClass.users.New();
		user.Set("username", this.m_uid);
		user.Set("password", this.m_uid.GetHashCode().ToString());
		user.Create();
		while (!user.isDone)
		{
			yield return null;
		}
		if (user.error != null)
		{
		}
		else
		{
			this.Login();
		}
		yield break;
	}

	public void SetUID(string uid)
	{
		this.m_uid = uid;
		this.m_LoginTries = 2;
		SingletonGameObject<SceneHelper>.Instance.ScheduleAction(new System.Action(this.Login), 1f, SceneHelper.ActionType.Simple);
		SingletonGameObject<SceneHelper>.Instance.ScheduleAction(new System.Action(this.CheckPlayerData), 11f, SceneHelper.ActionType.Simple);
	}

	public void CheckPlayerData()
	{
	}

    private IEnumerator CheckPlayerData_routine()
    {
		int coins = 0;
		bool sword = false;
		string userid = string.Empty;
		ParseClass playerInfoClass = new ParseClass("/classes/PlayerInfo");
		// Backslashes are escaped before quotes, so the backslashes added for quotes are not
		// doubled again: a"b becomes a\"b inside the JSON where clause.
		string escapedUid = (this.m_uid ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");
		string query = "where={\"userid\":\"" + escapedUid + "\"}";
		ParseInstanceCollection collection;
		// If List throws, the routine ends without touching the profile; only the first matching
		// record is used.
		try
		{
			collection = playerInfoClass.List(query);
		}
		catch
		{
			yield break;
		}
		while (!collection.isDone)
		{
			yield return null;
		}
		if (collection.error != null)
		{
		}
		else
		{
			if (collection.items != null)
			{
				if (collection.items.Length != 0)
				{
					ParseInstance inst = collection.items[0];
					coins = inst.Get<int>("coins");
					sword = inst.Get<bool>("sword");
					userid = inst.Get<string>("userid");
					Profile profile = SingletonGameObject<Profile>.Instance;
					if (sword && !profile.GetInventory().IsOwned(profile.GetInventory().GetKolhidSwordId()))
					{
						profile.GetInventory().AddItem(profile.GetInventory().GetKolhidSwordId());
						profile.SaveAll();
						if (SingletonGameObject<GameManager>.Instance.IsMainMenu())
						{
							FrontendManager.Instance().AddKollhidSwordInShopScreen();
						}
					}
					// Only growth in the server total since the last recorded sum is credited.
					// With last 100, server 150 and pending 20, the amount is 70 if a transfer is
					// already allowed, or 50 with the flag then set to 1.
					if (coins > profile.GetCurrentSettings().GetLastDinariusSum())
					{
						if (profile.GetCurrentSettings().GetCanGetTransferDinarius() == 1)
						{
							profile.GetCurrentSettings().SetTransferDinarius(coins - profile.GetCurrentSettings().GetLastDinariusSum() + profile.GetCurrentSettings().GetTransferDinariusCount());
						}
						else
						{
							profile.GetCurrentSettings().SetTransferDinarius(coins - profile.GetCurrentSettings().GetLastDinariusSum());
							profile.GetCurrentSettings().SetCanTransferDinarius(1);
						}
						profile.GetCurrentSettings().SetLastDinariusSum(coins);
						profile.SaveAll();
					}
					if (collection.items.Length > 1)
					{
					}
				}
			}
		}
		yield break;
	}

	public bool IsLoggedIn()
	{
		return this.m_loggedIn;
	}
}
