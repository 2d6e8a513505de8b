/*
 * Turns events from a JoystickInputController into EventSlideMove steps. StartReaction subscribes
 * to the controller's button, stick and trigger events. GetSide maps each event to -1, +1 or 0,
 * which becomes the held side and steps at once when it is not 0. TickSlide, called by the owner
 * each frame, repeats the held side every m_repeatTime until a release or a neutral event clears
 * it.
 */
using System;
using System.Collections.Generic;
using SM_Core;
using UnityEngine;

/// <summary>
/// Turns two gamepad inputs (a button or an axis each, with the sign that means "move") into
/// slide steps for a scroll list: -1 for the first, +1 for the second. A held input steps again
/// every m_repeatTime.
/// </summary>
[Serializable]
public class JoystickSliderScroll
{
    [SerializeField]
    private float m_repeatTime = 0.25f;

    public event Action<int> EventSlideMove;

    private KeyValuePair<string, int> m_left;
    private KeyValuePair<string, int> m_right;
    private JoystickInputController m_controller;
    private int m_heldSide = 0;
    private float m_repeatTimer = 0.0f;

    public void SetAxisName(KeyValuePair<string, int> leftNameSign, KeyValuePair<string, int> rightNameSign)
    {
        m_left = leftNameSign;
        m_right = rightNameSign;
    }

    public void StartReaction(JoystickInputController controller)
    {
        // Detaching from any earlier controller first keeps the handlers from being added twice; a
        // null controller only detaches.
        StopReaction(m_controller);
        m_controller = controller;
        if (m_controller == null)
        {
            return;
        }
        m_controller.EventButtonDown += OnButtonDown;
        m_controller.EventButtonUp += OnButtonUp;
        m_controller.EventJoystickMoved += OnJoystickMoved;
        m_controller.EventTriggerMoved += OnTriggerMoved;
    }

    public void StopReaction(JoystickInputController controller)
    {
        if (controller == null || controller != m_controller)
        {
            return;
        }
        m_controller.EventButtonDown -= OnButtonDown;
        m_controller.EventButtonUp -= OnButtonUp;
        m_controller.EventJoystickMoved -= OnJoystickMoved;
        m_controller.EventTriggerMoved -= OnTriggerMoved;
        m_controller = null;
        m_heldSide = 0;
    }

    /// <summary>
    /// Which side an input with this name and value means: -1, +1, or 0 for neither.
    /// </summary>
    public int GetSide(string name, int value)
    {
        if (value == 0)
        {
            return 0;
        }
        // The left pair is checked first, so it wins when both pairs name the same input with the
        // same sign; e.g. a left pair ("UIButtonLB", 1) maps a value of 1 on that name to -1.
        if (name == m_left.Key && Math.Sign(value) == Math.Sign(m_left.Value))
        {
            return -1;
        }
        if (name == m_right.Key && Math.Sign(value) == Math.Sign(m_right.Value))
        {
            return 1;
        }
        return 0;
    }

    private void OnButtonDown(string name)
    {
        // Buttons count as value 1, so a button pair needs a positive sign to match.
        Hold(GetSide(name, 1));
    }

    private void OnButtonUp(string name)
    {
        if (GetSide(name, 1) == m_heldSide)
        {
            m_heldSide = 0;
        }
    }

    private void OnJoystickMoved(string axisX, string axisY, Vector3i dir)
    {
        int side = GetSide(axisX, dir.X);
        if (side == 0)
        {
            side = GetSide(axisY, dir.Y);
        }
        // A stick event that maps to neither side, such as the stick returning to zero, sets the
        // held side to 0 and stops the repeat.
        Hold(side);
    }

    private void OnTriggerMoved(string axis, Vector3i dir)
    {
        Hold(GetSide(axis, dir.Z));
    }

    private void Hold(int side)
    {
        m_heldSide = side;
        m_repeatTimer = m_repeatTime;
        if (side != 0)
        {
            EventSlideMove.SafeInvoke(side);
        }
    }

    public void TickSlide(float delta)
    {
        if (m_heldSide == 0)
        {
            return;
        }
        // With m_repeatTime 0.25 and frames of 0.1, the timer goes 0.15, 0.05, then below zero, so
        // the held side steps again on the third tick.
        m_repeatTimer -= delta;
        if (m_repeatTimer <= 0)
        {
            m_repeatTimer = m_repeatTime;
            EventSlideMove.SafeInvoke(m_heldSide);
        }
    }
}
