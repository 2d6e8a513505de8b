/*
 * Ends a multiplayer game for a player who gives no input for a set time, after a visible
 * countdown. StartKicking schedules OnInactive through SceneHelper and subscribes to joystick
 * events. Each joystick event, and each mouse click or touch seen by Tick, schedules OnInactive
 * again, m_inactiveTime from that moment. When OnInactive fires, it shows KickingTimerMessage with
 * m_kickTimer and schedules OnKick once a second until the count reaches zero; then it shows
 * KickedMessage and calls MultiPlayerManager.GameEnd. Cancelling the message or pausing the app
 * resets the count and restarts the wait, and StopKicking removes the subscriptions and cancels
 * both actions.
 */
using SM_Core;
using SM_NetworkCore;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// All state below is driven by StartKicking, StopKicking, Tick, the input handlers and the
/// SceneHelper callbacks; nothing here runs on its own.
/// </summary>
public class KickManager : SingletonGameObject<KickManager>
{
    /// <summary>
    /// m_isStarted is true between StartKicking and StopKicking; m_isInactive is true from
    /// OnInactive until the countdown is cancelled, the app is paused, or kicking stops.
    /// </summary>
    private bool m_isStarted;
    private bool m_isInactive;

    /// <summary>
    /// Both times are in seconds and stay -1 until StartKicking sets them; m_kickTimer holds the
    /// whole seconds still left in the current countdown.
    /// </summary>
    private float m_inactiveTime = -1;
    private float m_kickTime = -1;
    private int m_kickTimer = -1;

    static KickManager()
    {
        // Runs once for the type, before the first instance exists, so the flag is in place
        // whenever the singleton is created.
        sm_dontDestoyOnLoad = true;
    }

    /// <summary>
    /// With the Conditional attribute, calls to Log are dropped at compile time unless
    /// DEBUG_KICK_MANAGER is defined.
    /// </summary>
    [Conditional("DEBUG_KICK_MANAGER")]
    private void Log(string msg)
    {
    }

    public bool IsStarted()
    {
        return m_isStarted;
    }

    public void StartKicking(float inactiveTime, float kickTime)
    {
        m_inactiveTime = inactiveTime;
        m_kickTime = kickTime;
        // The cast drops the fraction, so a kickTime of 10.7 gives a 10-second countdown.
        m_kickTimer = (int)m_kickTime;

        // The inactivity wait starts right away; the input subscriptions below keep scheduling it
        // again.
        SingletonGameObject<SceneHelper>.Instance.ScheduleNotRepeatedAction(OnInactive, m_inactiveTime, SceneHelper.ActionType.Host);
        m_isStarted = true;
        m_isInactive = false;

        SingletonGameObject<JoystickInputController>.Instance.EventKeyboardJoystickAvailableChanged += OnKeyboardJoystickAvailableChanged;
        SingletonGameObject<JoystickInputController>.Instance.EventButtonDown += OnJoystickButtonDown;
        SingletonGameObject<JoystickInputController>.Instance.EventButtonUp += OnJoystickButtonUp;
        SingletonGameObject<JoystickInputController>.Instance.EventJoystickMoved += OnJoystickMoved;
        SingletonGameObject<JoystickInputController>.Instance.EventTriggerMoved += OnTriggerMoved;
    }

    public void StopKicking()
    {
        // Removes the same five handlers StartKicking added, so input no longer touches the
        // schedule.
        SingletonGameObject<JoystickInputController>.Instance.EventTriggerMoved -= OnTriggerMoved;
        SingletonGameObject<JoystickInputController>.Instance.EventJoystickMoved -= OnJoystickMoved;
        SingletonGameObject<JoystickInputController>.Instance.EventButtonUp -= OnJoystickButtonUp;
        SingletonGameObject<JoystickInputController>.Instance.EventButtonDown -= OnJoystickButtonDown;
        SingletonGameObject<JoystickInputController>.Instance.EventKeyboardJoystickAvailableChanged -= OnKeyboardJoystickAvailableChanged;

        // Either action may be pending, depending on whether the countdown has started, so both
        // are cancelled.
        SingletonGameObject<SceneHelper>.Instance.CancelNotRepeatedAction(OnInactive);
        SingletonGameObject<SceneHelper>.Instance.CancelNotRepeatedAction(OnKick);

        m_isStarted = false;
        m_isInactive = false;
    }

