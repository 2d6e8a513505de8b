/*
 * Each frame Update passes Time.deltaTime to Tick, which polls the six UI buttons, both sticks and
 * the trigger axis and turns them into events. Buttons fire down and up on edges of their gamepad
 * axis or on the matching key. Sticks and the trigger go through IsRepeatDue, which keeps the last
 * direction and a repeat timer per axis name. The left stick also takes the arrow keys. Keyboard
 * or gamepad use sets IsKeyboardJoystickAvailable, whose changes are announced, and gamepad use
 * also tells the cursor controller when one exists.
 */
using System;
using System.Collections.Generic;
using SM_Core;
using UnityEngine;

/// <summary>
/// Reads the gamepad (and the keyboard standing in for it) each frame and raises button and axis
/// events by the UI input names. An axis event fires when its direction changes, and again every
/// m_repeatTime while it is held.
/// </summary>
public class JoystickInputController : SingletonGameObject<JoystickInputController>
{
    /// <summary>
    /// A UI button: the gamepad gives it as an input axis of the same name, the keyboard as a key.
    /// </summary>
    private class ButtonBinding
    {
        public string m_name;
        public KeyCode m_keyboardKey;
        /// <summary>
        /// Whether the button's axis read as nonzero on the last tick; comparing against it turns a
        /// held axis into one down event and one up event.
        /// </summary>
        public bool m_axisDown;

        public ButtonBinding(string name, KeyCode keyboardKey)
        {
            m_name = name;
            m_keyboardKey = keyboardKey;
        }
    }

    public event Action<string> EventButtonDown;
    public event Action<string> EventButtonUp;
    public event Action<string, string, Vector3i> EventJoystickMoved;
    public event Action<string, Vector3i> EventTriggerMoved;
    public event Action<bool> EventKeyboardJoystickAvailableChanged;

    [SerializeField]
    private float m_repeatTime = 0.3f;

    /// <summary>
    /// Each pair is (X axis, Y axis); the X name also keys the stick's entry in the direction and
    /// timer maps.
    /// </summary>
    private static readonly string[][] sm_sticks =
    {
        new string[] { "UILeftStickAxisX", "UILeftStickAxisY" },
        new string[] { "UIRightStickAxisX", "UIRightStickAxisY" },
    };
    private const string sm_triggersAxis = "UITriggers";

    private readonly List<ButtonBinding> m_buttons = new List<ButtonBinding>
    {
        new ButtonBinding("UIButtonA", KeyCode.Return),
        new ButtonBinding("UIButtonB", KeyCode.Escape),
        new ButtonBinding("UIButtonLB", KeyCode.Q),
        new ButtonBinding("UIButtonRB", KeyCode.E),
        new ButtonBinding("UIButtonBack", KeyCode.Tab),
        new ButtonBinding("UIButtonStart", KeyCode.Space),
    };

    /// <summary>
    /// Keyed by axis name: the last direction reported for each stick or trigger, and the time left
    /// before a held direction fires again.
    /// </summary>
    private readonly Dictionary<string, Vector3i> m_lastDirections = new Dictionary<string, Vector3i>();
    private readonly Dictionary<string, float> m_repeatTimers = new Dictionary<string, float>();

    private bool m_isKeyboardJoystickAvailable = false;
    private bool m_isAvailableForChanging = true;
    private bool m_isVibrationEnabled = true;
    private bool m_isVibrateInited = false;

    /// <summary>
    /// True while the keyboard or a gamepad drives the UI selection.
    /// </summary>
    public bool IsKeyboardJoystickAvailable
    {
        get { return m_isKeyboardJoystickAvailable; }
        set
        {
            if (m_isKeyboardJoystickAvailable != value)
            {
                m_isKeyboardJoystickAvailable = value;
                EventKeyboardJoystickAvailableChanged.SafeInvoke(value);
            }
        }
    }

    /// <summary>
    /// False while an overlay holds the input, so the selection must not move.
    /// </summary>
    public bool IsAvailableForChanging
    {
        get { return m_isAvailableForChanging; }
        set { m_isAvailableForChanging = value; }
    }

    public void InitVibrate()
    {
        m_isVibrateInited = true;
    }

    public void DeInitVibrate()
    {
        m_isVibrateInited = false;
    }

    public void SetVibrationEnabled(bool enabled)
    {
        m_isVibrationEnabled = enabled;
    }

    public void Update()
    {
        Tick(Time.deltaTime);
    }

