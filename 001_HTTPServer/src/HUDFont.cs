using System;
using UnityEngine;

/// <summary>
/// A font with its colour and the rule that sizes it to a rect: the biggest size at which the
/// text, wrapped or not, fits the rect, never above the line height cap.
/// </summary>
[Serializable]
public class HUDFont
{
    [SerializeField]
    private Font m_font;
    [SerializeField]
    private Color m_color = Color.white;
    [SerializeField]
    private FontStyle m_fontStyle = FontStyle.Normal;
    /// <summary>
    /// Mean glyph width as a part of the font size.
    /// </summary>
    [SerializeField]
    private float m_charWidthCoef = 0.55f;
    /// <summary>
    /// Line height as a part of the font size.
    /// </summary>
    [SerializeField]
    private float m_lineSpacing = 1.2f;
    [SerializeField]
    private int m_minFontSize = 4;

    public HUDFont()
    {
    }

    public HUDFont(HUDFont font)
    {
        m_font = font.m_font;
        m_color = font.m_color;
        m_fontStyle = font.m_fontStyle;
        m_charWidthCoef = font.m_charWidthCoef;
        m_lineSpacing = font.m_lineSpacing;
        m_minFontSize = font.m_minFontSize;
    }

    public void Init()
    {
        if (m_charWidthCoef <= 0)
        {
            m_charWidthCoef = 0.55f;
        }
        if (m_lineSpacing <= 0)
        {
            m_lineSpacing = 1.2f;
        }
    }

    public Color GetColor()
    {
        return m_color;
    }

    public Font GetFont()
    {
        return m_font;
    }

    public void SetFont(Rect rect, string text, ref GUIStyle style, float maxLineHeight = -1.0f, int screenWidth = -1, int screenHeight = -1)
    {
        SetFont(rect, new GUIContent(text), ref style, maxLineHeight, screenWidth, screenHeight);
    }

    /// <summary>
    /// Writes the font, its style and the fitted size into the style. maxLineHeight is a part of
    /// the screen height (-1: no cap).
    /// </summary>
    public void SetFont(Rect rect, GUIContent content, ref GUIStyle style, float maxLineHeight = -1.0f, int screenWidth = -1, int screenHeight = -1)
    {
        if (style == null)
        {
            style = new GUIStyle();
        }
        if (screenHeight <= 0)
        {
            screenHeight = Screen.height;
        }
        string text = content != null && content.text != null ? content.text : string.Empty;
        style.font = m_font;
        style.fontStyle = m_fontStyle;
        style.fontSize = CalcFontSize(rect, text, style.wordWrap, maxLineHeight > 0 ? maxLineHeight * screenHeight : -1.0f);
    }

    /// <summary>
    /// The biggest font size at which the text fits the rect. For example 10 characters in a rect
    /// 110 wide and 40 high, with glyphs of 0.55 and lines of 1.2 of the size, give 20.
    /// </summary>
    public int CalcFontSize(Rect rect, string text, bool wordWrap, float maxLineHeightPixels)
    {
        float width = Mathf.Abs(rect.width);
        float height = Mathf.Abs(rect.height);
        float lineHeight = height;
        if (maxLineHeightPixels > 0 && maxLineHeightPixels < lineHeight)
        {
            lineHeight = maxLineHeightPixels;
        }
        // The small bias keeps float error from losing a whole size (72 / 1.2 is 60).
        int size = (int)(lineHeight / m_lineSpacing + 0.001f);
        if (string.IsNullOrEmpty(text) || width <= 0)
        {
            return Mathf.Max(size, m_minFontSize);
        }
        string[] lines = text.Split('\n');
        while (size > m_minFontSize && !Fits(lines, size, width, height, wordWrap))
        {
            --size;
        }
        return Mathf.Max(size, m_minFontSize);
    }

    private bool Fits(string[] lines, int size, float width, float height, bool wordWrap)
    {
        float charWidth = size * m_charWidthCoef;
        int lineCount = 0;
        foreach (string line in lines)
        {
            float lineWidth = line.Length * charWidth;
            if (wordWrap)
            {
                lineCount += Mathf.Max(1, Mathf.CeilToInt(lineWidth / width));
            }
            else
            {
                if (lineWidth > width)
                {
                    return false;
                }
                ++lineCount;
            }
        }
        return lineCount * size * m_lineSpacing <= height;
    }

    /// <summary>
    /// Size in pixels the text takes at a font size, on one line per line break.
    /// </summary>
    public Vector2 CalcTextSize(string text, int fontSize)
    {
        if (string.IsNullOrEmpty(text))
        {
            return Vector2.zero;
        }
        string[] lines = text.Split('\n');
        int longest = 0;
        foreach (string line in lines)
        {
            longest = Mathf.Max(longest, line.Length);
        }
        return new Vector2(longest * fontSize * m_charWidthCoef, lines.Length * fontSize * m_lineSpacing);
    }
}
