using System;
using UnityEngine;

/// <summary>
/// A health bar: the bar picture clipped to the part of health left. The shown value follows
/// the current one through SetPrevValue (subclasses ease it). A left-handed layout mirrors the
/// bar, so it empties towards the other side.
/// </summary>
[Serializable]
public class HealthBar
{
    [SerializeField]
    protected HUDTexture m_barTexture = new HUDTexture();
    [SerializeField]
    protected float m_smoothTime = 0.3f;

    protected bool m_active = false;
    protected bool m_visible = true;
    protected bool m_isSecondBar = false;
    protected bool m_leftHanded = false;
    protected float m_cur = 1.0f;
    protected float m_prev = 1.0f;
    protected float m_max = 1.0f;
    protected float m_maxInvert = 1.0f;
    /// <summary>
    /// Whole bar in pixels.
    /// </summary>
    protected Rect m_fullRect;
    /// <summary>
    /// Clip group: the filled part of the bar, in pixels.
    /// </summary>
    protected Rect m_barGroupRect;
    /// <summary>
    /// The whole bar in the clip group's coordinates.
    /// </summary>
    protected Rect m_barRect;

    public virtual void Init(Atlas atlas)
    {
        m_barTexture.Init(atlas);
        m_visible = true;
        SetHandeness();
    }

    public virtual void DeInit()
    {
        m_active = false;
    }

    /// <summary>
    /// Part of the bar filled, 0 to 1.
    /// </summary>
    public float GetFill()
    {
        return Mathf.Clamp01(m_prev * m_maxInvert);
    }

    public virtual void SetPrevValue()
    {
        m_prev = m_cur;
    }

    protected virtual void SetHandeness()
    {
        Vector3 pos = m_barTexture.GetPos();
        float width = pos.z * Screen.width;
        float x = m_leftHanded ? Screen.width * (1.0f - pos.x - pos.z) : pos.x * Screen.width;
        m_fullRect = new Rect(x, pos.y * Screen.height, width, width / m_barTexture.GetSizeCoef());
        CalcBarRects();
    }

    /// <summary>
    /// A bar 200 wide at half health: the group is 100 wide, at the bar's left (or, mirrored, at
    /// its right, with the picture drawn from -100 in the group).
    /// </summary>
    protected void CalcBarRects()
    {
        float filled = m_fullRect.width * GetFill();
        if (m_leftHanded)
        {
            m_barGroupRect = new Rect(m_fullRect.xMax - filled, m_fullRect.y, filled, m_fullRect.height);
            m_barRect = new Rect(filled - m_fullRect.width, 0.0f, m_fullRect.width, m_fullRect.height);
        }
        else
        {
            m_barGroupRect = new Rect(m_fullRect.x, m_fullRect.y, filled, m_fullRect.height);
            m_barRect = new Rect(0.0f, 0.0f, m_fullRect.width, m_fullRect.height);
        }
    }

    public virtual void Tick()
    {
        Tick(Time.deltaTime);
    }

    public virtual void Tick(float delta)
    {
        SetPrevValue();
        CalcBarRects();
    }

    public virtual void Draw()
    {
        if (!m_active || !m_visible)
        {
            return;
        }
        GUI.BeginGroup(m_barGroupRect);
        m_barTexture.Draw(m_barRect);
        GUI.EndGroup();
    }
}
