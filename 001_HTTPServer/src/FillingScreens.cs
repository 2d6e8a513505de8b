/*
 * Full-screen color overlay that fades in and out. Enable raises alpha toward a target at
 * m_smoothSpeed per second, and Disable lowers it to zero after an optional hold. Tick applies the
 * change each frame, and Draw stretches a 1×1 texture over the screen tinted with the color.
 * WhiteScreen and BlackScreen only choose the color, and their Init must run before Draw.
 */
using UnityEngine;

public abstract class FillingScreen
{
    protected float m_alpha = 0f;
    float m_smoothSpeed = 0f;
    bool m_active = false;
    Texture2D m_texture;
    protected Color m_tmpColor;
    Color m_guiColor;
    float m_timeFullBlack;
    float m_minTime = 0f;
    float m_finishAlpha = 0f;

    protected FillingScreen()
    {
    }

    protected void Init(Color c)
    {
        m_texture = new Texture2D(1, 1, TextureFormat.RGB24, false);
        // This GUI color is restored after each draw.
        m_guiColor = GUI.color;
        m_tmpColor = new Color(c.r, c.g, c.b, m_alpha);
    }
    
    public void DeInit()
    {
    }

    public void Draw()
    {
        // Nothing is drawn once the overlay has fully faded out.
        if (!m_active && m_alpha == 0f)
            return;
        m_tmpColor.a = m_alpha;
        GUI.color = m_tmpColor;
        GUI.DrawTexture(Util.GetScreenRect(), m_texture);
        GUI.color = m_guiColor;
    }

    /// <summary>
    /// Запустить плавное уменьшение
    /// </summary>
    public void Disable(float smoothSpeed, float minTime)
    {
        m_active = false;
        m_smoothSpeed = smoothSpeed;
        m_minTime = minTime;
    }

    public void Disable(float smoothSpeed)
    {
        Disable(smoothSpeed, 0f);
    }

    /// <summary>
    /// Запустить плавное увеличение
    /// </summary>
    public void Enable(float smoothSpeed)
    {
        Enable(smoothSpeed, 1f);
    }

    public void Enable(float smoothSpeed, float finishAlpha)
    {
        m_active = true;
        m_smoothSpeed = smoothSpeed;
        m_minTime = 0f;
        m_finishAlpha = finishAlpha;
    }

    public void Tick()
    {
        // Tick stops at either end. The exact float comparison works because alpha is clamped to
        // exactly 0 or m_finishAlpha.
        if (IsFullTransparency())
            return;

        if (IsFullFilled())
            return;

        if (m_active)
        {
            // E.g. a speed of 2 takes alpha from 0 to 1 in half a second.
            m_alpha += m_smoothSpeed * Time.deltaTime;
            if (m_alpha > m_finishAlpha)
            {
                m_alpha = m_finishAlpha;
                // Records when the target was reached; Disable's minTime counts from here.
                m_timeFullBlack = Time.realtimeSinceStartup;
            }
        }
        else
        {
            // Fading out waits until minTime has passed since the target was reached.
            if (Time.realtimeSinceStartup - m_timeFullBlack > m_minTime)
            {
                m_alpha -= m_smoothSpeed * Time.deltaTime;
                if (m_alpha < 0f)
                    m_alpha = 0f;
            }
        }
    }

    public bool IsFullFilled()
    {
        return m_active && m_alpha == m_finishAlpha;
    }

    public bool IsFullTransparency()
    {
        return !m_active && m_alpha == 0f;
    }

    public bool IsEnabled()
    {
        return m_active;
    }

    public bool IsWaitingMinTime()
    {
        return Time.realtimeSinceStartup - m_timeFullBlack < m_minTime;
    }
}

public class WhiteScreen : FillingScreen
{
    public WhiteScreen() : base() { }
    public void Init()
    {
        Init(Color.white);
    }
}

public class BlackScreen : FillingScreen
{
    public BlackScreen() : base() { }
    public void Init()
    {
        Init(Color.black);
    }
}
