using System;
using UnityEngine;

/// <summary>
/// A one-line text field. A click inside it takes the focus; while focused the keys typed edit its
/// text, up to m_maxLength characters; a password shows stars instead of its text.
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
    }

    /// <summary>
    /// A key typed into the focused field: Backspace deletes, letters, digits and signs are
    /// added (upper case and the shifted digit signs with shift). Other keys are not taken.
    /// </summary>
    public bool TypeKey(KeyCode key, bool shift)
    {
        if (!m_isFocused)
        {
            return false;
        }
        if (key == KeyCode.Backspace)
        {
            if (m_text.Length > 0)
            {
                m_text = m_text.Substring(0, m_text.Length - 1);
            }
            return true;
        }
        char c = KeyToChar(key, shift);
        if (c == '\0')
        {
            return false;
        }
        SetText(m_text + c);
        return true;
    }

    private static readonly string sm_shiftedDigits = ")!@#$%^&*(";

    public static char KeyToChar(KeyCode key, bool shift)
    {
        int code = (int)key;
        if (key >= KeyCode.A && key <= KeyCode.Z)
        {
            return shift ? char.ToUpper((char)code) : (char)code;
        }
        if (key >= KeyCode.Alpha0 && key <= KeyCode.Alpha9)
        {
            return shift ? sm_shiftedDigits[code - (int)KeyCode.Alpha0] : (char)code;
        }
        switch (key)
        {
            case KeyCode.Space:
            case KeyCode.Comma:
            case KeyCode.Period:
            case KeyCode.Slash:
                return (char)code;
            case KeyCode.Minus:
                return shift ? '_' : '-';
            default:
                return '\0';
        }
    }

    public void Draw()
    {
        Event e = Event.current;
        if (m_isFocused && e != null && e.type == EventType.KeyDown)
        {
            bool shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
            if (TypeKey(e.keyCode, shift))
            {
                e.Use();
            }
        }
        m_label.Draw(GetDisplayText(), false);
    }
}
