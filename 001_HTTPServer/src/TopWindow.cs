using System;
using UnityEngine;

/// <summary>
/// A window over the whole screen: the screen behind dims, the window's frame is drawn, and the
/// back key closes it.
/// </summary>
[Serializable]
public class TopWindow
{
    [SerializeField]
    protected HUDFrame m_frame = new HUDFrame();
    [SerializeField]
    protected Texture2D m_offsetPixel;
    [SerializeField]
    protected float m_offsetPixelAlpha = 0.7f;

    protected bool m_isActive = false;

    public virtual bool IsActive
    {
        get { return m_isActive; }
        set { m_isActive = value; }
    }

    public virtual void Init(Atlas atlas)
    {
        m_frame.Init(atlas);
        m_isActive = false;
    }

    public virtual void Draw()
    {
        if (!IsActive)
        {
            return;
        }
        if (m_offsetPixel != null)
        {
            Util.DrawWithAlpha(m_offsetPixel, m_offsetPixelAlpha);
        }
        m_frame.Draw();
    }

    public virtual void Tick()
    {
        if (IsActive && Input.GetKeyDown(KeyCode.Escape))
        {
            IsActive = false;
        }
    }
}
