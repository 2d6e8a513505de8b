/*
 * Serializable text styling for the GUI elements: it holds font, colour, alignment, size,
 * wrapping, clipping and the text itself, and builds a new GUIStyle from them on each
 * GetGUIStyleSetup call. Font size can be scaled to the screen height against a 1024-pixel
 * reference. GetRelativeTextRect sizes a text rect from screen percentages.
 */
using System;
using UnityEngine;

[Serializable]
public sealed class TextSetup
{
    /// <summary>
    /// Private and without SerializeField, so it is not serialized and stays null until SetTextId
    /// is called.
    /// </summary>
    private string m_localizationId;
    [SerializeField]
    private TextAnchor m_alignment;
    [SerializeField]
    private Font m_font;
    [SerializeField]
    private Color m_color;
    [SerializeField]
    private FontStyle m_fontStyle;
    [SerializeField]
    private int m_fontSize;
    [SerializeField]
    private int m_fixedWidth;
    [SerializeField]
    private int m_fixedHeight;
    [SerializeField]
    private bool m_wordWrap;
    [SerializeField]
    private TextClipping m_clipping;

    [SerializeField]
    private string m_text;

    /// <summary>
    /// Width and height as percentages of the screen, used by GetRelativeTextRect; zero by default.
    /// </summary>
    [SerializeField]
    private Vector2 m_relativeTextParam = Vector2.zero;

    private static readonly float standardScreenHeight = 1024.0f;


    /// <summary>
    /// Returns a fresh style each time, so changes made to the returned style do not reach these
    /// fields.
    /// </summary>
    public GUIStyle GetGUIStyleSetup()
    {
        var guiStyle = new GUIStyle()
        {
            alignment = m_alignment,                        // text position
            font = m_font,                                  // font setup
            normal = { textColor = m_color },               // font color
            fontStyle = m_fontStyle,                        // font's style        
            fontSize = m_fontSize,                          // font size
            fixedHeight = m_fixedHeight,                    // text fiexd height
            fixedWidth = m_fixedWidth,                      // text fiexd width
            wordWrap = m_wordWrap,                          // set word wrap
            clipping = m_clipping                           // clipping state
        };

        return guiStyle;
    }

    /// <summary>
    /// Function used for font's size recalculate
    /// for fully support the perepheria 
    /// </summary>
    public void RecalcFontRelativeScreenHeightfo()
    {
        // Scales the stored size by screen height over 1024 and truncates: 20 becomes 15 at 768
        // pixels and 30 at 1536. Each call scales the already stored value again, so two calls
        // compound.
        float heightCoefInPixels = Screen.height / standardScreenHeight;
        m_fontSize = (int)(m_fontSize * heightCoefInPixels);
    }

    public string GetText()
    {
        return m_text;
    }

    public Color GetTextColor()
    {
        return m_color;
    }

    public string GetTextId()
    {
        return m_localizationId;
    }

    public TextClipping GetTextClipping()
    {
        return m_clipping;
    }

    public void SetTextId(string id)
    {
        m_localizationId = id;
    }

    public void SetText(string text)
    {
        m_text = text;
    }

    public void SetAlignment(TextAnchor alignment)
    {
        m_alignment = alignment;
    }

    public void SetFont(Font font)
    {
        m_font = font;
    }

    public void SetTextColor(Color color)
    {
        m_color = color;
    }

    public void SetFontStyle(FontStyle fontStyle)
    {
        m_fontStyle = fontStyle;
    }

    public void SetFontSize(int size)
    {
        m_fontSize = size;
    }

    public void SetWordWrap(bool wordWrap)
    {
        m_wordWrap = wordWrap;
    }

    public void SetTextClipping(TextClipping clipping)
    {
        m_clipping = clipping;
    }

    /// <summary>
    /// Параметр нужен для того, чтобы фонт не выходил за пределы текущего элемента
    /// Данные передаются в процентах
    /// </summary>
    public Rect GetRelativeTextRect(Rect rect)
    {
        // Keeps rect's position but takes the size from screen percentages rather than from rect:
        // (50, 10) on 1920 x 1080 gives 960 x 108.
        var relativeRect =
            new Rect(rect.x, rect.y,
                     m_relativeTextParam.x / 100.0f *  Screen.width,
                     m_relativeTextParam.y / 100.0f * Screen.height); 

        return relativeRect;
    }
}
