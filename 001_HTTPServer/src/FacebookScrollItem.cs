using System;
using UnityEngine;

/// <summary>
/// A row of a social friends list: the friend's name and picture (downloaded from its address)
/// and a countdown in seconds until the next gift or invite to that friend is allowed. The row's
/// rect (m_itemRect, parts of the screen) is the area its parts are placed in.
/// </summary>
[Serializable]
public class FacebookScrollItem
{
    [SerializeField]
    protected HUDLabel m_nameLabel = new HUDLabel();
    [SerializeField]
    protected HUDLabel m_timerLabel = new HUDLabel();
    [SerializeField]
    protected Rect m_itemRect;
    /// <summary>
    /// The picture as parts of the row's rect.
    /// </summary>
    [SerializeField]
    protected Rect m_fotoRect = new Rect(0.0f, 0.0f, 0.2f, 1.0f);

    public event Action OnTimerExpired;

    protected Atlas m_atlas;
    protected Rect m_itemSize;
    protected Rect m_curRect;
    protected Vector2 m_curPos;
    protected bool m_active = false;
    protected string m_uid = string.Empty;
    protected float m_remainingTime = -1.0f;
    protected bool m_isUpdatingTime = true;
    protected Texture2D m_foto;
    private WWW m_fotoRequest;

    public FacebookScrollItem()
    {
    }

    public FacebookScrollItem(FacebookScrollItem item)
    {
        m_nameLabel = new HUDLabel(item.m_nameLabel);
        m_timerLabel = new HUDLabel(item.m_timerLabel);
        m_itemRect = item.m_itemRect;
        m_fotoRect = item.m_fotoRect;
        m_atlas = item.m_atlas;
    }

    public virtual void Init()
    {
        m_itemSize = new Rect(m_itemRect.x * Screen.width, m_itemRect.y * Screen.height, m_itemRect.width * Screen.width, m_itemRect.height * Screen.height);
        m_nameLabel.Init();
        m_timerLabel.Init();
        UpdateTimer();
    }

    public void SetActive(bool active)
    {
        m_active = active;
    }

    public string GetUID()
    {
        return m_uid;
    }

    public void SetUID(string uid)
    {
        m_uid = uid != null ? uid : string.Empty;
    }

    public void SetName(string name)
    {
        m_nameLabel.SetText(name);
    }

    public void LoadFoto(string url)
    {
        m_foto = null;
        m_fotoRequest = string.IsNullOrEmpty(url) ? null : new WWW(url);
    }

    /// <summary>
    /// Seconds until the friend can be asked again; -1 (or less) for no countdown.
    /// </summary>
    public void SetRemainingTime(int seconds)
    {
        m_remainingTime = seconds;
        UpdateTimer();
    }

    public bool IsTimerRunning()
    {
        return m_remainingTime > 0;
    }

    public void SetUpdatingTime(bool isUpdating)
    {
        m_isUpdatingTime = isUpdating;
    }

    /// <summary>
    /// The countdown as "m:ss" while it runs, or nothing.
    /// </summary>
    public void UpdateTimer()
    {
        if (m_remainingTime > 0)
        {
            int seconds = Mathf.CeilToInt(m_remainingTime);
            m_timerLabel.SetText(string.Format("{0}:{1:00}", seconds / 60, seconds % 60), false);
        }
        else
        {
            m_timerLabel.SetText(string.Empty, false);
        }
    }

    /// <summary>
    /// Runs the countdown (raising OnTimerExpired when it reaches zero) and takes the picture once
    /// it has arrived.
    /// </summary>
    public virtual void Tick(Vector2 offset)
    {
        if (m_fotoRequest != null && m_fotoRequest.isDone)
        {
            if (string.IsNullOrEmpty(m_fotoRequest.error))
            {
                m_foto = m_fotoRequest.texture;
            }
            m_fotoRequest = null;
        }
        if (!m_active || !m_isUpdatingTime || m_remainingTime <= 0)
        {
            return;
        }
        int shownBefore = Mathf.CeilToInt(m_remainingTime);
        m_remainingTime -= Time.deltaTime;
        if (m_remainingTime <= 0)
        {
            m_remainingTime = 0;
            UpdateTimer();
            OnTimerExpired.SafeInvoke();
        }
        else if (Mathf.CeilToInt(m_remainingTime) != shownBefore)
        {
            UpdateTimer();
        }
    }

    public virtual void Draw(Vector2 offset)
    {
        if (!m_active)
        {
            return;
        }
        if (m_foto != null)
        {
            Rect foto = new Rect(m_itemSize.x + m_fotoRect.x * m_itemSize.width + offset.x, m_itemSize.y + m_fotoRect.y * m_itemSize.height + offset.y,
                                 m_fotoRect.width * m_itemSize.width, m_fotoRect.height * m_itemSize.height);
            GUI.DrawTexture(foto, m_foto);
        }
        m_nameLabel.DrawShifted(offset);
        m_timerLabel.DrawShifted(offset);
    }
}