    public void Tick(float delta)
    {
        foreach (ButtonBinding button in m_buttons)
        {
            // A gamepad press shows as a nonzero axis; a down or up edge is found against the
            // state kept from the previous tick.
            bool axisDown = InputUtils.GetAxisRawInt(button.m_name) != 0;
            bool joystickDown = axisDown && !button.m_axisDown;
            bool joystickUp = !axisDown && button.m_axisDown;
            button.m_axisDown = axisDown;
            if (joystickDown || Input.GetKeyDown(button.m_keyboardKey))
            {
                // joystickDown is false for a key-only press, so the cursor hears only of gamepad
                // presses.
                OnUsed(joystickDown);
                PressButton(button.m_name);
            }
            if (joystickUp || Input.GetKeyUp(button.m_keyboardKey))
            {
                ReleaseButton(button.m_name);
            }
        }
        foreach (string[] stick in sm_sticks)
        {
            // The Y axis is negated so that up reads as -1, the same as the Up arrow below.
            Vector3i dir = new Vector3i(InputUtils.GetAxisRawInt(stick[0]), -InputUtils.GetAxisRawInt(stick[1]), 0);
            if (stick[0] == "UILeftStickAxisX")
            {
                dir = AddKeyboardArrows(dir);
            }
            MoveStick(stick[0], stick[1], dir, delta);
        }
        // The trigger value travels in Z, leaving X and Y zero.
        MoveTrigger(sm_triggersAxis, new Vector3i(0, 0, InputUtils.GetAxisRawInt(sm_triggersAxis)), delta);
    }

    private Vector3i AddKeyboardArrows(Vector3i dir)
    {
        int x = dir.X;
        int y = dir.Y;
        // Arrow keys override the stick per axis, and the later check wins when both of a pair are
        // held: Left and Right together give x = 1.
        if (Input.GetKey(KeyCode.LeftArrow)) x = -1;
        if (Input.GetKey(KeyCode.RightArrow)) x = 1;
        if (Input.GetKey(KeyCode.UpArrow)) y = -1;
        if (Input.GetKey(KeyCode.DownArrow)) y = 1;
        // Only an arrow that changes the stick's value counts as keyboard use; holding Left while
        // the stick already reads -1 does not.
        if (x != dir.X || y != dir.Y)
        {
            OnUsed(false);
        }
        return new Vector3i(x, y, 0);
    }

    private void OnUsed(bool gamepad)
    {
        IsKeyboardJoystickAvailable = true;
        if (gamepad)
        {
            CursorController cursor = SingletonGameObject<CursorController>.TryInstance;
            if (cursor != null)
            {
                cursor.OnGamepadUsed();
            }
        }
    }

    public void PressButton(string name)
    {
        EventButtonDown.SafeInvoke(name);
    }

    public void ReleaseButton(string name)
    {
        EventButtonUp.SafeInvoke(name);
    }

    /// <summary>
    /// Fires EventJoystickMoved when the direction changes, and every m_repeatTime while a
    /// direction other than zero is held.
    /// </summary>
    public void MoveStick(string axisX, string axisY, Vector3i dir, float delta)
    {
        if (IsRepeatDue(axisX, dir, delta))
        {
            if (dir.X != 0 || dir.Y != 0)
            {
                // Any nonzero direction counts as gamepad use here, also one that came from the
                // arrow keys.
                OnUsed(true);
            }
            EventJoystickMoved.SafeInvoke(axisX, axisY, dir);
        }
    }

    public void MoveTrigger(string axis, Vector3i dir, float delta)
    {
        if (IsRepeatDue(axis, dir, delta))
        {
            EventTriggerMoved.SafeInvoke(axis, dir);
        }
    }

    private bool IsRepeatDue(string axis, Vector3i dir, float delta)
    {
        Vector3i last;
        bool known = m_lastDirections.TryGetValue(axis, out last);
        bool isZero = dir.X == 0 && dir.Y == 0 && dir.Z == 0;
        if (!known || last.X != dir.X || last.Y != dir.Y || last.Z != dir.Z)
        {
            m_lastDirections[axis] = dir;
            m_repeatTimers[axis] = m_repeatTime;
            // A change fires, including a return to zero, which lets listeners see the release; a
            // zero seen for the first time stays silent.
            return known || !isZero;
        }
        if (isZero)
        {
            return false;
        }
        // A held direction counts down from m_repeatTime: with 0.3 and frames of 0.2, the timer
        // goes 0.1 then below zero, so the repeat fires on the second held frame and the timer
        // restarts at 0.3.
        float timer = m_repeatTimers[axis] - delta;
        if (timer <= 0)
        {
            m_repeatTimers[axis] = m_repeatTime;
            return true;
        }
        m_repeatTimers[axis] = timer;
        return false;
    }
}
