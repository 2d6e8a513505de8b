using System;
using UnityEngine;

/// <summary>
/// A friend in the invite list, with a check box: checked friends are invited together. A friend
/// invited lately shows the countdown until another invite and cannot be checked.
/// </summary>
[Serializable]
public class FacebookInviteItem : FacebookScrollItem
{
    [SerializeField]
    private CheckButton m_checkButton = new CheckButton();

    private bool m_isInviteChecked = false;

    public FacebookInviteItem()
    {
    }

    public FacebookInviteItem(FacebookInviteItem item) : base(item)
    {
        m_checkButton = new CheckButton(item.m_checkButton);
    }

    public override void Init()
    {
        base.Init();
        m_checkButton.Init(m_atlas);
    }

    public bool IsInviteChecked()
    {
        return m_isInviteChecked;
    }

    /// <summary>
    /// A friend whose countdown runs stays unchecked.
    /// </summary>
    public void SetInviteChecked(bool isChecked)
    {
        m_isInviteChecked = isChecked && !IsTimerRunning();
        m_checkButton.SetState(m_isInviteChecked);
    }

    public override void Tick(Vector2 offset)
    {
        base.Tick(offset);
        if (m_active && !IsTimerRunning())
        {
            m_checkButton.Tick();
        }
        else if (m_isInviteChecked)
        {
            SetInviteChecked(false);
        }
    }

    public override void Draw(Vector2 offset)
    {
        base.Draw(offset);
        if (!m_active || IsTimerRunning())
        {
            return;
        }
        if (m_checkButton.Draw())
        {
            m_isInviteChecked = m_checkButton.GetState();
        }
    }
}
