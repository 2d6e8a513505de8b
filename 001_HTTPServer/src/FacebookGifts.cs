/*
 * Shows the gifts the player has received from Facebook friends and grants them straight away. On
 * start it asks the server for friends, keeps only those whose UIDs appear among the pending
 * gifts, rolls a random reward for each and adds it to the profile, then accepts the gifts and
 * fills the scroll list. Drawing and ticking follow the friends screen: items outside the frame
 * are skipped, and buttons 1 and 2 follow the list position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

[System.Serializable] public class FacebookGifts : FrontendPanel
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
	[SerializeField] private float m_offsetPixelAlpha = 0.7f;
	[SerializeField] private HUDLabel m_giftsReceived;
	[SerializeField] private HUDLabel m_message;
	[SerializeField] private HUDLabel m_gift;
	[SerializeField] private HUDLabel m_name;
	[SerializeField] private HUDLabel m_waitLabel;
	[SerializeField] private UniversalScrollList m_giftsScrollList = new UniversalScrollList();
	[SerializeField] private FacebookGiftItem m_giftItemPrototype = new FacebookGiftItem();
	[SerializeField] private Texture2D m_offsetPixel;
	private List<FacebookGiftItem> m_curGiftsItems = new List<FacebookGiftItem>();
	private Color m_guiColor;
	private Color m_tempColor;
	private Rect m_curRect = new Rect();
	private Vector2 m_curOffset = new Vector2();
	private Rect m_rightTitleRect = new Rect();
	private Rect m_bottomBodyRect = new Rect();
	private Rect m_rightBodyRect = new Rect();
	private bool m_waiting = true;

	/// <summary>
	/// Calls to Log are compiled out unless DEBUG_FACEBOOK_GIFTS is defined.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG_FACEBOOK_GIFTS")]
	private void Log(string message)
	{
	}

	public override void Init(Atlas atlas)
	{
		base.Init(atlas);

		m_giftsScrollList.Init(0, 1);
		m_giftsScrollList.SetCurItem(0);

		m_guiColor = GUI.color;
		m_tempColor = new Color(m_guiColor.r, m_guiColor.g, m_guiColor.b, m_offsetPixelAlpha);
		
		m_topBody.Init(atlas);
		m_leftBody.Init(atlas);

		// Converts the 0..1 rects into pixels anchored at their far edge with negative extent, so
		// the top and left pieces can be drawn again for the bottom and right.
		m_bottomBodyRect.Set(m_bottomBody.x * Screen.width, (m_bottomBody.y + m_bottomBody.height) * Screen.height, m_bottomBody.width * Screen.width, -m_bottomBody.height * Screen.height);
		m_rightBodyRect.Set((m_rightBody.x + m_rightBody.width) * Screen.width, m_rightBody.y * Screen.height, -m_rightBody.width * Screen.width, m_rightBody.height * Screen.height);

		m_topTitle.Init(atlas);
		m_leftTitle.Init(atlas);
		
		m_rightTitleRect.Set((m_rightTitle.x + m_rightTitle.width) * Screen.width, m_rightTitle.y * Screen.height, -m_rightTitle.width * Screen.width, m_rightTitle.height * Screen.height);
		
		m_leftLaurel.Init(atlas);
		m_rightLaurel.Init(atlas);

		m_giftsReceived.Init();
		m_giftsReceived.CalcFixedFont("8");
		m_message.Init();
		m_message.CalcFixedFont("8");
		m_gift.Init();
		m_gift.CalcFixedFont("8");
		m_name.Init();
		m_name.CalcFixedFont("8");
		m_waitLabel.Init();
		m_waitLabel.CalcFixedFont("8");
	}

	public override void OnStart()
	{
		base.OnStart();

		// Items are cleared before the request so a reopened panel never shows old gifts.
		m_curGiftsItems.Clear();
		m_waiting = true;

		GetFriendsInfo();

		// Buttons 1 and 2 stay hidden until Tick shows them once gifts are loaded.
		m_buttons.SetVisible(1, false);
		m_buttons.SetVisible(2, false);
	}
		
	public override List<IInputableGamepadItem> GetInputableGamepadItems()
	{
		List<IInputableGamepadItem> items = base.GetInputableGamepadItems();
		items.Add(m_giftsScrollList);
		return items;
	}
		
	public override void Draw()
	{
		if (!m_active) return;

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

		GUI.BeginGroup(m_giftsScrollList.GetFrame());
		for (int i = 0; i < m_curGiftsItems.Count; i++)
		{
			m_curRect = m_giftsScrollList.GetRect(i);
			if ((m_giftsScrollList.IsHorisontal()    && (m_curRect.xMin + m_curRect.width) <= 0) ||
			    (m_giftsScrollList.IsHorisontal()    && (m_curRect.xMin                    >  m_giftsScrollList.GetFrame().width)) ||
			    (!m_giftsScrollList.IsHorisontal() && (m_curRect.yMin + m_curRect.height)  <= 0) ||
			    (!m_giftsScrollList.IsHorisontal() && (m_curRect.yMin                    >  m_giftsScrollList.GetFrame().height)))
			{
				continue;
			}
			m_curOffset.x = m_curRect.xMin;
			m_curOffset.y = m_curRect.yMin;
			m_curGiftsItems[i].Draw(m_curOffset);
		}
		GUI.EndGroup();

		// Button presses are ignored while a wait or message board is up; button 0 returns to the
		// friends screen.
		bool isButtons = !(WaitingManager.Instance.IsActive() || MessageBoardManager.Instance.IsActive());
		int ind = m_buttons.Draw(true);
		
		if (ind != -1 && !m_isHiding && isButtons)
		{
			switch (ind)
			{
			case 0:
			{
				Hide();
				m_listener.CallMethod(i => i.OnButtonPressed(FrontendManager.Panels.FriendsScreen, FrontendManager.SoundType.LettersOut));
				break;
			}
			}
		}

		m_message.Draw();
		m_gift.Draw();
		m_name.Draw();
		m_giftsReceived.Draw();
		
		// Only the wait label depends on loading; the column headers always show.
		if (m_waiting)
		{
			m_waitLabel.Draw();
		}

		m_joystickKeyboardHelpButton.DrawWithText();
		MessageBoardManager.Instance.Draw();
	}

	public override void Tick(float delta)
	{
		if (!m_active) return;

		base.Tick(delta);

		if (MessageBoardManager.Instance.IsActive())
		{
			MessageBoardManager.Instance.Tick();
			return;
		}
		
		m_giftsScrollList.Tick(delta);
		
		// Items are ticked with the frame origin, not with their own rect as in Draw.
		m_curOffset.x = m_giftsScrollList.GetFrame().xMin;
		m_curOffset.y = m_giftsScrollList.GetFrame().yMin;
		for (int i = 0; i < m_curGiftsItems.Count; i++)
		{
			m_curRect = m_giftsScrollList.GetRect(i);
			if ((m_giftsScrollList.IsHorisontal()    && (m_curRect.xMin + m_curRect.width) <= 0) ||
			    (m_giftsScrollList.IsHorisontal()    && (m_curRect.xMin                    >  m_giftsScrollList.GetFrame().width)) ||
			    (!m_giftsScrollList.IsHorisontal() && (m_curRect.yMin + m_curRect.height)  <= 0) ||
			    (!m_giftsScrollList.IsHorisontal() && (m_curRect.yMin                    >  m_giftsScrollList.GetFrame().height)))
			{
				continue;
			}
			m_curGiftsItems[i].Tick(m_curOffset);
		}

		if (!m_waiting && m_curGiftsItems.Count > 0)
		{
			if (m_giftsScrollList.IsTheFirst())
			{
				m_buttons.SetVisible(1, false);
			}
			else
			{
				m_buttons.SetVisible(1, true);
			}
			if (m_giftsScrollList.IsTheLast())
			{
				m_buttons.SetVisible(2, false);
			}
			else
			{
				m_buttons.SetVisible(2, true);
			}
		}
	}

	private void GenerateGift(ref FacebookGiftItem giftItem)
	{
		// Random.Range with ints excludes its upper bound: type is 1..100 when free items are
		// available and 1..99 otherwise, so the item branch that indexes the list is only reached
		// when it has entries.
		int type = 0;
		List<int> availableFreeItems = new List<int>();
		if (availableFreeItems.Count > 0)
		{
			type = UnityEngine.Random.Range(1, 101);
		}
		else
		{
			type = UnityEngine.Random.Range(1, 100);
		}
		if (type <= 80)
		{
			// Silver rolls 1..3 and multiplies by 100, giving 100, 200 or 300 denarius for types
			// 1..80; types 81..90 give 1..3 gold and 91..99 give 1..3 skill points.
			int count = UnityEngine.Random.Range(1, 4) * 100;
			giftItem.SetGiftIcon("coin_silv");
			giftItem.SetDescription(count.ToString());
			Profile.Instance.GetMoney().AddDenarius(count);
		}
		else if (type <= 90)
		{
			int count = UnityEngine.Random.Range(1, 4);
			giftItem.SetGiftIcon("coin_gold");
			giftItem.SetDescription(count.ToString());
			Profile.Instance.GetMoney().AddGold(count);
		}
		else if (type <= 99)
		{
			int count = UnityEngine.Random.Range(1, 4);
			giftItem.SetGiftIcon("skillPoint");
			giftItem.SetDescription(count.ToString());
			Profile.Instance.GetExperience().SetSkillPoints(Profile.Instance.GetExperience().GetSkillPoints() + count);
		}
		else if (type <= 100)
		{
			// Picks a random index into the available items; Range(0, Count) excludes Count.
			int itemId = availableFreeItems[UnityEngine.Random.Range(0, availableFreeItems.Count)];
			giftItem.SetDescription(ShopManager.Instance.GetItemById(itemId).m_name);
			Profile.Instance.GetInventory().AddItem(itemId);
		}

		// The profile is saved after every single gift, so each reward persists even if later ones
		// are not granted.
		Profile.Instance.SaveAll();
		availableFreeItems.Clear();
	}

	private void GetFriendsInfo()
	{
		HTTPServer.Facebook.GetFriendsInfo(true, 3, OnGettedFriendsInfo);
	}

	private void OnGettedFriendsInfo(bool isValid, FriendsInfoParsingItem data)
	{
		if (!isValid)
		{
			ConnectionErrorManager.Instance.ShowConnectionError(() =>
           {
				GetFriendsInfo();
			});
			return;
		}

		// With no friends it returns before reading or clearing the pending gifts, so they stay
		// pending.
		if(isValid && data.m_friends.Count == 0)
		{
			m_waiting = false;
			return;
		}

		// Pending gift UIDs are read and then cleared before the friends are matched against them.
		string[] giftUIDs = SNManager.Instance.GetNewGifts();
		SNManager.Instance.ClearGifts();
		foreach (FriendsInfoParsingItem.FriendData friend in data.m_friends)
		{
			// Friends who have not sent a gift get no item.
			if (!giftUIDs.Contains(friend.m_uid))
			{
				continue;
			}
			FacebookGiftItem item = new FacebookGiftItem(m_giftItemPrototype);
			item.Init();
			item.SetUID(friend.m_uid);
			item.SetName(friend.m_name);
			item.LoadFoto(friend.m_pic);
			item.SetActive(true);
			// The reward is added to the profile here, as the item is built.
			GenerateGift(ref item);
			m_curGiftsItems.Add(item);
		}
		// Accepts the gifts with the server only after every reward has been granted and saved.
		SNManager.Instance.AcceptGifts();
		m_giftsScrollList.Init(m_curGiftsItems.Count, 1);
		m_giftsScrollList.SetCurItem(0);
		m_giftsScrollList.Tick(1.0f);
		m_waiting = false;
	}
}
