using System;
using UnityEngine;

/// <summary>
/// A one-line text field. A click inside it takes the focus; while focused it edits its text, up
/// to m_maxLength characters, drawing stars instead of the text for passwords.
/// </summary>
[Serializable]
public class HUDEdit
{
    [SerializeField]
    private HUDLabel m_label = new HUDLabel();
    [SerializeField]
    private int m_maxLength = 32;
    [SerializeField]
    private bool m_isPassword = false;
    [SerializeField]
    private char m_maskChar = '*';
    [SerializeField]
    private float m_cursorBlinkTime = 0.5f;

    private string m_text = string.Empty;
    private bool m_isFocused = false;
    private float m_blinkTime = 0.0f;
    private bool m_cursorVisible = false;

    public void Init()
    {
        m_label.Init();
        m_label.CalcFixedFont("8");
        m_blinkTime = 0.0f;
    }

    public string GetText()
    {
        return m_text;
    }

    /// <summary>
    /// Cut to the longest text the field takes.
    /// </summary>
    public void SetText(string text)
    {
        if (text == null)
        {
            text = string.Empty;
        }
        if (m_maxLength > 0 && text.Length > m_maxLength)
        {
            text = text.Substring(0, m_maxLength);
        }
        m_text = text;
    }

    public void Clear()
    {
        m_text = string.Empty;
    }

    public bool IsFocused()
    {
        return m_isFocused;
    }

    public void SetFocus(bool focus)
    {
        CursorController cursor = SingletonGameObject<CursorController>.TryInstance;
        if (cursor != null && focus != m_isFocused)
        {
            cursor.SetControlFocused(focus);
        }
        m_isFocused = focus;
        m_blinkTime = 0.0f;
        m_cursorVisible = focus;
    }

    public Rect GetRect()
    {
        return m_label.GetRect();
    }

    /// <summary>
    /// The text as drawn: stars for a password, with the blinking cursor while focused.
    /// </summary>
    public string GetDisplayText()
    {
        string text = m_isPassword ? new string(m_maskChar, m_text.Length) : m_text;
        if (m_isFocused && m_cursorVisible)
        {
            text += "|";
        }
        return text;
    }

    public void Tick()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Vector2 pos = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
            if (m_label.GetRect().Contains(pos))
            {
                SetFocus(true);
            }
        }
        if (!m_isFocused)
        {
            return;
        }
        m_blinkTime += Time.deltaTime;
        if (m_blinkTime >= m_cursorBlinkTime)
        {
            m_blinkTime -= m_cursorBlinkTime;
            m_cursorVisible = !m_cursorVisible;
        }
        if (Input.GetKeyDown(KeyCode.Backspace) && m_text.Length > 0)
        {
            m_text = m_text.Substring(0, m_text.Length - 1);
        }
    }

    public void Draw()
    {
        if (m_isFocused)
        {
            string edited = GUI.TextField(m_label.GetRect(), m_text, m_maxLength, m_label.GetGuiStyle());
            if (edited != m_text)
            {
                SetText(edited);
            }
        }
        m_label.Draw(GetDisplayText(), false);
    }
}
