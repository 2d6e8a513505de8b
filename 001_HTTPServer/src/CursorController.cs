using System;
using UnityEngine;

/// <summary>
/// Follows which input the player used last (touch, mouse and keyboard, or gamepad), whether a
/// mouse is there and where the cursor is, and raises an event on each change.
/// </summary>
public class CursorController : SingletonGameObject<CursorController>
{
    public enum InputType
    {
        Touch,
        MouseKeyboard,
        Gamepad,
    }

    public event Action<InputType> EventLastInputChanged;
    public event Action<bool> EventMousePresentChanged;
    public event Action<Vector3> EventPositionChanged;

    private InputType m_lastInputType = InputType.Touch;
    private bool m_isMousePresent = false;
    private bool m_isGamepadPresent = false;
    private Vector3 m_lastMousePosition;
    private bool m_isNeedShowCursor = true;
    private bool m_isNeedCursorReact = true;
    private int m_focusedControls = 0;

    public InputType LastInputType
    {
        get { return m_lastInputType; }
    }

    public bool IsNeedShowCursor
    {
        get { return m_isNeedShowCursor; }
        set { m_isNeedShowCursor = value; }
    }

    /// <summary>
    /// False while the cursor must not act on the GUI.
    /// </summary>
    public bool IsNeedCursorReact
    {
        get { return m_isNeedCursorReact; }
        set { m_isNeedCursorReact = value; }
    }

    /// <summary>
    /// True while a text field holds the keyboard.
    /// </summary>
    public bool IsSomeControlFocused
    {
        get { return m_focusedControls > 0; }
    }

    protected override void Init()
    {
        base.Init();
        m_lastMousePosition = Input.mousePosition;
    }

    public void SetControlFocused(bool focused)
    {
        m_focusedControls = Mathf.Max(0, m_focusedControls + (focused ? 1 : -1));
    }

    public bool IsMousePresent()
    {
        return m_isMousePresent;
    }

    public bool IsGamepadPresent()
    {
        return m_isGamepadPresent;
    }

    /// <summary>
    /// The keyboard works as a gamepad where the joystick controller allows it.
    /// </summary>
    public bool IsKeyboardGamepadPresent()
    {
        JoystickInputController joystick = SingletonGameObject<JoystickInputController>.TryInstance;
        return joystick != null && joystick.IsKeyboardJoystickAvailable;
    }

    public void OnGamepadUsed()
    {
        m_isGamepadPresent = true;
        SetLastInputType(InputType.Gamepad);
    }

    public void Update()
    {
        Tick();
    }

    /// <summary>
    /// A touch makes touch the last input; a mouse move, a click or a key makes it mouse and
    /// keyboard.
    /// </summary>
    public void Tick()
    {
        if (Input.touches.Length > 0)
        {
            SetMousePresent(false);
            SetLastInputType(InputType.Touch);
            return;
        }
        Vector3 mousePosition = Input.mousePosition;
        bool moved = mousePosition != m_lastMousePosition;
        bool clicked = Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1);
        if (moved || clicked)
        {
            SetMousePresent(true);
            SetLastInputType(InputType.MouseKeyboard);
        }
        if (moved)
        {
            m_lastMousePosition = mousePosition;
            EventPositionChanged.SafeInvoke(mousePosition);
        }
    }

    private void SetMousePresent(bool present)
    {
        if (m_isMousePresent != present)
        {
            m_isMousePresent = present;
            EventMousePresentChanged.SafeInvoke(present);
        }
    }

    private void SetLastInputType(InputType inputType)
    {
        if (m_lastInputType != inputType)
        {
            m_lastInputType = inputType;
            EventLastInputChanged.SafeInvoke(inputType);
        }
    }
}