    public void Tick()
    {
        // Tick must be called from outside each frame. It does nothing before StartKicking or
        // while the countdown message is up, so mouse and touch input cannot end the countdown
        // there.
        if (!m_isStarted || m_isInactive)
            return;

        if (Input.GetMouseButtonDown(0))
        {
            SomeAction();
        }

        // Stationary and Canceled touches are ignored, so a finger held still does not count as
        // activity.
        foreach (var t in Input.touches)
        {
            if (t.phase == TouchPhase.Began || t.phase == TouchPhase.Ended || t.phase == TouchPhase.Moved)
            {
                SomeAction();
            }
        }
    }

    private void SomeAction()
    {
        // Every input handler funnels into this, which schedules OnInactive again m_inactiveTime
        // seconds ahead.
        SingletonGameObject<SceneHelper>.Instance.ScheduleNotRepeatedAction(OnInactive, m_inactiveTime, SceneHelper.ActionType.Host);
    }

    #region button listener

    private void OnTriggerMoved(string zAxis, Vector3i direction)
    {
        SomeAction();
    }

    private void OnJoystickMoved(string xAxis, string yAxis, Vector3i direction)
    {
        SomeAction();
    }

    private void OnJoystickButtonUp(string buttonName)
    {
        SomeAction();
    }

    private void OnJoystickButtonDown(string buttonName)
    {
        SomeAction();
    }

    private void OnKeyboardJoystickAvailableChanged(bool isAvailable)
    {
        SomeAction();
    }

    #endregion button listener


    protected override void Init()
    {
        base.Init();
    }

    protected override void DeInit()
    {
        base.DeInit();
    }

    /// <summary>
    /// Pausing cancels both pending actions and resets the countdown; on resume, if kicking was
    /// started, the full inactivity wait begins again.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        SingletonGameObject<SceneHelper>.Instance.CancelNotRepeatedAction(OnInactive);
        SingletonGameObject<SceneHelper>.Instance.CancelNotRepeatedAction(OnKick);
        m_isInactive = false;
        m_kickTimer = (int)m_kickTime;

        if (!pause && m_isStarted)
        {
            SingletonGameObject<SceneHelper>.Instance.ScheduleNotRepeatedAction(OnInactive, m_inactiveTime, SceneHelper.ActionType.Host);
        }
    }

    /// <summary>
    /// Callback from the countdown message; only a Canceled result for KickingTimerMessage stops
    /// the countdown and restarts the inactivity wait with a full timer.
    /// </summary>
    private void OnCancelKick(MessageBoardManager.Messages msg, MessageBoardManager.MessageBoardState state)
    {
        if (msg == MessageBoardManager.Messages.KickingTimerMessage &&
            state == MessageBoardManager.MessageBoardState.Canceled)
        {
            SingletonGameObject<SceneHelper>.Instance.CancelNotRepeatedAction(OnKick);
            SingletonGameObject<SceneHelper>.Instance.ScheduleNotRepeatedAction(OnInactive, m_inactiveTime, SceneHelper.ActionType.Host);
            m_kickTimer = (int)m_kickTime;
            m_isInactive = false;
        }
    }

    private void OnInactive()
    {
        m_isInactive = true;
        // Shows the full count first; OnKick then counts down one second at a time.
        SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.KickingTimerMessage, m_kickTimer, 0, OnCancelKick);
        SingletonGameObject<SceneHelper>.Instance.ScheduleNotRepeatedAction(OnKick, 1.0f, SceneHelper.ActionType.Host);
    }

    private void OnKick()
    {
        // With m_kickTime 3, OnInactive shows 3, then OnKick shows 2 and 1, and the third OnKick
        // reaches 0 and ends the game about three seconds after the message appeared.
        m_kickTimer--;
        if (m_kickTimer <= 0)
        {
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.KickedMessage, 0, 0);
            // Neither flag nor the timer is reset here.
            SingletonGameObject<MultiPlayerManager>.Instance.GameEnd();
        }
        else
        {
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.KickingTimerMessage, m_kickTimer, 0, OnCancelKick);
            SingletonGameObject<SceneHelper>.Instance.ScheduleNotRepeatedAction(OnKick, 1.0f, SceneHelper.ActionType.Host);
        }
    }
}
