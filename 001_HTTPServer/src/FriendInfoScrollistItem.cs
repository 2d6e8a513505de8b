/*
 * Shows one friend row in a scrolling list: an avatar, a name label, and either a check button or
 * a countdown label. Init must run before Draw or Tick, because it caches the avatar's screen
 * rectangle. After that, each Draw and Tick shifts the avatar, labels and button by the frame's
 * scroll offset and then restores the stored placement, so offsets never pile up. SetRemainingTime
 * sets a deadline that Draw counts down, showing the timer in place of the check button while
 * IsTimerActive is true.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

[Serializable]
public class FriendInfoScrollistItem
{
    [SerializeField]
    private FELabel m_nameLabel;

    [SerializeField]
    private CheckButton m_checkButton;

    [SerializeField]
    private FELabel m_timerLabel;

    private string m_tangoID;
    private int m_userId;
    private Rect m_screenAvatarRect;
    private float m_currentTime;

    [SerializeField]
    private HUDAvatar m_avatarImage = new HUDAvatar();

    /// <summary>
    /// The check button holds the selection state itself, so the row keeps no separate flag.
    /// </summary>
    public bool IsActive
    {
        get { return m_checkButton.GetState(); }
        set { m_checkButton.SetState(value); }
    }
    public bool IsTimerActive { get; set; }
    public int UserID
    {
        get { return m_userId; }
        set { m_userId = value; }
    }
    public string TangoID
    {
        get { return m_tangoID; }
        set { m_tangoID = value; }
    }
    public string NameText
    {
        set { m_nameLabel.SetText(value); }
    }

    private Vector2 m_curPos = new Vector2();
    private Vector2 m_scrollistItemPosition = new Vector2();

    public FriendInfoScrollistItem()
    {

    }

    /// <summary>
    /// Copies the labels, the button, the timer flag and both IDs, but builds a fresh avatar. The
    /// deadline and the cached avatar rect are not copied, so Init must run on the copy.
    /// </summary>
    public FriendInfoScrollistItem(FriendInfoScrollistItem friendInfoScrollistItem)
    {
        m_avatarImage = new HUDAvatar();
        m_nameLabel = new FELabel(friendInfoScrollistItem.m_nameLabel);
        m_timerLabel = new FELabel(friendInfoScrollistItem.m_timerLabel);

        m_checkButton = new CheckButton(friendInfoScrollistItem.m_checkButton);
        IsTimerActive = friendInfoScrollistItem.IsTimerActive;
        m_tangoID = friendInfoScrollistItem.TangoID;
        m_userId = friendInfoScrollistItem.UserID;
    }

    public void Init(Atlas atlas, int userID, string tangoID)
    {
        IsTimerActive = false;
        UserID = userID;
        TangoID = tangoID;
        m_timerLabel.Init();
        m_checkButton.Init(atlas);
        Rect rect = m_checkButton.GetRect();
        m_checkButton.SetScreenPressRect(rect);
        m_nameLabel.Init();
        // The avatar takes the check button's pixel size as screen fractions: a 100x50 button on a
        // 1000x500 screen gives 0.1 by 0.1.
        m_avatarImage.SetWH(new Vector2(rect.width / Screen.width, rect.height / Screen.height));
        m_avatarImage.RecalcRects();
		m_avatarImage.Init(userID, tangoID);
        m_avatarImage.Visible = true;
        m_screenAvatarRect = m_avatarImage.Rectangle;
    }

    public void DeInit()
    {
        m_avatarImage.DeInit();
    }

    public void Draw(Vector2 offset)
    {
        // The offset is added to the cached rect, not to the avatar's current rect, which the
        // previous frame already moved.
        m_scrollistItemPosition.Set(m_screenAvatarRect.x + offset.x, m_screenAvatarRect.y + offset.y);
        m_avatarImage.SetRect(m_scrollistItemPosition.x, m_scrollistItemPosition.y, m_screenAvatarRect.width, m_screenAvatarRect.height);
        m_avatarImage.Draw();

        Rect nameLabelRect = m_nameLabel.GetConcreteFieldPlacement();
        m_scrollistItemPosition.Set(nameLabelRect.x + offset.x, nameLabelRect.y + offset.y);
        m_nameLabel.SetConcretePosition(m_scrollistItemPosition);
        m_nameLabel.Draw();
        // Puts back the unshifted placement, so the next frame adds its offset to the original
        // position.
        m_nameLabel.SetConcreteFieldPlacement(nameLabelRect);

        if (IsTimerActive)
        {
            // m_currentTime is an absolute deadline. After SetRemainingTime(90) at time 10, the
            // label reads 00:01:00 at time 40. Once time passes 100 the flag clears, and the next
            // frame shows the check button.
            if (m_currentTime - Time.time < 0f)
            {
                IsTimerActive = false;
            }
            SetTimeText(m_currentTime - Time.time);
            Rect timerLabelRect = m_timerLabel.GetConcreteFieldPlacement();
            m_scrollistItemPosition.Set(timerLabelRect.x + offset.x, timerLabelRect.y + offset.y);
            m_timerLabel.SetConcretePosition(m_scrollistItemPosition);
            m_timerLabel.Draw();
            m_timerLabel.SetConcreteFieldPlacement(timerLabelRect);
        }
        else
        {

            Utils.ToScreenPos(m_checkButton.GetPos(), out m_curPos);
            m_scrollistItemPosition.Set(m_curPos.x + offset.x, m_curPos.y + offset.y);
            m_checkButton.SetPos(m_scrollistItemPosition);
            m_checkButton.Draw();
            m_checkButton.SetPos(m_curPos);
        }

    }
    public void Tick(Vector2 offset)
    {
        Utils.ToScreenPos(m_checkButton.GetPos(), out m_curPos);
        m_scrollistItemPosition.Set(m_curPos.x + offset.x, m_curPos.y + offset.y);
        m_checkButton.SetScreenPressRectPos(m_scrollistItemPosition);

        // While the timer runs, the button is not ticked, so taps on it do nothing.
        if (!IsTimerActive)
        {
            m_checkButton.Tick();
            m_checkButton.SetScreenPressRectPos(m_curPos);
        }
    }

    public void SetRemainingTime(float timeInSecond)
    {
        // Stores the deadline in game time rather than the time left, so Draw can work out the
        // rest without decrementing every frame.
        m_currentTime = Time.time + timeInSecond;
    }

    private void SetTimeText(float timeInSecond)
    {
        // Only hours, minutes and seconds are shown and whole days are dropped, so 90000 s (one
        // day and one hour) reads 01:00:00.
        TimeSpan t = TimeSpan.FromSeconds(timeInSecond);

        string answer = String.Format("{0:D2}:{1:D2}:{2:D2}",
                        t.Hours,
                        t.Minutes,
                        t.Seconds);
        m_timerLabel.SetText(answer);
    }


}
