/*
 * Presents a leaderboard panel with a global top list and a friends list, built from parsed
 * leaderboard data by SetItems and drawn either one at a time behind toggle buttons or side by
 * side. SetItems turns user records into styled rows, marks the local player's rank change,
 * appends friends outside the top ten below a blank separator row, and scrolls each list to the
 * player's row. Tick advances scrolling and an animation that bubbles one friend row upward,
 * skipping button input while it runs. PrepareCurrentLists must run before Draw or Tick, which
 * read the list it selects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class LiteLeaderBoardSubpanel : FrontendSubpanel
{
    [SerializeField]
    private UniversalScrollList m_topScrollList = new UniversalScrollList();
    [SerializeField]
    private UniversalScrollList m_friendsScrollList = new UniversalScrollList();

    /// <summary>
    /// Template copied for the local player's rows and for non-friend rows, which also get
    /// ClearColor; m_friendScrollItem is the template for friend rows.
    /// </summary>
    [SerializeField]
    private LiteLeaderboardScrollItem m_scrollItem = new LiteLeaderboardScrollItem();
    [SerializeField]
    private LiteLeaderboardScrollItem m_friendScrollItem = new LiteLeaderboardScrollItem();

    /// <summary>
    /// Textures handed to a row by SetRankChanges: up when the rank improved or the row is new,
    /// down when it fell.
    /// </summary>
    [SerializeField]
    private HUDTexture m_rankChangedUp = new HUDTexture();
    [SerializeField]
    private HUDTexture m_rankChangedDown = new HUDTexture();

    [SerializeField]
    private ButtonOneState m_upArrow = new ButtonOneState();
    [SerializeField]
    private ButtonOneState m_downArrow = new ButtonOneState();

    [SerializeField]
    private HUDLabel m_offlineModeLabel = new HUDLabel();
    [SerializeField]
    private HUDTextureWH m_middleHorisontalBody = new HUDTextureWH("frame_top");

    [SerializeField]
    private ButtonOneState m_friendsListButton = null;
    [SerializeField]
    private HUDLabel m_friendsLabel = new HUDLabel();

    [SerializeField]
    private ButtonOneState m_topListButton = null;
    [SerializeField]
    private HUDLabel m_topLabel = new HUDLabel();

    [SerializeField]
    private bool m_selectRivalScreen = false; //true if it's screen, where select rival to challenge
    [SerializeField]
    private ButtonOneStateWithText m_tangoInviteFriendsButton = null;

    /// <summary>
    /// When true, only the list chosen by m_currentStateOfMenu is drawn, with page arrows and a
    /// toggle button; when false, both lists and both labels are drawn together and the arrows and
    /// toggles are not drawn.
    /// </summary>
    [SerializeField]
    private bool m_separateScreen = true;
    [SerializeField]
    private ButtonOneStateWithText m_inviteButton = new ButtonOneStateWithText();
    /// <summary>
    /// Text ids for the invite button; Tick picks m_inviteId while the social network session is
    /// logged in and m_loginId otherwise.
    /// </summary>
    [SerializeField]
    private string m_inviteId = string.Empty;
    [SerializeField]
    private string m_loginId = string.Empty;

    /// <summary>
    /// Seconds per single-step swap during the friend row animation; m_waitBeforeAnimation is the
    /// delay before the first swap. With 0.15 and 1.3, a row climbing three places settles about
    /// 1.3 + 3 × 0.15 = 1.75 seconds after StartAnimatedFriends.
    /// </summary>
    [SerializeField]
    private float m_oneShuffleUpTime = 0.15f;
    [SerializeField]
    private float m_waitBeforeAnimation = 1.3f;

    private Atlas m_atlas = null;

    /// <summary>
    /// Row items owned by this panel; every rebuild calls DeInit on old rows before clearing them,
    /// and ClearLists does the same on hide.
    /// </summary>
    private List<LiteLeaderboardScrollItem> m_topList = new List<LiteLeaderboardScrollItem>();
    private List<LiteLeaderboardScrollItem> m_friendsList = new List<LiteLeaderboardScrollItem>();

    /// <summary>
    /// Which list is shown when m_separateScreen is true; PrepareCurrentLists keeps m_currentList
    /// and m_currentScrollList pointing at the matching pair.
    /// </summary>
    private State m_currentStateOfMenu;
    private List<LiteLeaderboardScrollItem> m_currentList;
    private UniversalScrollList m_currentScrollList;

    /// <summary>
    /// Scratch values reused per row in DrawList; Tick passes every item whatever offset the last
    /// DrawList call left here.
    /// </summary>
    private Rect m_curRect = new Rect();
    private Vector2 m_curOffset = new Vector2();

    private bool m_isOnline = true;

    /// <summary>
    /// A non-null m_curAnimateItem means an animation is running; m_waitForAnimationTime counts
    /// down the initial delay, m_curAnimationTime accumulates toward the next swap, and
    /// m_curAnimateItemIndex is the moving row's current index in m_friendsList.
    /// </summary>
    private float m_waitForAnimationTime = -1;
    private float m_curAnimationTime = -1;
    private int m_curAnimateItemIndex = -1;
    private LiteLeaderboardScrollItem m_curAnimateItem = null;

    /// <summary>
    /// Initialises child widgets against the atlas, sizes both scroll lists to the current row
    /// counts, binds gamepad inputs and starts in the friends view. Each list gets its own shoulder
    /// button, and the same trigger axis is registered with sign 1 for the top list and -1 for the
    /// friends list.
    /// </summary>
    public override void Init(Atlas atlas)
    {
        m_atlas = atlas;
        m_friendsListButton.Init(m_atlas);
        m_topListButton.Init(m_atlas);

        m_upArrow.Init(m_atlas);
        m_downArrow.Init(m_atlas);
        m_middleHorisontalBody.Init(m_atlas);

        m_topScrollList.Init(m_topList.Count, 1);
        m_topScrollList.SetAxisName(new KeyValuePair<string, int>("UIButtonLB", 1), new KeyValuePair<string, int>("UITriggers", 1));
        m_friendsScrollList.Init(m_friendsList.Count, 1);
        m_friendsScrollList.SetAxisName(new KeyValuePair<string, int>("UIButtonRB", 1), new KeyValuePair<string, int>("UITriggers", -1));

        // Runs after the scroll lists are initialised, so the cursor is clamped against their item
        // counts.
        SetCurItemsToClient();

        m_friendsLabel.Init();
        m_topLabel.Init();
        m_offlineModeLabel.Init();

        m_scrollItem.Init(m_atlas);

        m_currentStateOfMenu = State.Friends;
        // Sets m_currentList and m_currentScrollList; Draw and Tick dereference them, so this must
        // happen before the first frame.
        PrepareCurrentLists();
        
        // The rival selection screen has no invite button, so it stays uninitialised there; Draw
        // and Tick skip it under the same flag.
        if (!m_selectRivalScreen)
            m_inviteButton.Init(m_atlas);
    }

    public void DeInit()
    {
        ClearLists();
    }

    /// <summary>
    /// Adds the invite button to the base selectables, even on the rival selection screen.
    /// </summary>
    public override List<ISelectableItem> GetSelectableItems()
    {
        List<ISelectableItem> list = base.GetSelectableItems();
        list.Add(m_inviteButton);
        return list;
    }

    /// <summary>
    /// Draws the lists, then the invite button or the offline label, and, only in separate-screen
    /// mode, the page arrows and the button that switches between the friends and top views.
    /// Pressing a toggle changes the state and calls PrepareCurrentLists at once, so the next frame
    /// draws the other list.
    /// </summary>
    public override void Draw()
    {
        // In separate mode the separator is shown only while the top list is current; index 10
        // follows a full top ten and is where SetFriendItems appends its blank row.
        if(m_separateScreen)
            DrawList(m_currentScrollList, m_currentList, 10, (m_currentList == m_topList));
        else
        {
            DrawList(m_topScrollList, m_topList, 10, true);
            DrawList(m_friendsScrollList, m_friendsList);
        }

        // Offline mode hides the invite button and shows the offline label instead.
        if (m_isOnline)
        {
            if(!m_selectRivalScreen)
                if (m_inviteButton.DrawWithText())
                    InviteFriends();
        }
        else
            m_offlineModeLabel.Draw();

        // Side-by-side mode shows both labels and returns here, so the arrows and view toggles are
        // skipped.
        if(!m_separateScreen)
        {
            m_friendsLabel.Draw();
            m_topLabel.Draw();
            return;
        }

        if (m_currentList.Count > 0)
        {
            // The up arrow pages back by one screen: with the cursor at 12 and ItemsCount 5, it
            // moves to 7, clamped at 0.
            if (!m_currentScrollList.IsTheFirst())
            {
                if (m_upArrow.Draw())
                {
                    int nextItem = m_currentScrollList.GetCurItem();
                    nextItem -= m_currentScrollList.ItemsCount;
                    nextItem = Mathf.Clamp(nextItem, 0, m_currentList.Count - 1);
                    m_currentScrollList.SetCurItem(nextItem);
                }
            }

            // The down arrow pages forward by ItemsCount, clamped near the last page: with 20
            // rows, ItemsCount 5 and the cursor at 14, the sum 19 is clamped to 16.
            if (!m_currentScrollList.IsTheLast())
            {
                if (m_downArrow.Draw())
                {
                    int nextItem = m_currentScrollList.GetCurItem();
                    nextItem += m_currentScrollList.ItemsCount;
                    nextItem = Mathf.Clamp(nextItem, 0, m_currentList.Count - m_currentScrollList.ItemsCount + 1);
                    m_currentScrollList.SetCurItem(nextItem);
                }
            }
        }

        switch (m_currentStateOfMenu)
        {
            case State.Friends:
                m_friendsLabel.Draw();

                if (m_topListButton.Draw())
                {
                    m_currentStateOfMenu = State.Top;
                    PrepareCurrentLists();
                }
                break;

            case State.Top:
                m_topLabel.Draw();

                if (m_friendsListButton.Draw())
                {
                    m_currentStateOfMenu = State.Friends;
                    PrepareCurrentLists();
                }
                break;
            // TopOnly is the offline state; it has no toggle button, so the top list stays shown.
            case State.TopOnly:

                m_topLabel.Draw();
                break;

            default:
                Assert.Throw("wrong state " + m_currentStateOfMenu, null);
                break;
        }
    }

    /// <summary>
    /// Draws each row at the rect the scroll list gives its index, inside a GUI group set to the
    /// scroll list frame, so positions are relative to that frame. When showSeparate is set, the
    /// separator texture is drawn over the row at separateItemIndex after that row; the default -1
    /// matches no row.
    /// </summary>
    private void DrawList(UniversalScrollList scrollList, List<LiteLeaderboardScrollItem> currentList, int separateItemIndex = -1, bool showSeparate = false)
    {
        GUI.BeginGroup(scrollList.GetFrame());
        {
            for (int i = 0; i < currentList.Count; ++i)
            {
                m_curRect = scrollList.GetRect(i);
                m_curOffset.x = m_curRect.xMin;
                m_curOffset.y = m_curRect.yMin;
                currentList[i].Draw(m_curOffset);

				if (i == separateItemIndex && showSeparate)
				{
					m_middleHorisontalBody.Draw(m_curRect);
				}
            }
        }
        GUI.EndGroup();
    }

    /// <summary>
    /// Returns the base class's hide flag unchanged on every path.
    /// </summary>
    public override bool Tick(float delta)
    {
        bool isNeedHide = base.Tick(delta);

        // In separate mode only the visible list's scroll list is ticked; in side-by-side mode
        // both are.
        if(m_separateScreen)
        {
            m_currentScrollList.Tick(delta);

            m_currentList.ForEach((LiteLeaderboardScrollItem item)=> { item.Tick(m_curOffset); });
        } 
        else
        {
            m_topScrollList.Tick(delta);
            m_topList.ForEach((LiteLeaderboardScrollItem item)=> { item.Tick(m_curOffset); });
            m_friendsScrollList.Tick(delta);
            m_friendsList.ForEach((LiteLeaderboardScrollItem item)=> { item.Tick(m_curOffset); });
        }

        // While a row animation runs, the method returns early, so the toggles, arrows and invite
        // button get no ticks.
        if (m_curAnimateItem != null)
        {
            // First counts down the delay set by StartAnimatedFriends.
            if (m_waitForAnimationTime > 0)
            {
                m_waitForAnimationTime -= delta;
                return isNeedHide;
            }

            m_curAnimationTime += delta;
            // Each time m_oneShuffleUpTime has accumulated, the row swaps with its predecessor.
            // Resetting to 0 drops any overshoot, so a long frame still moves the row only one
            // place.
            if (m_curAnimationTime >= m_oneShuffleUpTime)
            {
                m_curAnimationTime = 0;
                m_friendsList[m_curAnimateItemIndex] = m_friendsList[m_curAnimateItemIndex - 1];
                m_friendsList[m_curAnimateItemIndex - 1] = m_curAnimateItem;
                m_curAnimateItemIndex--;

                // Stops at the head of the list or once the predecessor's score is at least as
                // high: for scores 90, 60, 80, the row with 80 at index 2 moves to index 1 and
                // stops because 90 ≥ 80.
                if (m_curAnimateItemIndex == 0 || m_curAnimateItem.GetScore() <= m_friendsList[m_curAnimateItemIndex - 1].GetScore())
                    m_curAnimateItem = null;
            }

            return isNeedHide;
        }

        m_friendsListButton.Tick();
        m_topListButton.Tick();

        // Arrows are ticked only in the cases where Draw shows them: the up arrow off the first
        // page and the down arrow off the last.
        if (m_currentList.Count > 0)
        {
            if (!m_currentScrollList.IsTheFirst())
                m_upArrow.Tick();

            if (!m_currentScrollList.IsTheLast())
                m_downArrow.Tick();
        }

        if (!m_selectRivalScreen)
        {
            // The label is refreshed on every tick, so it follows changes in login state.
            if (SingletonGameObject<SNManager>.Instance.IsLoggedIn())
                m_inviteButton.SetTextById(m_inviteId);
            else
                m_inviteButton.SetTextById(m_loginId);

            m_inviteButton.Tick();
        }

        return isNeedHide;
    }

    /// <summary>
    /// Rebuilds both row lists from parsed leaderboard data. It chooses the view, finds or creates
    /// the local player's record and records the rank change, then builds the top rows, after which
    /// SetFriendItems builds the friends rows and appends friends outside the top ten. For the
    /// current season it then marks rank changes when online, or splices the player into the top
    /// list by score when offline. Both scroll lists are then resized and their cursors moved to
    /// the player. With isRivals set, no rank changes are recorded and the player is not added to
    /// the friends data.
    /// </summary>
    public void SetItems(LeaderBoardLiteParsingItem leaderBoardsItem, bool isRivals = false)
    {
        if (!m_isOnline)
            m_currentStateOfMenu = State.TopOnly;
        else
        {
            // With at most one friend record, the top view opens instead of the friends view.
            if (leaderBoardsItem.m_friends.Count <= 1)
                m_currentStateOfMenu = State.Top;
            else
                m_currentStateOfMenu = State.Friends;
        }

        // Called before the rows are rebuilt; it only rebinds references, and the list objects
        // themselves are reused.
        PrepareCurrentLists();
        var timeShiftSettings = SingletonGameObject<Profile>.Instance.GetTimeShiftSettings();
        m_topList.ForEach((LiteLeaderboardScrollItem i) => { i.DeInit(); });
        m_topList.Clear();

        int myId = SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId;
        // Looks for the local player in the top ten first, then among the friends.
        LeaderBoardLiteParsingItem.UserData user = leaderBoardsItem.m_top10.Find(i => i.m_uid == myId);
        if (user == null)
            user = leaderBoardsItem.m_friends.Find(i => i.m_uid == myId);

        // A player absent from both gets a placeholder record with rank -1, taking the stored
        // progress as score only when the data belongs to the current season.
        if (user == null)
        {
            user = new LeaderBoardLiteParsingItem.UserData();
            if (leaderBoardsItem.m_season == timeShiftSettings.CurrentSeasonNumber)
                user.m_score = timeShiftSettings.ProgressFree;
            user.m_rank = -1;
            user.m_uid = myId;
            if (!isRivals)
                leaderBoardsItem.m_friends.Add(user);
        }

        if (!isRivals && m_isOnline)
        {
            int rank = user.m_rank;
            // An unranked player (rank -1) is passed on as int.MaxValue, the largest possible rank
            // number.
            if (rank == -1)
                rank = int.MaxValue;
            timeShiftSettings.FreeDetectRankChanges(rank);
        }
        else
        {
            // Rival and offline lists show the player's stored progress as score, overwriting any
            // server score.
            user.m_score = timeShiftSettings.ProgressFree;
        }
        // The player's display name always comes from the local profile, not from the leaderboard
        // data.
        user.m_name = SingletonGameObject<Profile>.Instance.GetOnlineSetting().GetPlayerNameForLeaderboard();

        LiteLeaderboardScrollItem item = null;
        // Styles each top-ten row. The player's own row uses m_scrollItem and, when online outside
        // rival mode, gets a rank change arrow from FreeRankCompare. Friends use
        // m_friendScrollItem, and others use m_scrollItem with its colour cleared.
        for (int i = 0; i < leaderBoardsItem.m_top10.Count; ++i)
        {
            LeaderBoardLiteParsingItem.UserData userData = leaderBoardsItem.m_top10[i];
            if (userData.m_uid == user.m_uid)
            {
                item = new LiteLeaderboardScrollItem(m_scrollItem);

                if (!isRivals && m_isOnline)
                {
                    int rankChanged = timeShiftSettings.FreeRankCompare;
                    if (rankChanged < 0)
                        item.SetRankChanges(m_rankChangedDown, m_atlas);
                    else if (rankChanged > 0)
                        item.SetRankChanges(m_rankChangedUp, m_atlas);
                }
            }
            else if (leaderBoardsItem.m_friends.Find((friend) => { return friend.m_uid == leaderBoardsItem.m_top10[i].m_uid; }) != null)
                item = new LiteLeaderboardScrollItem(m_friendScrollItem);
            else
            {
                item = new LiteLeaderboardScrollItem(m_scrollItem);
                item.ClearColor();
            }
            item.Init(m_atlas);
            item.SetData(leaderBoardsItem.m_top10[i]);
            m_topList.Add(item);
        }

        // Friends not already in the top ten, matched with List.Contains, are the ones
        // SetFriendItems appends beneath the top rows.
        List<LeaderBoardLiteParsingItem.UserData> friends = leaderBoardsItem.m_friends.FindAll(friend => !leaderBoardsItem.m_top10.Contains(friend));
        SetFriendItems(leaderBoardsItem.m_friends, friends, isRivals);

        if (!isRivals && leaderBoardsItem.m_season == timeShiftSettings.CurrentSeasonNumber)
        {
            if (m_isOnline)
                DetectChangesRating();
            else
            {
                // When offline, the player's existing row is removed so it can be reinserted at
                // the position its local score earns.
                item = m_topList.Find((i) => { return i.GetID() == user.m_uid; });
                if (item != null)
                    m_topList.Remove(item);

                // count is computed once, and each pass removes the last row and decrements it: 12
                // rows give removals at 11 and then 10, leaving ten.
                int count = m_topList.Count - 1;

                while (m_topList.Count > 10)
                {
                    m_topList[count].DeInit();
                    m_topList.RemoveAt(count--);
                }

                bool isFind = false;
                // Inserts the player before the first row whose score it matches or beats, and
                // renumbers the other rows by position. For scores 100, 80, 50 and a player at 70,
                // the player lands at index 2 with rank 3, and the 50 row becomes rank 4.
                for (int i = 0; i < m_topList.Count; ++i)
                {
                    if (!isFind && user.m_score >= m_topList[i].GetScore())
                    {
                        user.m_rank = i + 1;
                        item = new LiteLeaderboardScrollItem(m_scrollItem);
                        item.Init(m_atlas);
                        item.SetData(user);
                        m_topList.Insert(i, item);
                        isFind = true;
                    }
                    else
                        m_topList[i].SetRank(i + 1);
                }

                if (isFind)
                {
                    SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().FreeDetectRankChanges(user.m_rank);
                    int rankChanged = timeShiftSettings.FreeRankCompare;
                    if (rankChanged < 0)
                        item.SetRankChanges(m_rankChangedDown, m_atlas);
                    else if (rankChanged > 0)
                        item.SetRankChanges(m_rankChangedUp, m_atlas);

                    // The insertion can push the list to eleven rows, so the last one is dropped.
                    if (m_topList.Count > 10)
                    {
                        m_topList[m_topList.Count - 1].DeInit();
                        m_topList.RemoveAt(m_topList.Count - 1);
                    }
                }
                else
                {
                    // A player who beats no row is appended after a blank row, unranked.
                    item = new LiteLeaderboardScrollItem(m_scrollItem);
                    item.ClearColor();
                    item.Init(m_atlas);
                    m_topList.Add(item);

                    user.m_rank = -1;
                    item = new LiteLeaderboardScrollItem(m_scrollItem);
                    item.Init(m_atlas);
                    item.SetData(user);
                    m_topList.Add(item);
                }

                // When offline, the friends list is cut down to the player's own row, ranked
                // first.
                foreach (LiteLeaderboardScrollItem i in m_friendsList)
                {
                    if (i.GetID() != myId)
                        i.DeInit();
                }
                m_friendsList.RemoveAll(i => i.GetID() != myId);

                m_friendsList[0].SetRank(1);
            }
        }

        // Resizes both scroll lists to the rebuilt rows and recomputes their rects before the
        // cursors are placed.
        m_topScrollList.Init(m_topList.Count, 1);
        m_topScrollList.CalcItemsRects();
        m_topScrollList.SetAxisName(new KeyValuePair<string, int>("UIButtonLB", 1), new KeyValuePair<string, int>("UITriggers", 1));
        m_friendsScrollList.Init(m_friendsList.Count, 1);
        m_friendsScrollList.CalcItemsRects();
        m_friendsScrollList.SetAxisName(new KeyValuePair<string, int>("UIButtonRB", 1), new KeyValuePair<string, int>("UITriggers", -1));

        SetCurItemsToClient();
    }

    /// <summary>
    /// Both scroll lists take gamepad input in either layout.
    /// </summary>
    public override List<IInputableGamepadItem> GetInputableGamepadItems()
    {

        List<IInputableGamepadItem> list = base.GetInputableGamepadItems();
        list.Add(m_topScrollList);
        list.Add(m_friendsScrollList);

        return list;
    }

    /// <summary>
    /// Starts the bubble-up animation by moving the row at toIndex back to fromIndex. After
    /// m_waitBeforeAnimation, Tick walks it up one place per m_oneShuffleUpTime, and the friends
    /// scroll list is focused at toIndex. For fromIndex 5 and toIndex 2, the row shown at 2 is
    /// moved to 5 and climbs back toward 2, stopping early if a predecessor's score is at least its
    /// own.
    /// </summary>
    public void StartAnimatedFriends(int fromIndex, int toIndex)
    {
        fromIndex = Mathf.Clamp(fromIndex, 0, m_friendsList.Count - 1);

        m_friendsScrollList.SetCurItem(Mathf.Clamp(toIndex, 0, m_friendsList.Count - 1));

        m_curAnimationTime = 0;
        m_waitForAnimationTime = m_waitBeforeAnimation;
        m_curAnimateItemIndex = fromIndex;

        m_curAnimateItem = m_friendsList[toIndex];
        m_friendsList.RemoveAt(toIndex);
        m_friendsList.Insert(fromIndex, m_curAnimateItem);
    }

    /// <summary>
    /// Builds m_friendsList from every friend, ranked 1, 2, 3 in the given order, and appends a
    /// second row to m_topList for each friend in friendsForTop10. The player's own rows use
    /// m_scrollItem and the others use m_friendScrollItem. Outside rival mode, the player's
    /// position among friends goes to FreeFriendsDetectRankChanges, and when online, the player's
    /// top-list row gets a rank change arrow.
    /// </summary>
    private void SetFriendItems(List<LeaderBoardLiteParsingItem.UserData> friends, List<LeaderBoardLiteParsingItem.UserData> friendsForTop10, bool isRivals)
    {
        LiteLeaderboardScrollItem item = null;
        int myId = SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId;

        //Add separator
        if (friendsForTop10.Count > 0 && !isRivals)
        {
            // A blank, uncoloured row between the top ten and the appended friends; Draw can
            // overlay the separator texture on it.
            item = new LiteLeaderboardScrollItem(m_scrollItem);
            item.ClearColor();
            item.Init(m_atlas);
            m_topList.Add(item);
        }

        int i = 1;
        // Old friend rows are released before the rebuild; SetItems has already cleared and
        // refilled the top-ten part of m_topList before calling this.
        m_friendsList.ForEach((LiteLeaderboardScrollItem it) => { it.DeInit(); });
        m_friendsList.Clear();
        foreach (LeaderBoardLiteParsingItem.UserData friend in friends)
        {
            if (friend.m_uid != myId)
                item = new LiteLeaderboardScrollItem(m_friendScrollItem);
            else
            {
                if (!isRivals)
                    SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().FreeFriendsDetectRankChanges(i);
                item = new LiteLeaderboardScrollItem(m_scrollItem);
            }
            item.Init(m_atlas);
            item.SetData(friend);
            item.SetRank(i++);
            m_friendsList.Add(item);

            // Only friends outside the top ten get an extra top-list row, and never in rival mode.
            if (!friendsForTop10.Contains(friend))
                continue;

            if (isRivals)
                continue;

            if (friend.m_uid != myId)
                item = new LiteLeaderboardScrollItem(m_friendScrollItem);
            else
            {
                item = new LiteLeaderboardScrollItem(m_scrollItem);
                if (m_isOnline)
                {
                    int rankChanged = SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().FreeRankCompare;
                    if (rankChanged < 0)
                        item.SetRankChanges(m_rankChangedDown, m_atlas);
                    else if (rankChanged > 0)
                        item.SetRankChanges(m_rankChangedUp, m_atlas);
                }
            }

            item.Init(m_atlas);
            item.SetData(friend);
            m_topList.Add(item);
        }
    }

    /// <summary>
    /// Marks rank changes in the friends list against the last stored leaderboard; without stored
    /// data, nothing is marked. Friends missing from the stored list get the up texture. For the
    /// others, a larger current index than the stored one means down and a smaller one means up, so
    /// a friend now at index 1 who was at 3 gets the up texture.
    /// </summary>
    public void DetectChangesRating()
    {

        LeaderBoardLiteParsingItem prevLeaderBoardsItem = LeaderBoardLiteParsingItem.GetLastRankLeaderBoard();
        if (prevLeaderBoardsItem == null)
            return;

        List<LiteLeaderboardScrollItem> temp = m_friendsList.FindAll(i =>
            {
                return prevLeaderBoardsItem.m_friends.FindIndex((fr) => { return fr.m_uid == i.GetID(); }) < 0;
            });

        foreach (LiteLeaderboardScrollItem item in temp)
        {
            item.SetRankChanges(m_rankChangedUp, m_atlas);
        }

        for (int i = 0; i < m_friendsList.Count; ++i)
        {
            int index = prevLeaderBoardsItem.m_friends.FindIndex((fr => { return fr.m_uid == m_friendsList[i].GetID(); }));
            if (index < 0)
                continue;

            if (i > index)
                m_friendsList[i].SetRankChanges(m_rankChangedDown, m_atlas);
            else if (i < index)
                m_friendsList[i].SetRankChanges(m_rankChangedUp, m_atlas);
        }
    }

    /// <summary>
    /// Row items are released whenever the panel starts hiding.
    /// </summary>
    public override void OnHidingStart()
    {
		base.OnHidingStart();

        ClearLists();
    }

    /// <summary>
    /// Resets both scroll lists to zero rows with the cursor at 0, then releases and removes every
    /// row item.
    /// </summary>
    private void ClearLists()
    {
        m_topScrollList.Init(0, 1);
        m_topScrollList.SetCurItem(0);

        m_friendsScrollList.Init(0, 1);
        m_friendsScrollList.SetCurItem(0);

        m_topScrollList.Init(m_topList.Count, 1);
        m_topScrollList.CalcItemsRects();
        m_topList.ForEach((i) => { i.DeInit(); });
        m_topList.Clear();

        m_friendsList.ForEach((i) => { i.DeInit(); });
        m_friendsList.Clear();
    }

    /// <summary>
    /// Opens the invite dialog when logged in; otherwise it logs in with a callback that calls this
    /// method again.
    /// </summary>
    private void InviteFriends()
    {
        if (SingletonGameObject<SNManager>.Instance.IsLoggedIn())
            SingletonGameObject<SNManager>.Instance.InviteFriendsDialog();
        else
            SingletonGameObject<SNManager>.Instance.Login(new Action(OnFacebookLogined));
    }

    private void OnFacebookLogined()
    {
        InviteFriends();
    }

    /// <summary>
    /// Stores the online mode and shows the invite button only when online outside the rival
    /// screen. Going offline rebuilds the lists at once, from the default leaderboard, or from an
    /// empty one in rival mode; going online leaves the lists unchanged.
    /// </summary>
    public void SetOnLineMode(bool isOnline, bool rivals = false)
    {
        m_isOnline = isOnline;
        m_inviteButton.SetVisible(m_isOnline && !m_selectRivalScreen);

        if (!m_isOnline)
        {
            if (!rivals)
                SetItems(LeaderBoardLiteParsingItem.GetDefaultLeaderBoard());
            else
                SetItems(new LeaderBoardLiteParsingItem(), true);
        }
    }

    /// <summary>
    /// The index runs across the top list and then the friends list: with 12 top rows, index 14
    /// selects friend row 2.
    /// </summary>
    public void ShowSNPlayerInfo(int index)
    {
        List<LiteLeaderboardScrollItem> items = m_topList;
        if (index >= m_topList.Count)
        {
            index -= m_topList.Count;
            items = m_friendsList;
        }

        ShowSNPlayerInfo(items[index]);
    }

    /// <summary>
    /// Opens the info board for a row's player. It requires internet reachability, and if not
    /// logged in it logs in and retries. It then shows the waiting indicator, asks the server for
    /// the player's social network id and queries that network for the profile. Each later failure
    /// hides the indicator, and only a failed social query shows a message.
    /// </summary>
    public void ShowSNPlayerInfo(LiteLeaderboardScrollItem item)
    {
        if (!SingletonGameObject<MessageBoardManager>.Instance.CheckInternetReachability(false))
            return;

        if (!SingletonGameObject<SNManager>.Instance.IsLoggedIn())
        {
            SingletonGameObject<SNManager>.Instance.Login(new Action(() => { ShowSNPlayerInfo(item); }));
            return;
        }

        SingletonGameObject<WaitingManager>.Instance.SetActive(true);
        HTTPServer.Authentication.GetSocialNetworkID(item.GetID(),
            (bool result, string snID, string steamId) => { OnGetSocialNetworkIDServerRespond(result, snID, item); });
    }

    private void OnGetSocialNetworkIDServerRespond(bool result, string snID, LiteLeaderboardScrollItem item)
    {
        if (!result)
        {
            SingletonGameObject<WaitingManager>.Instance.SetActive(false);
            return;
        }

        SingletonGameObject<SNManager>.Instance.GetPlayerSNInfo(snID,
            (bool isSuccess, string snId, string name) => { OnGetSocialInfo(isSuccess, snId, name, item); });
    }

    /// <summary>
    /// The board shows the row's leaderboard name and id alongside the social network name and id.
    /// </summary>
    private void OnGetSocialInfo(bool isSuccess, string snId, string snName, LiteLeaderboardScrollItem item)
    {
        SingletonGameObject<WaitingManager>.Instance.SetActive(false);
        if (!isSuccess)
        {
            SingletonGameObject<MessageBoardManager>.Instance.ShowInternetNotReachableMessage();
            return;
        }

        SingletonGameObject<MessageBoardManager>.Instance.SetActivePlayerInfo(item.GetName(), snName, item.GetID(), snId, null);
    }

    /// <summary>
    /// Only the button leading to the other view is visible; TopOnly shows neither.
    /// </summary>
    private void PrepareCurrentLists()
    {
        m_friendsListButton.SetVisible(m_currentStateOfMenu == State.Top);

        m_topListButton.SetVisible(m_currentStateOfMenu == State.Friends);

        switch (m_currentStateOfMenu)
        {
            case State.Friends:
                m_currentList = m_friendsList;
                m_currentScrollList = m_friendsScrollList;
                break;
            case State.Top:
            case State.TopOnly:
                m_currentList = m_topList;
                m_currentScrollList = m_topScrollList;
                break;
            default:
                Assert.Throw("wrong state " + m_currentStateOfMenu, null);
                break;
        }
    }

    /// <summary>
    /// Scrolls each list so the player's row sits on the last visible line: with the player at
    /// index 12 and 5 visible rows, the cursor goes to 8. A missing player makes FindIndex return
    /// -1, and with 5 visible rows that gives -5, which the clamp turns into 0.
    /// </summary>
    private void SetCurItemsToClient()
    {
        int playerId = SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId;

        int index = m_topList.FindIndex((i) => { return i.GetID() == playerId; });
        index -= m_topScrollList.ItemsCount - 1;
        m_topScrollList.SetCurItem(Mathf.Clamp(index, 0, m_topList.Count - 1));

        index = m_friendsList.FindIndex((i) => { return i.GetID() == playerId; });
        index -= m_friendsScrollList.ItemsCount - 1;
        m_friendsScrollList.SetCurItem(Mathf.Clamp(index, 0, m_friendsList.Count - 1));
    }

    /// <summary>
    /// Searches the top list first, so a friend shown in both lists returns the top-list row;
    /// returns null if neither list has the id.
    /// </summary>
    public LiteLeaderboardScrollItem GetItemForId(int id)
    {
        LiteLeaderboardScrollItem ret = m_topList.Find(i => i.GetID() == id);
        if (ret != null)
            return ret;

        ret = m_friendsList.Find(i => i.GetID() == id);
        return ret;
    }

    /// <summary>
    /// Maps a screen position to a row through the scroll list's hit test, checking the top list
    /// first in side-by-side mode; returns null when no row is hit.
    /// </summary>
    public LiteLeaderboardScrollItem GetItemForTouch(Vector2 screenPos)
    {
        if (m_separateScreen)
        {
            int index = m_currentScrollList.GetItemIndex(screenPos);
            if (index >= 0)
                return m_currentList[index];
        }
        else
        {
            int index = m_topScrollList.GetItemIndex(screenPos);
            if (index >= 0)
                return m_topList[index];

            index = m_friendsScrollList.GetItemIndex(screenPos);
            if (index >= 0)
                return m_friendsList[index];
        }

        return null;
    }

    public void ResetTouch()
    {
        m_topScrollList.ResetTouch();
        m_friendsScrollList.ResetTouch();
    }

    public bool IsOnline { get { return m_isOnline; } }

    private enum State
    {
        Friends,
        Top,
        TopOnly
    }
}
