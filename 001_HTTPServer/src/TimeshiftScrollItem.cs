using System;
using UnityEngine;

/// <summary>
/// A row of the timeshift leaderboard: a leaderboard row that also knows whether it is the
/// player's own row (drawn on the highlight colour) or a friend's (drawn on the friend colour),
/// and the player's social id for the avatar and the player info board.
/// </summary>
[Serializable]
public class TimeshiftScrollItem : LiteLeaderboardScrollItem
{
    [SerializeField]
    private Color m_userColor = new Color(0.9f, 0.76f, 0.0f, 0.5f);
    [SerializeField]
    private Color m_friendColor = new Color(0.3f, 0.6f, 0.9f, 0.4f);

    private bool m_isUser = false;
    private bool m_isFriend = false;
    private string m_fbId = string.Empty;

    public TimeshiftScrollItem()
    {
    }

    public TimeshiftScrollItem(TimeshiftScrollItem item) : base(item)
    {
        m_userColor = item.m_userColor;
        m_friendColor = item.m_friendColor;
    }

    public override void Init(Atlas atlas)
    {
        base.Init(atlas);
        UpdateColor();
    }

    public bool IsUser()
    {
        return m_isUser;
    }

    public void SetUser(bool isUser)
    {
        m_isUser = isUser;
        UpdateColor();
    }

    public void SetFriend(bool isFriend)
    {
        m_isFriend = isFriend;
        UpdateColor();
    }

    public string GetFBId()
    {
        return m_fbId;
    }

    /// <summary>
    /// Keeps the row's id too, unlike the plain leaderboard row.
    /// </summary>
    public new void SetIDs(int uid, string fbId)
    {
        m_fbId = fbId != null ? fbId : string.Empty;
        SetID(uid);
        base.SetIDs(uid, m_fbId);
    }

    /// <summary>
    /// The player's row wins over a friend's; other rows have no background.
    /// </summary>
    private void UpdateColor()
    {
        if (m_isUser)
        {
            SetColor(m_userColor);
        }
        else if (m_isFriend)
        {
            SetColor(m_friendColor);
        }
        else
        {
            ClearColor();
        }
    }
}
