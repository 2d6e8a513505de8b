/*
 * Runs the friends screen: it asks the server for friends, builds one item per friend with a
 * ranking score, sorts them into ranks and shows them in a scroll list. A second request fetches
 * the server time, from which the number of gifts the player may still send is worked out using
 * gift timers stored in the profile. Sending a gift spends one, records a timer and calls the
 * server; a failed send hands the gift back and offers a retry. Draw and Tick only skip items
 * lying wholly outside the list frame, and buttons 2 and 3 track whether the list can scroll
 * further.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

[System.Serializable] public class FacebookFriendsScreen : FrontendPanel, IExperienceListener
{
	[SerializeField] private HUDTextureWH m_topTitle = new HUDTextureWH("frame_top");
	[SerializeField] private HUDTextureWH m_leftTitle = new HUDTextureWH("frame_left");
	[SerializeField] private Rect m_rightTitle;
	[SerializeField] private HUDTextureWH m_topBody = new HUDTextureWH("frame_top");
	[SerializeField] private HUDTextureWH m_leftBody = new HUDTextureWH("frame_left");
	[SerializeField] private HUDTextureWH m_leftLaurel = new HUDTextureWH("frame_top");
	[SerializeField] private HUDTextureWH m_rightLaurel = new HUDTextureWH("frame_top");
	[SerializeField] private Rect m_bottomBody;
	[SerializeField] private Rect m_rightBody;
	[SerializeField] private ButtonTwoStateWithText m_gifts = null;
	/// <summary>
	/// Alpha of the full-screen dimming texture drawn behind the panel.
	/// </summary>
	[SerializeField] private float m_offsetPixelAlpha = 0.7f;
	[SerializeField] private HUDLabel m_friendListLabel;
	[SerializeField] private HUDLabel m_freeGifts;
	[SerializeField] private HUDLabel m_rank;
	[SerializeField] private HUDLabel m_name;
	[SerializeField] private HUDLabel m_wins;
	[SerializeField] private HUDLabel m_battles;
	[SerializeField] private HUDLabel m_XP;
	[SerializeField] private HUDLabel m_send;
	[SerializeField] private HUDLabel m_wait;
	[SerializeField] private HUDLabel m_noFriends;
	[SerializeField] private UniversalScrollList m_friendScrollList = new UniversalScrollList();
	[SerializeField] private FacebookFriendItem m_friendItemPrototype = new FacebookFriendItem();
	[SerializeField] private Texture2D m_offsetPixel;
	/// <summary>
	/// Friend items in rank order; refilled by OnGettedFriendsInfo after being cleared in OnStart.
	/// </summary>
	private List<FacebookFriendItem> m_curFriendsItems = new List<FacebookFriendItem>();
	private Color m_guiColor;
	private Color m_tempColor;
	private Rect m_curRect = new Rect();
	private Vector2 m_curOffset = new Vector2();
	private Rect m_rightTitleRect = new Rect();
	private Rect m_bottomBodyRect = new Rect();
	private Rect m_rightBodyRect = new Rect();
	/// <summary>
	/// True until the friends request has been answered; picks which labels Draw shows.
	/// </summary>
	private bool m_waiting = true;
	/// <summary>
	/// Gifts the player can still send; -1 until the server time arrives, and any value of 0 or
	/// less is shown as "0".
	/// </summary>
	private int m_giftCount = -1;
	/// <summary>
	/// Server time in seconds, kept running by Tick once it is positive; -1 while unknown.
	/// </summary>
	private float m_serverTime = -1;

	/// <summary>
	/// Calls to Log are compiled out unless DEBUG_FACEBOOK_FRIENDS_SCREEN is defined.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG_FACEBOOK_FRIENDS_SCREEN")]
	private void Log(string message)
	{
	}

	public override void Init(Atlas atlas)
	{
		base.Init(atlas);

		m_friendScrollList.Init(0, 1);
		m_friendScrollList.SetCurItem(0);

		// The current GUI color is kept so Draw can restore it after dimming the screen.
		m_guiColor = GUI.color;
		m_tempColor = new Color(m_guiColor.r, m_guiColor.g, m_guiColor.b, m_offsetPixelAlpha);

		m_topBody.Init(atlas);
		m_leftBody.Init(atlas);

		// Turns a 0..1 rect into pixels anchored at its far edge with a negative extent, so the
		// same piece can be drawn back toward the near edge; e.g. (0.1, 0.8, 0.8, 0.05) on
		// 1000x600 gives (100, 510, 800, -30).
		m_bottomBodyRect.Set(m_bottomBody.x * Screen.width, (m_bottomBody.y + m_bottomBody.height) * Screen.height, m_bottomBody.width * Screen.width, -m_bottomBody.height * Screen.height);
		m_rightBodyRect.Set((m_rightBody.x + m_rightBody.width) * Screen.width, m_rightBody.y * Screen.height, -m_rightBody.width * Screen.width, m_rightBody.height * Screen.height);
		
		m_topTitle.Init(atlas);
		m_leftTitle.Init(atlas);

		// Same far-edge anchoring as the body rects, mirrored horizontally for the right side of
		// the title.
		m_rightTitleRect.Set((m_rightTitle.x + m_rightTitle.width) * Screen.width, m_rightTitle.y * Screen.height, -m_rightTitle.width * Screen.width, m_rightTitle.height * Screen.height);
		
		m_gifts.Init(atlas);

		m_leftLaurel.Init(atlas);
		m_rightLaurel.Init(atlas);

		m_friendListLabel.Init();
		m_friendListLabel.CalcFixedFont("8");

		m_freeGifts.Init();
		m_freeGifts.CalcFixedFont("8");
		m_rank.Init();
		m_rank.CalcFixedFont("8");
		m_name.Init();
		m_name.CalcFixedFont("8");
		m_wins.Init();
		m_wins.CalcFixedFont("8");
		m_battles.Init();
		m_battles.CalcFixedFont("8");
		m_XP.Init();
		m_XP.CalcFixedFont("8");
		m_send.Init();
		m_send.CalcFixedFont("8");
		m_wait.Init();
		m_wait.CalcFixedFont("8");
		m_noFriends.Init();
		// Fills {n} in the translated text with the gold granted for a Facebook invite.
		m_noFriends.SetText(StringExt.Translate(m_noFriends.GetID()).Replace("{n}", Profile.Instance.GetMoney().GetGoldForFacebookInvite().ToString()));
		// Registers for experience events so OnLevelUp adds a gift on each new level.
		Profile.Instance.GetExperience().GetListeners().AddListener(this);
	}
	
	public override List<IInputableGamepadItem> GetInputableGamepadItems()
	{
		List<IInputableGamepadItem> items = base.GetInputableGamepadItems();
		// Adding the scroll list lets the gamepad scroll the friends.
		items.Add(m_friendScrollList);
		return items;
	}
	
	public override List<ISelectableItem> GetSelectableItems()
	{
		List<ISelectableItem> items = base.GetSelectableItems();
		items.Add(m_gifts);
		return items;
	}
	
	public override void OnStart()
	{
		base.OnStart();

		// Resetting the server time stops Tick from advancing a stale value until CheckFreeGifts
		// answers.
		m_waiting = true;
		m_serverTime = -1;

		CheckFreeGifts();

		m_curFriendsItems.Clear();
		GetFriendsInfo();

		// Buttons 2 and 3 stay hidden until Tick shows them from the list position once friends
		// are loaded.
		m_buttons.SetVisible(2, false);
		m_buttons.SetVisible(3, false);
	}

	public override void Draw()
	{
		if (!m_active) return;

		// A full-screen texture at m_offsetPixelAlpha dims whatever lies behind the panel.
		if (m_offsetPixel != null)
		{
			GUI.color = m_tempColor;
			GUI.DrawTexture(Util.GetScreenRect(), m_offsetPixel);
			GUI.color = m_guiColor;
		}

		m_topBody.Draw();
		m_topBody.Draw(m_bottomBodyRect);
		m_leftBody.Draw();
		m_leftBody.Draw(m_rightBodyRect);

		m_topTitle.Draw();
		m_leftTitle.Draw();
		m_leftTitle.Draw(m_rightTitleRect);
		
		m_leftLaurel.Draw();
		m_rightLaurel.Draw();

		// Item rects are relative to the group, so an item is skipped when it ends at or before 0
		// or starts beyond the frame's width (or height, for a vertical list).
		GUI.BeginGroup(m_friendScrollList.GetFrame());
		for (int i = 0; i < m_curFriendsItems.Count; i++)
		{
			m_curRect = m_friendScrollList.GetRect(i);
			if ((m_friendScrollList.IsHorisontal()    && (m_curRect.xMin + m_curRect.width) <= 0) ||
			    (m_friendScrollList.IsHorisontal()    && (m_curRect.xMin                    >  m_friendScrollList.GetFrame().width)) ||
			    (!m_friendScrollList.IsHorisontal() && (m_curRect.yMin + m_curRect.height)  <= 0) ||
			    (!m_friendScrollList.IsHorisontal() && (m_curRect.yMin                    >  m_friendScrollList.GetFrame().height)))
			{
				continue;
			}
			m_curOffset.x = m_curRect.xMin;
			m_curOffset.y = m_curRect.yMin;
			m_curFriendsItems[i].Draw(m_curOffset);
		}
		GUI.EndGroup();

		// Buttons are still drawn while a wait or message board is up, but their presses are
		// ignored.
		bool isButtons = !(WaitingManager.Instance.IsActive() || MessageBoardManager.Instance.IsActive());
		int ind = m_buttons.Draw(true);
		
		if (ind != -1 && !m_isHiding && isButtons)
		{
			switch (ind)
			{
			case 0:
			{
				Hide();
				m_listener.CallMethod(i => i.OnButtonPressed(FrontendManager.Panels.MainMenu, FrontendManager.SoundType.LettersOut));
				break;
			}
			case 1:
			{
				Hide();
				m_listener.CallMethod(i => i.OnButtonPressed(FrontendManager.Panels.InviteScreen, FrontendManager.SoundType.LettersOut));
				break;
			}
			}
		}

		m_friendListLabel.Draw();

		// Only one of wait, no-friends or the column headers is shown at a time.
		if (m_waiting)
		{
			m_wait.Draw();
		}
		else if (m_curFriendsItems.Count == 0)
		{
			m_noFriends.Draw();
		}
		else
		{
			m_send.Draw();
			m_rank.Draw();
			m_name.Draw();
			m_wins.Draw();
			m_battles.Draw();
			m_XP.Draw();
		}

		if (m_giftCount > 0)
		{
			m_freeGifts.Draw(m_giftCount.ToString());
		}
		else
		{
			m_freeGifts.Draw("0");
		}

		// Pressing the gifts button opens the message board explaining gifts; Tick then hands over
		// to the board until it closes.
		if (m_gifts.DrawWithText())
		{
			MessageBoardManager.Instance.SetActive(MessageBoardManager.Messages.FacebookGiftsDescription);
		}

		m_joystickKeyboardHelpButton.DrawWithText();
		MessageBoardManager.Instance.Draw();
	}

	public void OnLevelUp(int level)
	{
		// Each level counts as one gift, matching the level term added in OnGettedServerTime.
		m_giftCount++;
		UpdateGiftButtonVisible();
	}

	public override void Tick(float delta)
	{
		if (!m_active) return;

		// Advanced with Time.deltaTime rather than delta; stays put while the time is still
		// unknown.
		if (m_serverTime > 0)
		{
			m_serverTime += Time.deltaTime;
		}

		base.Tick(delta);

		// While the message board is open it alone is ticked, freezing the list and the gifts
		// button.
		if (MessageBoardManager.Instance.IsActive())
		{
			MessageBoardManager.Instance.Tick();
			return;
		}

		m_friendScrollList.Tick(delta);
		
		// Items are ticked with the frame origin, not with their own rect as in Draw.
		m_curOffset.x = m_friendScrollList.GetFrame().xMin;
		m_curOffset.y = m_friendScrollList.GetFrame().yMin;
		for (int i = 0; i < m_curFriendsItems.Count; i++)
		{
			m_curRect = m_friendScrollList.GetRect(i);
			if ((m_friendScrollList.IsHorisontal()    && (m_curRect.xMin + m_curRect.width) <= 0) ||
			    (m_friendScrollList.IsHorisontal()    && (m_curRect.xMin                    >  m_friendScrollList.GetFrame().width)) ||
			    (!m_friendScrollList.IsHorisontal() && (m_curRect.yMin + m_curRect.height)  <= 0) ||
			    (!m_friendScrollList.IsHorisontal() && (m_curRect.yMin                    >  m_friendScrollList.GetFrame().height)))
			{
				continue;
			}
			m_curFriendsItems[i].Tick(m_curOffset);
		}

		// Button 2 is shown when the list is not at its first item and button 3 when it is not at
		// its last.
		if (!m_waiting && m_curFriendsItems.Count > 0)
		{
			if (m_friendScrollList.IsTheFirst())
			{
				m_buttons.SetVisible(2, false);
			}
			else
			{
				m_buttons.SetVisible(2, true);
			}
			if (m_friendScrollList.IsTheLast())
			{
				m_buttons.SetVisible(3, false);
			}
			else
			{
				m_buttons.SetVisible(3, true);
			}
		}

		m_gifts.Tick();
	}

	public void OnSendGift(FacebookFriendItem item)
	{
		// No gift is spent when none remain, so a retry after the count reached 0 does nothing.
		if (m_giftCount > 0)
		{
			m_giftCount--;
			UpdateGiftButtonVisible();

			item.SetGiftButtonVisible(false);
			item.SetGiftSending(true);
			
			// Records the send time as a timer; ReturnGift removes the latest timer if the send
			// fails.
			Profile.Instance.GetCurrentSettings().AddGiftTimer((int)(m_serverTime));
			HTTPServer.Facebook.SendGift(item.GetUID(), OnGiftSended);
		}
	}

	private void GetFriendsInfo()
	{
		HTTPServer.Facebook.GetFriendsInfo(true, 1, OnGettedFriendsInfo);
	}

	/// <summary>
	/// On failure the gift is refunded first; the retry looks the friend up by UID and goes through
	/// OnSendGift again, spending a gift afresh.
	/// </summary>
	private void OnGiftSended(bool isValid, string uid)
	{
		if (!isValid)
		{
			ReturnGift(uid);
			ConnectionErrorManager.Instance.ShowConnectionError(() =>
			{
				for (int i = 0; i < m_curFriendsItems.Count; i++)
				{
					if (m_curFriendsItems[i].GetUID() == uid)
					{
						OnSendGift(m_curFriendsItems[i]);
						break;
					}
				}
			});
		}
		else
		{
			for (int i = 0; i < m_curFriendsItems.Count; i++)
			{
				if (m_curFriendsItems[i].GetUID() == uid)
				{
					m_curFriendsItems[i].UpdateTimer();
					m_curFriendsItems[i].SetGifted(false);
					m_curFriendsItems[i].SetGiftSending(false);
					// The player's own entry never gets a gift button.
					m_curFriendsItems[i].SetGiftButtonVisible(uid != Profile.Instance.GetCurrentSettings().GetUID());
					break;
				}
			}
			UpdateGiftButtonVisible();
		}
	}

	private void OnGettedFriendsInfo(bool isValid, FriendsInfoParsingItem data)
	{
		if(!isValid)
		{
			ConnectionErrorManager.Instance.ShowConnectionError(() =>
	           {
				GetFriendsInfo();
			});
			return;
		}

		// A list with one friend or none ends waiting and leaves the no-friends label showing.
		if (data.m_friends.Count > 1)
		{
			foreach (FriendsInfoParsingItem.FriendData friend in data.m_friends)
			{
				FacebookFriendItem item = new FacebookFriendItem(m_friendItemPrototype);
				item.Init();
				item.SetUID(friend.m_uid);
				item.SetName(friend.m_name);
				item.LoadFoto(friend.m_pic);
				item.SetActive(true);
				item.SetRemainingTime(friend.m_giftTimer);
				item.SetGifted(friend.m_isGiftYou);

				item.SetWins(friend.m_wins);
				item.SetBattlesCount(friend.m_battles);
				item.SetTotalXP(friend.m_xp);
				// Adding 1 to battles avoids dividing by zero; e.g. 1000 XP, 3 wins, 5 battles
				// gives 3000 / 6 = 500.
				item.SetRankingPoints(item.GetTotalXP() * item.GetWins() / (item.GetBattlesCount() + 1));

				item.SetGiftButtonVisible(item.GetUID() != Profile.Instance.GetCurrentSettings().GetUID());
				// When an item's timer expires, the free gifts are counted again from the server
				// time and the item refreshes its own timer.
				item.OnSendGift += OnSendGift;
				item.OnTimerExpired += CheckFreeGifts;
				item.OnTimerExpired += item.UpdateTimer;
				m_curFriendsItems.Add(item);
			}

			// OrderByDescending is stable, so friends with equal points keep the server's order;
			// rank 1 is the highest score.
			m_curFriendsItems = m_curFriendsItems.OrderByDescending(x=>x.GetRankingPoints()).ToList();
			for (int i = 0; i < m_curFriendsItems.Count; i++)
			{
				m_curFriendsItems[i].SetRank(i + 1);
			}
			// Sizes the list to the new item count and starts at the first item.
			m_friendScrollList.Init(m_curFriendsItems.Count, 1);
			m_friendScrollList.SetCurItem(0);
			m_friendScrollList.Tick(1.0f);
			UpdateGiftButtonVisible();
			m_waiting = false;
		}
		else
		{
			m_waiting = false;
		}
	}

	private void CheckFreeGifts()
	{
		HTTPServer.Facebook.GetServerTime(OnGettedServerTime);
	}

	private void OnGettedServerTime(bool isValid, ServerTimeParsingItem res)
	{
		if (!isValid)
		{
			ConnectionErrorManager.Instance.ShowConnectionError(() => CheckFreeGifts());
			return;
		}
		int freeGifts = 0;
		m_serverTime = res.m_time;
		List<int> giftTimers = Profile.Instance.GetCurrentSettings().GetGiftTimers();
		// Starts at minus the number of stored timers and adds one for each timer older than
		// res.m_timer, removing it, so the result is minus the timers still running; e.g. 3 timers
		// with 1 expired gives -2.
		freeGifts = -giftTimers.Count;
		for (int i = 0; i < giftTimers.Count; i++)
		{
			if (res.m_time - giftTimers[i] >= res.m_timer)
			{
				freeGifts++;
				giftTimers.RemoveAt(i);
				i--;
			}
		}
		if (freeGifts > 0)
		{
			Profile.Instance.GetCurrentSettings().SetGiftTimers(giftTimers);
		}

		// Sum of the stored free gifts, the running-timer penalty, the level and the starting
		// gifts; e.g. 5 - 2 + 4 + 1 = 8.
		m_giftCount = Profile.Instance.GetCurrentSettings().GetUserFBFreeGiftsCount() + 
		              freeGifts + 
		              Profile.Instance.GetExperience().GetLevel() + 
		              Profile.Instance.GetCurrentSettings().GetStartFreeGifts();
		UpdateGiftButtonVisible();
	}

	private void ReturnGift(string uid)
	{
		m_giftCount++;
		List<int> giftTimers = Profile.Instance.GetCurrentSettings().GetGiftTimers();
		// Expects at least one timer, the one added by OnSendGift for this send.
		giftTimers.RemoveAt(giftTimers.Count - 1);
		Profile.Instance.GetCurrentSettings().SetGiftTimers(giftTimers);
		for (int i = 0; i < m_curFriendsItems.Count; i++)
		{
			if (m_curFriendsItems[i].GetUID() == uid)
			{
				m_curFriendsItems[i].SetRemainingTime(-1);
				m_curFriendsItems[i].SetGiftButtonVisible(uid != Profile.Instance.GetCurrentSettings().GetUID());
				m_curFriendsItems[i].SetGiftSending(false);
				break;
			}
		}
		UpdateGiftButtonVisible();
	}

	private void UpdateGiftButtonVisible()
	{
		foreach (FacebookFriendItem item in m_curFriendsItems)
		{
			// A button is shown only while gifts remain, the entry is not the player and the item
			// itself allows sending.
			item.SetGiftButtonVisible(m_giftCount > 0 && item.GetUID() != Profile.Instance.GetCurrentSettings().GetUID() && item.CanSendGift());
		}
	}
}
