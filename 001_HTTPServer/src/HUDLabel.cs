using System;
using UnityEngine;

/// <summary>
/// A text on the HUD. Its place is kept as parts of the screen (x, y, width, height), its text
/// either set directly or taken from a text id, and its font size fitted to its rect.
/// </summary>
[Serializable]
public class HUDLabel : IDrawable
{
    /// <summary>
    /// Text id translated at Init when no text is set.
    /// </summary>
    [SerializeField]
    protected string m_id;
    [SerializeField]
    protected string m_text;
    /// <summary>
    /// x, y, width, height as parts of the screen.
    /// </summary>
    [SerializeField]
    protected Vector4 m_pos;
    [SerializeField]
    protected HUDFont m_font = new HUDFont();
    [SerializeField]
    protected TextAnchor m_alignment = TextAnchor.MiddleCenter;
    [SerializeField]
    protected bool m_wordWrap = false;
    /// <summary>
    /// Line height cap as a part of the screen height; -1 for none.
    /// </summary>
    [SerializeField]
    protected float m_maxLineHeight = -1.0f;

    protected GUIStyle m_designerStyle = new GUIStyle();
    protected GUIStyle m_systemStyle = new GUIStyle();
    protected GUIStyle m_curStyle;
    protected Color m_color = Color.white;
    protected Rect m_rect;
    protected bool m_isVisible = true;
    /// <summary>
    /// Set by CalcFixedFont: later texts keep the size fitted to the sample.
    /// </summary>
    protected string m_fixedFontSample;

    public HUDLabel()
    {
        m_curStyle = m_designerStyle;
    }

    public HUDLabel(HUDLabel label)
    {
        m_id = label.m_id;
        m_text = label.m_text;
        m_pos = label.m_pos;
        m_font = new HUDFont(label.m_font);
        m_alignment = label.m_alignment;
        m_wordWrap = label.m_wordWrap;
        m_maxLineHeight = label.m_maxLineHeight;
        m_fixedFontSample = label.m_fixedFontSample;
        m_isVisible = label.m_isVisible;
        m_curStyle = m_designerStyle;
    }

    public HUDLabel(string id, Vector4 pos)
    {
        m_id = id;
        m_pos = pos;
        m_curStyle = m_designerStyle;
    }

    public virtual void Init()
    {
        m_font.Init();
        m_color = m_font.GetColor();
        SetupStyle(m_designerStyle, m_font.GetFont());
        SetupStyle(m_systemStyle, null);
        if (m_curStyle == null)
        {
            m_curStyle = m_designerStyle;
        }
        if (string.IsNullOrEmpty(m_text) && !string.IsNullOrEmpty(m_id))
        {
            m_text = m_id.Translate();
        }
        m_rect = PosToRect(m_pos, Util.GetScreenRect());
        FitFont();
    }

    private void SetupStyle(GUIStyle style, Font font)
    {
        style.alignment = m_alignment;
        style.wordWrap = m_wordWrap;
        style.font = font;
        style.normal.textColor = m_color;
    }

    private static Rect PosToRect(Vector4 pos, Rect parent)
    {
        return new Rect(parent.x + pos.x * parent.width, parent.y + pos.y * parent.height, pos.z * parent.width, pos.w * parent.height);
    }

    /// <summary>
    /// Fits the font size of both styles to the rect, for the fixed sample when there is one.
    /// </summary>
    protected void FitFont()
    {
        string text = m_fixedFontSample != null ? m_fixedFontSample : (m_text != null ? m_text : string.Empty);
        m_font.SetFont(m_rect, text, ref m_designerStyle, m_maxLineHeight);
        int size = m_designerStyle.fontSize;
        m_font.SetFont(m_rect, text, ref m_systemStyle, m_maxLineHeight);
        m_systemStyle.font = null;
        m_systemStyle.fontSize = size;
    }

    /// <summary>
    /// Width in pixels the text takes at the label's current font size.
    /// </summary>
    public float CalcTextWidth(string text)
    {
        return m_font.CalcTextSize(text, m_curStyle.fontSize).x;
    }

    public void CalcFixedFont(string sample)
    {
        m_fixedFontSample = sample;
        FitFont();
    }

    public void OnResolutionChange()
    {
        m_rect = PosToRect(m_pos, Util.GetScreenRect());
        FitFont();
    }

    public void Draw()
    {
        Draw(m_text, false);
    }

