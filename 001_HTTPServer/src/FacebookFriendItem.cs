/*
 * Shows one friend row of the gift list and turns a press of its gift button into the OnSendGift
 * event. Beside the base row's name, picture and countdown, it draws the rank and ranking points,
 * a sending note while a gift is under way and a gifted note when the friend has sent one. Owners
 * push the friend's data and the three flags through the setters. Tick drives the button only
 * while the row is active and the button shows, and Draw both renders the row and detects the
 * press, which goes through PressGift.
 */
using System;
using UnityEngine;

/// <summary>
/// A friend in the friends list: rank, ranking points, wins, battles and experience, whether the
/// friend sent the player a gift, and the button to send one back (raising OnSendGift). A gift
/// can be sent when the friend's countdown is over and no sending is under way.
/// </summary>
[Serializable]
public class FacebookFriendItem : FacebookScrollItem
{
    [SerializeField]
    private HUDLabel m_rankLabel = new HUDLabel();
    [SerializeField]
    private HUDLabel m_pointsLabel = new HUDLabel();
    [SerializeField]
    private HUDLabel m_sendingLabel = new HUDLabel();
    [SerializeField]
    private HUDLabel m_giftedLabel = new HUDLabel();
    [SerializeField]
    private ButtonOneStateWithText m_giftButton = new ButtonOneStateWithText();

    public event Action<FacebookFriendItem> OnSendGift;

    private int m_rankingPoints = 0;
    private int m_wins = 0;
    private int m_battlesCount = 0;
    private int m_totalXP = 0;
    private bool m_isGiftButtonVisible = false;
    private bool m_isGiftSending = false;
    private bool m_isGifted = false;

    public FacebookFriendItem()
    {
    }

    /// <summary>
    /// Only the labels and the button are copied, and the atlas comes through the base copy; the
    /// friend's numbers and the gift flags start from their defaults in the copy.
    /// </summary>
    public FacebookFriendItem(FacebookFriendItem item) : base(item)
    {
        m_rankLabel = new HUDLabel(item.m_rankLabel);
        m_pointsLabel = new HUDLabel(item.m_pointsLabel);
        m_sendingLabel = new HUDLabel(item.m_sendingLabel);
        m_giftedLabel = new HUDLabel(item.m_giftedLabel);
        m_giftButton = new ButtonOneStateWithText(item.m_giftButton);
    }

    /// <summary>
    /// The button is handed m_atlas, so the atlas must already be set (the copy constructor sets it
    /// through the base) before Init runs.
    /// </summary>
    public override void Init()
    {
        base.Init();
        m_rankLabel.Init();
        m_pointsLabel.Init();
        m_sendingLabel.Init();
        m_giftedLabel.Init();
        m_giftButton.Init(m_atlas);
    }

    /// <summary>
    /// The rank is only shown, not kept; unlike the ranking points, there is no getter for it.
    /// </summary>
    public void SetRank(int rank)
    {
        m_rankLabel.SetText(rank.ToString());
    }

    public void SetRankingPoints(int points)
    {
        m_rankingPoints = points;
        m_pointsLabel.SetText(points.ToString());
    }

    public int GetRankingPoints() { return m_rankingPoints; }
    public void SetWins(int wins) { m_wins = wins; }
    public int GetWins() { return m_wins; }
    public void SetBattlesCount(int battles) { m_battlesCount = battles; }
    public int GetBattlesCount() { return m_battlesCount; }
    public void SetTotalXP(int xp) { m_totalXP = xp; }
    public int GetTotalXP() { return m_totalXP; }

    public void SetGifted(bool isGifted)
    {
        m_isGifted = isGifted;
    }

    public void SetGiftButtonVisible(bool visible)
    {
        m_isGiftButtonVisible = visible;
    }

    public void SetGiftSending(bool sending)
    {
        m_isGiftSending = sending;
    }

    /// <summary>
    /// Blocked while the base countdown still has time left (m_remainingTime above 0) or a send is
    /// under way, so a second gift waits until SetGiftSending(false).
    /// </summary>
    public bool CanSendGift()
    {
        return !IsTimerRunning() && !m_isGiftSending;
    }

    /// <summary>
    /// The gift button's press: sends only when the button shows and a gift can be sent.
    /// </summary>
    public void PressGift()
    {
        if (m_isGiftButtonVisible && CanSendGift())
        {
            OnSendGift.SafeInvoke(this);
        }
    }

    public override void Tick(Vector2 offset)
    {
        base.Tick(offset);
        if (m_active && m_isGiftButtonVisible)
        {
            m_giftButton.Tick();
        }
    }

    public override void Draw(Vector2 offset)
    {
        base.Draw(offset);
        if (!m_active)
        {
            return;
        }
        m_rankLabel.DrawShifted(offset);
        m_pointsLabel.DrawShifted(offset);
        if (m_isGiftSending)
        {
            m_sendingLabel.DrawShifted(offset);
        }
        if (m_isGifted)
        {
            m_giftedLabel.DrawShifted(offset);
        }
        // A true result from the button's draw is taken as the press; PressGift still checks
        // CanSendGift, so a press while sending or counting down raises nothing.
        if (m_isGiftButtonVisible && m_giftButton.DrawWithText())
        {
            PressGift();
        }
    }
}
