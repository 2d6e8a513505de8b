using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A part of a frontend panel (an options page, a table, a description) that fades in on Appear
/// and out on Hide. Tick reports the tick on which the fade out ends, so the owner can show the
/// next subpanel then.
/// </summary>
[Serializable]
public abstract class FrontendSubpanel : IPanel
{
    /// <summary>
    /// Seconds of the fade in and of the fade out.
    /// </summary>
    [SerializeField]
    protected float m_fadeTime = 0.25f;

    protected bool m_active = false;
    protected bool m_isHiding = false;
    protected float m_curAlpha = 0.0f;
    protected IPanel m_owner;

    public event Action<IPanel> EventAppearStart;
    public event Action<IPanel> EventHideFinish;

    public virtual void Init(Atlas atlas)
    {
        m_active = false;
        m_isHiding = false;
        m_curAlpha = 0.0f;
    }

    public void SetOwner(IPanel owner)
    {
        m_owner = owner;
    }

    public bool IsHiding()
    {
        return m_isHiding;
    }

    /// <summary>
    /// Fading in: shown and not yet at full alpha.
    /// </summary>
    public bool IsAppearing()
    {
        return m_active && !m_isHiding && m_curAlpha < 1.0f;
    }

    public float GetCurAlpha()
    {
        return m_curAlpha;
    }

    public void Appear()
    {
        m_active = true;
        m_isHiding = false;
        m_curAlpha = 0.0f;
        OnAppearingStart();
    }

    public void Hide()
    {
        if (!m_active || m_isHiding)
        {
            return;
        }
        m_isHiding = true;
        OnHidingStart();
    }

    public virtual void OnAppearingStart()
    {
        EventAppearStart.SafeInvoke(this);
    }

    public virtual void OnHidingStart()
    {
    }

    public virtual void OnHidingEnd()
    {
        EventHideFinish.SafeInvoke(this);
    }

    /// <summary>
    /// Moves the fade. Returns true on the tick the fade out ends (the subpanel is then
    /// inactive). With a fade of 0.25 s, a Hide then ticks of 0.1 s end on the third.
    /// </summary>
    public virtual bool Tick(float delta)
    {
        if (!m_active)
        {
            return false;
        }
        float step = m_fadeTime > 0 ? delta / m_fadeTime : 1.0f;
        if (m_isHiding)
        {
            m_curAlpha = Mathf.Max(0.0f, m_curAlpha - step);
            if (m_curAlpha <= 0.0f)
            {
                m_isHiding = false;
                m_active = false;
                OnHidingEnd();
                return true;
            }
        }
        else
        {
            m_curAlpha = Mathf.Min(1.0f, m_curAlpha + step);
        }
        return false;
    }

    public abstract void Draw();

    public virtual void InitSelectableItems(UIJoystickProcessor processor)
    {
        processor.RegisterOwner(this);
    }

    public virtual void DeInitSelectableItems(UIJoystickProcessor processor)
    {
        processor.DeRegisterOwner(this);
    }

    public virtual List<IInputableGamepadItem> GetInputableGamepadItems()
    {
        List<IInputableGamepadItem> result = new List<IInputableGamepadItem>();
        if (m_owner != null)
        {
            result.AddRange(m_owner.GetInputableGamepadItems());
        }
        return result;
    }

    public virtual List<ISelectableItem> GetSelectableItems()
    {
        List<ISelectableItem> result = new List<ISelectableItem>();
        if (m_owner != null)
        {
            result.AddRange(m_owner.GetSelectableItems());
        }
        return result;
    }

    public virtual ISelectableItem GetStartSelectableItem()
    {
        List<ISelectableItem> items = GetSelectableItems();
        return items.Count > 0 ? items[0] : null;
    }

    public virtual ISelectableItem GetItemForButtonStart()
    {
        return m_owner != null ? m_owner.GetItemForButtonStart() : null;
    }
}