    public virtual void Draw(string msg, bool useSetFont = true)
    {
        if (!m_isVisible || m_curStyle == null)
        {
            return;
        }
        if (useSetFont && m_fixedFontSample == null && msg != m_text)
        {
            m_text = msg;
            FitFont();
        }
        GUI.Label(m_rect, msg, m_curStyle);
    }

    /// <summary>
    /// Draws the label moved by a scroll offset and puts it back, so offsets do not add up.
    /// </summary>
    public void DrawShifted(Vector2 offset)
    {
        Rect rect = m_rect;
        SetPos(rect.x + offset.x, rect.y + offset.y);
        Draw();
        SetPos(rect.x, rect.y);
    }

    public void DrawWithAlpha(float alpha)
    {
        Color guiColor = GUI.color;
        GUI.color = new Color(guiColor.r, guiColor.g, guiColor.b, guiColor.a * alpha);
        Draw();
        GUI.color = guiColor;
    }

    public string GetID()
    {
        return m_id;
    }

    public string GetText()
    {
        return m_text;
    }

    public void SetText(string text, bool useSetFont = true)
    {
        m_text = text;
        if (useSetFont && m_fixedFontSample == null)
        {
            FitFont();
        }
    }

    public void SetTextById(string id)
    {
        m_id = id;
        SetText(id.Translate());
    }

    public Color GetFontColor()
    {
        return m_font.GetColor();
    }

    public Color GetTextColor()
    {
        return m_color;
    }

    public void SetColor(Color color)
    {
        m_color = color;
        m_designerStyle.normal.textColor = color;
        m_systemStyle.normal.textColor = color;
    }

    public void SetAlpha(float alpha)
    {
        Color color = m_color;
        color.a = Mathf.Clamp01(alpha);
        SetColor(color);
    }

    public GUIStyle GetGuiStyle()
    {
        return m_curStyle;
    }

    public void SetAlignement(TextAnchor alignment)
    {
        m_alignment = alignment;
        m_designerStyle.alignment = alignment;
        m_systemStyle.alignment = alignment;
    }

    /// <summary>
    /// Draws with the system font from now on, for texts the designer font has no glyphs for.
    /// </summary>
    public void ToSystemFont()
    {
        m_curStyle = m_systemStyle;
    }

    public virtual void SetVisible(bool visible)
    {
        m_isVisible = visible;
    }

    /// <summary>
    /// Position as parts of the screen.
    /// </summary>
    public Vector2 GetPos()
    {
        return new Vector2(m_pos.x, m_pos.y);
    }

    /// <summary>
    /// Position as parts of the screen.
    /// </summary>
    public void SetPosCoord(Vector2 pos)
    {
        m_pos.x = pos.x;
        m_pos.y = pos.y;
        Rect screen = Util.GetScreenRect();
        m_rect.x = screen.x + pos.x * screen.width;
        m_rect.y = screen.y + pos.y * screen.height;
    }

    /// <summary>
    /// Position in pixels.
    /// </summary>
    public void SetPos(float x, float y)
    {
        m_rect.x = x;
        m_rect.y = y;
        Rect screen = Util.GetScreenRect();
        if (screen.width > 0 && screen.height > 0)
        {
            m_pos.x = (x - screen.x) / screen.width;
            m_pos.y = (y - screen.y) / screen.height;
        }
    }

    public Rect GetRect()
    {
        return m_rect;
    }

    /// <summary>
    /// Rect in pixels; the font is fitted again.
    /// </summary>
    public void SetRect(Rect rect)
    {
        m_rect = rect;
        Rect screen = Util.GetScreenRect();
        if (screen.width > 0 && screen.height > 0)
        {
            m_pos = new Vector4((rect.x - screen.x) / screen.width, (rect.y - screen.y) / screen.height, rect.width / screen.width, rect.height / screen.height);
        }
        FitFont();
    }

    /// <summary>
    /// Rect in pixels; the font is fitted again only when asked.
    /// </summary>
    public void SetRect(float x, float y, float width, float height, bool useSetFont)
    {
        Rect rect = new Rect(x, y, width, height);
        if (useSetFont)
        {
            SetRect(rect);
            return;
        }
        m_rect = rect;
    }

    /// <summary>
    /// The label's place taken as parts of another rect instead of the screen. A label at
    /// (0.5, 0, 0.5, 1) in a rect (100, 50, 200, 40) gives (200, 50, 100, 40).
    /// </summary>
    public Rect GetRelativeRect(Rect rect)
    {
        return PosToRect(m_pos, rect);
    }
}
