/*
 * Shows a list of social-network friends to invite, a free-gift counter and buttons to send
 * invites, select or clear all, and open the gift description. OnStart clears the list and asks
 * the HTTP server for the server time and the friends data; the callbacks fill m_giftCount and
 * m_inviteFriendsItems, and m_waiting stays true until the friends reply arrives. A send copies
 * the checked UIDs into m_curInviteUIDs and asks SNManager to invite them. SNManager's success
 * callback reports those UIDs to the server, and OnSetFriendsInvited then restarts the item
 * timers. m_curInviteUIDs stays non-empty from the send until success, cancel or SNManager
 * failure, and that blocks a second send.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class FacebookInviteScreen : FrontendPanel, IExperienceListener
{
    [SerializeField]
    private HUDTextureWH m_topList = new HUDTextureWH("frame_top");                 // External info.
    [SerializeField]
    private HUDTextureWH m_leftList = new HUDTextureWH("frame_left");                 // External info.
    [SerializeField]
    private HUDTextureWH m_topInfo = new HUDTextureWH("frame_top");                 // External info.
    [SerializeField]
    private HUDTextureWH m_leftInfo = new HUDTextureWH("frame_left");                 // External info.
    [SerializeField]
    private ButtonTwoStateWithText m_sendInvites = null;                                // External info.
    [SerializeField]
    private ButtonTwoStateWithText m_selectAll = null;                                // External info.
    [SerializeField]
    private ButtonTwoStateWithText m_deselectAll = null;                                // External info.
    [SerializeField]
    private ButtonTwoStateWithText m_gifts = null;                                // External info.
    [SerializeField]
    private Rect m_bottomList;                                                      // External info.
    [SerializeField]
    private Rect m_rightList;                                                       // External info.
    [SerializeField]
    private Rect m_bottomInfo;                                                      // External info.
    [SerializeField]
    private Rect m_rightInfo;                                                       // External info.
    [SerializeField]
    private HUDLabel m_freeGifts = null;                                           // External info.
    [SerializeField]
    private float m_offsetPixelAlpha = 0.7f;                                        // External info.
    [SerializeField]
    private HUDLabel m_nameLabel = null;                                           // External info.
    [SerializeField]
    private HUDLabel m_selectLabel = null;                                         // External info.
    [SerializeField]
    private HUDLabel m_infoLabel = null;                                           // External info.
    [SerializeField]
    private HUDLabel m_waitLabel = null;                                           // External info.
    [SerializeField]
    private Texture2D m_offsetPixel;                                                // External info.

    [SerializeField]
    private UniversalScrollList m_friendScrollList = new UniversalScrollList();     // External info.
    [SerializeField]
    private FacebookInviteItem m_inviteItemPrototype = new FacebookInviteItem();    // External info.

    /// <summary>
    /// One item per friend from the last friends reply, in reply order; the scroll list index i
    /// maps to element i.
    /// </summary>
    private List<FacebookInviteItem> m_inviteFriendsItems = new List<FacebookInviteItem>();

    /// <summary>
    /// Reused each frame by Draw and Tick for the current item's rect and origin, so no new values
    /// are made per item.
    /// </summary>
    private Rect m_curRect = new Rect();
    private Vector2 m_curOffset = new Vector2();

    private Rect m_bottomListRect = new Rect();
    private Rect m_rightListRect = new Rect();

    private Rect m_bottomInfoRect = new Rect();
    private Rect m_rightInfoRect = new Rect();
    /// <summary>
    /// True from OnStart until the friends reply is handled; while true the wait label is drawn and
    /// Tick leaves buttons 1 and 2 hidden.
    /// </summary>
    private bool m_waiting = true;

    private Color m_guiColor;
    private Color m_tempColor;
    /// <summary>
    /// Stays -1 until the server-time reply sets it; Draw shows "0" for any value of 0 or less.
    /// </summary>
    private int m_giftCount = -1;
    /// <summary>
    /// UIDs of the send in progress. Empty means no send is pending, which is the condition the
    /// send button checks.
    /// </summary>
    private List<string> m_curInviteUIDs = new List<string>();

    [System.Diagnostics.Conditional("DEBUG_FACEBOOK_INVITE_SCREEN")]
    private void Log(string message) {}

    public override void Init(Atlas atlas)
    {
        base.Init(atlas);

        m_friendScrollList.Init(0);
        m_friendScrollList.SetCurItem(0);

        m_guiColor =  GUI.color;
        // Same color as the GUI color captured here, but with alpha m_offsetPixelAlpha, used to
        // draw the full-screen pixel translucently.
        m_tempColor = new Color(m_guiColor.r, m_guiColor.g, m_guiColor.b, m_offsetPixelAlpha);

        m_sendInvites.Init(atlas);
        m_selectAll.Init(atlas);
        m_deselectAll.Init(atlas);
        m_gifts.Init(atlas);
        m_topList.Init(atlas);
        m_leftList.Init(atlas);

        // The bottom rect starts at the lower edge and has a negative height, so the top frame
        // texture is reused for the bottom side. For example, m_bottomList (0.1, 0.8, 0.5, 0.1) on
        // a 1000x500 screen gives (100, 450, 500, -50).
        m_bottomListRect.Set(m_bottomList.x * Screen.width,
          (m_bottomList.y + m_bottomList.height) * Screen.height,
            m_bottomList.width * Screen.width, -m_bottomList.height * Screen.height);

        // Same as above for the right side: x starts at the right edge with a negative width. For
        // example, (0.9, 0.1, 0.05, 0.8) on 1000x500 gives (950, 50, -50, 400).
        m_rightListRect.Set((m_rightList.x + m_rightList.width) * Screen.width,
          m_rightList.y * Screen.height,
            -m_rightList.width * Screen.width, m_rightList.height * Screen.height);

        m_topInfo.Init(atlas);
        m_leftInfo.Init(atlas);

        m_bottomInfoRect.Set(m_bottomInfo.x * Screen.width,
          (m_bottomInfo.y + m_bottomInfo.height) * Screen.height,
          m_bottomInfo.width * Screen.width, -m_bottomInfo.height * Screen.height);

        m_rightInfoRect.Set((m_rightInfo.x + m_rightInfo.width) * Screen.width,
          m_rightInfo.y * Screen.height,
            -m_rightInfo.width * Screen.width, m_rightInfo.height * Screen.height);

        m_nameLabel.Init();
        m_nameLabel.CalcFixedFont("8");
        m_selectLabel.Init();
        m_selectLabel.CalcFixedFont("8");
        m_freeGifts.Init();
        m_freeGifts.CalcFixedFont("8");

        m_infoLabel.Init();
        int giftCount = Profile.Instance.GetMoney().GetGoldForFacebookInvite();
        // Puts the invite gold amount in place of the "{n}" placeholder in the label's text.
        m_infoLabel.SetText(m_infoLabel.GetText().Replace("{n}", giftCount.ToString()));

        m_waitLabel.Init();
        m_waitLabel.CalcFixedFont("8");
                                                                                  
        // Registers for level-up events so that OnLevelUp can raise the gift count.
        Profile.Instance.GetExperience().GetListeners().AddListener(this);        
    }

    public override List<IInputableGamepadItem> GetInputableGamepadItems()
    {
        List<IInputableGamepadItem> items = base.GetInputableGamepadItems();
        items.Add(m_friendScrollList);
        return items;
    }

    public override List<ISelectableItem> GetSelectableItems()
    {
        List<ISelectableItem> items = base.GetSelectableItems();
        items.Add(m_sendInvites);
        items.Add(m_selectAll);
        items.Add(m_deselectAll);
        items.Add(m_gifts);
        return items;
    }

    public override void OnStart()
    {
        base.OnStart();
        // Set before the requests go out, so the wait label shows until OnGettedFriendsInfo clears
        // it.
        m_waiting = true;

        CheckFreeGifts();

        // Cleared before the request so that reopening the screen rebuilds the list instead of
        // adding to the old one.
        m_inviteFriendsItems.Clear();
        GetFriendsInfo();

        // Buttons 1 and 2 stay hidden until Tick sees a loaded, non-empty list.
        m_buttons.SetVisible(1, false);
        m_buttons.SetVisible(2, false);
    }

    public override void Draw()
    {
        if (!m_active) return;

        // Darkens the screen with the translucent pixel, then puts back the GUI color captured in
        // Init.
        if(m_offsetPixel != null) {
            GUI.color = m_tempColor;
            GUI.DrawTexture(Util.GetScreenRect(), m_offsetPixel);
            GUI.color = m_guiColor;
        }

        // Each frame texture is drawn once at its own place and once into the opposite-side rect
        // built in Init.
        m_topList.Draw();
        m_topList.Draw(m_bottomListRect);
        m_leftList.Draw();
        m_leftList.Draw(m_rightListRect);

        m_topInfo.Draw();
        m_topInfo.Draw(m_bottomInfoRect);
        m_leftInfo.Draw();
        m_leftInfo.Draw(m_rightInfoRect);

        // Inside the group, GetRect positions are relative to the scroll frame, which is why the
        // culling below compares them with 0 and the frame size.
        GUI.BeginGroup(m_friendScrollList.GetFrame());
        for(int i = 0; i < m_inviteFriendsItems.Count; i++)
        {
            m_curRect = m_friendScrollList.GetRect(i);

            // An item is skipped when it ends at or before the frame start, or starts past the
            // frame end. In a vertical list with a frame 300 high, a rect with yMin -80 and height
            // 80 gives 0 <= 0 and is skipped, and yMin 301 is also skipped.
            if((m_friendScrollList.IsHorisontal() && (m_curRect.xMin + m_curRect.width <= 0))
                || (m_friendScrollList.IsHorisontal() && (m_curRect.xMin > m_friendScrollList.GetFrame().width))
                || (!m_friendScrollList.IsHorisontal() && (m_curRect.yMin + m_curRect.height <= 0))
                || (!m_friendScrollList.IsHorisontal() && (m_curRect.yMin > m_friendScrollList.GetFrame().height))) continue;
            m_curOffset.x = m_curRect.xMin;
            m_curOffset.y = m_curRect.yMin;
            m_inviteFriendsItems[i].Draw(m_curOffset);
        }
        GUI.EndGroup();

        // The back button is ignored while a waiting or message popup is open.
        bool isNotPopup = !(SingletonGameObject<WaitingManager>.Instance.IsActive()
                            || SingletonGameObject<MessageBoardManager>.Instance.IsActive());

        int buttId = m_buttons.Draw(true);
        // Only button 0 is handled here. It hides the panel and asks the listener to switch to the
        // friends screen.
        if(buttId != -1 && !m_isHiding && isNotPopup)
        {
            switch (buttId)
            {
                case 0:
                    Hide();
                    m_listener.CallMethod(delegate (IFrontendButtonListener i)
                    {
                        i.OnButtonPressed(FrontendManager.Panels.FriendsScreen, FrontendManager.SoundType.LettersOut);
                    });
                    break;
            }
        }

        m_infoLabel.Draw();

        if(m_waiting) m_waitLabel.Draw();

        // DrawWithText is the left operand, so the button is still drawn while a send is pending;
        // the Count check only blocks the action.
        if(m_sendInvites.DrawWithText() && m_curInviteUIDs.Count == 0)
        {
            m_curInviteUIDs.Clear();
            for(int i = 0; i < m_inviteFriendsItems.Count; i++)
            {
                if(m_inviteFriendsItems[i].IsInviteChecked())
                {
                    m_curInviteUIDs.Add(m_inviteFriendsItems[i].GetUID());
                    // A sent item is unchecked and its timer starts, so it isn't picked again by
                    // the next send.
                    m_inviteFriendsItems[i].SetInviteChecked(false);
                    m_inviteFriendsItems[i].SetUpdatingTime(true);
                }
            }
            // If nothing was checked, the list stays empty and no SNManager handlers are added.
            if(m_curInviteUIDs.Count > 0)
            {
                // The handlers are added on each send and removed in both callbacks, so each send
                // has one pair.
                SNManager.OnFriendsInvited += OnFriendsInvited;
                SNManager.OnFriendsNotInvited += OnFriendsNotInvited;

                SNManager.Instance.InviteFriends(m_curInviteUIDs.ToArray());
                
            }
        }

        if(m_selectAll.DrawWithText())
        {
            for(int i = 0; i < m_inviteFriendsItems.Count; i++)
            {
                m_inviteFriendsItems[i].SetInviteChecked(true);
            }
        }

        if(m_deselectAll.DrawWithText())
        {
            for(int i = 0; i < m_inviteFriendsItems.Count; i++)
            {
                m_inviteFriendsItems[i].SetInviteChecked(false);
            }
        }
        
        if (m_giftCount > 0)
        {
            m_freeGifts.Draw(m_giftCount.ToString());
        }
        else
        {
            m_freeGifts.Draw("0");
        }
        m_nameLabel.Draw();
        m_selectLabel.Draw();

        if(m_gifts.DrawWithText())
        {
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.FacebookGiftsDescription);
        }

        m_joystickKeyboardHelpButton.DrawWithText();

        SingletonGameObject<MessageBoardManager>.Instance.Draw();
    }

    /// <summary>
    /// If this fires before the server-time reply, -1 becomes 0, and the reply later overwrites it.
    /// </summary>
    public void OnLevelUp(int level)
    {
        m_giftCount++;
    }

    public override void Tick(float delta)
    {
        if(!m_active) return;

        base.Tick(delta);

        // While the message board is open, only the board ticks; the list and buttons are frozen.
        if(SingletonGameObject<MessageBoardManager>.Instance.IsActive()) {
            SingletonGameObject<MessageBoardManager>.Instance.Tick();
            return;
        }

        m_friendScrollList.Tick(delta);

        // Items get the frame's top-left as their offset, unlike Draw, which passes each item's
        // own position inside the group.
        m_curOffset.x = m_friendScrollList.GetFrame().xMin;
        m_curOffset.y = m_friendScrollList.GetFrame().yMin;
        m_sendInvites.Tick();
        m_selectAll.Tick();
        m_deselectAll.Tick();

        // Tick for content
        for(int i = 0; i < m_inviteFriendsItems.Count; i++)
        {
            m_curRect = m_friendScrollList.GetRect(i);

            if((m_friendScrollList.IsHorisontal() && (m_curRect.xMin + m_curRect.width <= 0))
                || (m_friendScrollList.IsHorisontal() && (m_curRect.xMin > m_friendScrollList.GetFrame().width))
                || (!m_friendScrollList.IsHorisontal() && (m_curRect.yMin + m_curRect.height <= 0))
                || (!m_friendScrollList.IsHorisontal() && (m_curRect.yMin > m_friendScrollList.GetFrame().height))) continue;
            m_inviteFriendsItems[i].Tick(m_curOffset);
        }

        // Button 1 shows only when the list is not at its first item, and button 2 only when it is
        // not at its last.
        if(!m_waiting && m_inviteFriendsItems.Count > 0) {
            if(m_friendScrollList.IsTheFirst()) {
                m_buttons.SetVisible(1, false);
            }else {
                m_buttons.SetVisible(1, true);
            }

            if(m_friendScrollList.IsTheLast()) {
                m_buttons.SetVisible(2, false);
            }else {
                m_buttons.SetVisible(2, true);
            }
        }

        m_gifts.Tick();
    }

    private void CheckFreeGifts()
    {
        HTTPServer.Facebook.GetServerTime(OnGettedServerTime);
    }

    private void GetFriendsInfo()
    {
        HTTPServer.Facebook.GetFriendsInfo(false, 2, OnGettedFriendsInfo);
    }

    private void OnGettedServerTime(bool isValid, ServerTimeParsingItem res)
    {
        // On failure, the connection-error dialog retries by sending the request again; nothing
        // changes on the screen until a valid reply.
        if(!isValid)
        {
            SingletonGameObject<ConnectionErrorManager>.Instance.ShowConnectionError(delegate {
                CheckFreeGifts();
            }, null);
        }
        else
        {
            int freeGiftsFromTime = 0;
            List<int> timers = Profile.Instance.GetCurrentSettings().GetGiftTimers();
            // Starts at minus the timer count and gains one per expired timer, so it ends as minus
            // the timers still running. For example, 3 timers with 2 expired gives -3 + 2 = -1.
            freeGiftsFromTime = -timers.Count;

            for(int i = 0; i < timers.Count; i++ )
            {
                // A timer has expired once the elapsed time since it, res.m_time - timers[i],
                // reaches res.m_timer.
                if (res.m_time - timers[i] >= res.m_timer)
                {
                    freeGiftsFromTime += 1;
                    timers.RemoveAt(i);
                    // Steps back after RemoveAt so that the element shifted into slot i is checked
                    // too.
                    i--;
                }
            }
            if(freeGiftsFromTime > 0)
            {
                Profile.Instance.GetCurrentSettings().SetGiftTimers(timers);
            }

            // The count is the base free gifts, minus the running timers, plus the player level,
            // plus the start gifts. For example, 2 + (-1) + 5 + 3 = 9.
            m_giftCount = Profile.Instance.GetCurrentSettings().GetUserFBFreeGiftsCount()+
                freeGiftsFromTime + Profile.Instance.GetExperience().GetLevel() + Profile.Instance.GetCurrentSettings().GetStartFreeGifts();
        }
    }

    private void OnFriendsInvited()
    {
        // Joins the sent UIDs with commas in list order, not send order. For example, items A, B,
        // C with pending [C, A] give "A,C"; UIDs with no item are dropped.
        string uids = string.Empty;
        for(int i = 0; i < m_inviteFriendsItems.Count; i++)
        {
            foreach(string uid in m_curInviteUIDs)
            {
                if(m_inviteFriendsItems[i].GetUID() == uid)
                {
                    if(uids.Length == 0)
                    {
                        uids += uid;
                    }
                    else
                    {
                        uids += "," + uid;
                    }
                    break;
                }
            }
        }
        // m_curInviteUIDs is kept here; OnSetFriendsInvited needs it to find the items and clears
        // it.
        HTTPServer.Facebook.SetFriendsInvited(uids, OnSetFriendsInvited);
        SNManager.OnFriendsInvited -= OnFriendsInvited;
        SNManager.OnFriendsNotInvited -= OnFriendsNotInvited;
    }

    private void OnFriendsNotInvited()
    {
        for(int i = 0; i < m_inviteFriendsItems.Count; i++)
        {
            foreach(string uid in m_curInviteUIDs)
            {
                if(m_inviteFriendsItems[i].GetUID() == uid)
                {
                    // A refused send resets the items' timers and stops them, then clears
                    // m_curInviteUIDs so a new send can go.
                    m_inviteFriendsItems[i].SetRemainingTime(-1);
                    m_inviteFriendsItems[i].SetUpdatingTime(false);
                    break;
                }
            }
        }
        m_curInviteUIDs.Clear();
        SNManager.OnFriendsInvited -= OnFriendsInvited;
        SNManager.OnFriendsNotInvited -= OnFriendsNotInvited;
    }

    private void OnGettedFriendsInfo(bool isValid, FriendsInfoParsingItem data)
    {
        if(!isValid)
        {
            SingletonGameObject<ConnectionErrorManager>.Instance.ShowConnectionError(delegate {
                GetFriendsInfo();
            }, null);
        }else if (isValid && data.m_friends.Count == 0){
            m_waiting = false;
            return;
        }else
        {
            foreach(FriendsInfoParsingItem.FriendData fd in data.m_friends)
            {
                // Each item is a copy of the serialized prototype, filled in from one friend
                // record.
                FacebookInviteItem item = new FacebookInviteItem(m_inviteItemPrototype);
                item.Init();
                item.SetUID(fd.m_uid);
                item.SetName(fd.m_name);
                item.LoadFoto(fd.m_pic);
                item.SetActive(true);
                item.SetRemainingTime(fd.m_friendTimer);
                // When an item's timer expires, it calls its own UpdateTimer.
                item.OnTimerExpired += item.UpdateTimer;
                m_inviteFriendsItems.Add(item);
            }
            // The scroll list is sized to the new item count and reset to the first item, then
            // ticked once right away.
            m_friendScrollList.Init(m_inviteFriendsItems.Count);
            m_friendScrollList.SetCurItem(0);
            m_friendScrollList.Tick(1);
            m_waiting = false;
        } 
    }

    private void OnSetFriendsInvited(string friends, bool isValid)
    {
        if(!isValid)
        {
            SingletonGameObject<ConnectionErrorManager>.Instance.ShowConnectionError(delegate {
                // The retry resends the same UID string. m_curInviteUIDs is kept until success so
                // the loop below still finds the items; a cancel drops it so a new send can go.
                HTTPServer.Facebook.SetFriendsInvited(friends, OnSetFriendsInvited);
            }, delegate {
                m_curInviteUIDs.Clear();
            });
        }
        else
        {
            // On success, each item whose UID was sent runs UpdateTimer, and then the pending list
            // is cleared.
            for(int i = 0; i < m_inviteFriendsItems.Count; i++)
            {
                foreach (string uid in m_curInviteUIDs)
                {
                    if(m_inviteFriendsItems[i].GetUID() == uid)
                    {
                        m_inviteFriendsItems[i].UpdateTimer();
                        break;
                    }
                }
            }

            m_curInviteUIDs.Clear();
        }
    }
}
