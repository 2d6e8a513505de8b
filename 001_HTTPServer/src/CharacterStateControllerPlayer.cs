using System;
using UnityEngine;

/// <summary>
/// The player's state controller: each tick it turns touches, the gamepad and the keyboard axes
/// into the character's actions. On the screen the move pad is one half (the left, or the right
/// for the left-handed): sliding on it moves, holding it still blocks. A swipe elsewhere attacks
/// in its direction, a touch held still there charges the held attack, a tap on the triumph area
/// celebrates. On a pad the Lock axis picks the nearest opponent.
/// </summary>
public class CharacterStateControllerPlayer : CharacterStateControllerHuman
{
    /// <summary>
    /// In real-time multiplayer the player's lock goes to the host as a wish.
    /// </summary>
    public event Action<Target> EventMPWantLock;

    // The run button, in fractions of the screen from its bottom-left corner.
    private static Vector2 sm_leftDownRun = new Vector2(0.02f, 0.02f);
    private static Vector2 sm_rightUpRun = new Vector2(0.14f, 0.2f);

    [SerializeField]
    private Vector2 m_leftDownTriumph = new Vector2(0.4f, 0.82f);
    [SerializeField]
    private Vector2 m_rightUpTriumph = new Vector2(0.6f, 1.0f);

    /// <summary>
    /// Width of the move pad as a fraction of the screen width.
    /// </summary>
    [SerializeField]
    private float m_movePadWidth = 0.5f;

    /// <summary>
    /// A slide this long (fraction of the screen height) gives full speed.
    /// </summary>
    [SerializeField]
    private float m_moveRadius = 0.12f;

    /// <summary>
    /// Shorter slides (fraction of the screen width) are no move and no swipe.
    /// </summary>
    [SerializeField]
    private float m_deadZone = 0.02f;

    /// <summary>
    /// Seconds a still touch off the pad takes to become the held attack.
    /// </summary>
    [SerializeField]
    private float m_holdTime = 0.4f;

    private const int sm_noFinger = -1;

    private int m_movePressedId = sm_noFinger;
    private int m_moveSlideId = sm_noFinger;
    private Vector2 m_moveSlideStartPos = Vector2.zero;
    private Vector2 m_moveSlideDeltaPos = Vector2.zero;

    private int m_attackId = sm_noFinger;
    private Vector2 m_attackStartPos = Vector2.zero;
    private float m_attackStartTime;
    private int m_attackHoldId = sm_noFinger;
    private bool m_runPressed;

    private bool m_lockEnable = true;
    private bool m_lockingPad = false;
    private bool m_lockAxisHold = false;

    public Vector2 LeftDownTriumph
    {
        get { return m_leftDownTriumph; }
    }

    public Vector2 RightUpTriumph
    {
        get { return m_rightUpTriumph; }
    }

    public static bool IsRunPosPressed(Vector2 pos)
    {
        return InArea(pos, sm_leftDownRun, sm_rightUpRun);
    }

    public static bool IsJoystickRawUpAttackPressed()
    {
        return InputUtils.GetAxisRawInt("AttackVertical") > 0 && InputUtils.GetAxisRawInt("AttackHorizontal") == 0;
    }

    public static bool IsJoystickRawDownAttackPressed()
    {
        return InputUtils.GetAxisRawInt("AttackVertical") < 0 && InputUtils.GetAxisRawInt("AttackHorizontal") == 0;
    }

    public static bool IsJoystickRawHorizontalAttackPressed()
    {
        return InputUtils.GetAxisRawInt("AttackHorizontal") != 0 && InputUtils.GetAxisRawInt("AttackVertical") == 0;
    }

    public static bool IsJoystickRawDiagonalAttackPressed()
    {
        return InputUtils.GetAxisRawInt("AttackHorizontal") != 0 && InputUtils.GetAxisRawInt("AttackVertical") != 0;
    }

    public bool IsGamepadTriumphPressedRaw()
    {
        return InputUtils.GetAxisRawInt("Triumph") != 0;
    }

    public bool IsMovePressed(Vector2 pos)
    {
        float width = Screen.width * m_movePadWidth;
        if (SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsLeftHanded())
        {
            return pos.x >= Screen.width - width && !IsRunPosPressed(pos);
        }
        return pos.x <= width && !IsRunPosPressed(pos);
    }

    public bool IsInLockPadLogic()
    {
        return m_lockingPad;
    }

    public void SetLockEnable(bool enable)
    {
        m_lockEnable = enable;
        if (!enable)
        {
            m_lockingPad = false;
        }
    }

    /// <summary>
    /// Forgets every finger and the pad lock, so no old gesture carries on.
    /// </summary>
    public void ResetInput()
    {
        m_movePressedId = sm_noFinger;
        m_moveSlideId = sm_noFinger;
        m_moveSlideStartPos = Vector2.zero;
        m_moveSlideDeltaPos = Vector2.zero;
        m_attackId = sm_noFinger;
        m_attackHoldId = sm_noFinger;
        m_runPressed = false;
        m_lockingPad = false;
    }

    public void SetTargetOppAndResetPressed(Target target, bool mpForce)
    {
        SetTargetOpp(target, mpForce);
        ResetInput();
    }

    /// <summary>
    /// Takes over a move gesture another owner (the tutorial) tracked, so it goes on unbroken.
    /// </summary>
    public void SetMove(int movePressedId, int moveSlideId, Vector2 moveSlideStartPos, Vector2 moveSlideDeltaPos)
    {
        m_movePressedId = movePressedId;
        m_moveSlideId = moveSlideId;
        m_moveSlideStartPos = moveSlideStartPos;
        m_moveSlideDeltaPos = moveSlideDeltaPos;
    }

    /// <summary>
    /// The finger keeps the held attack for as long as it stays down.
    /// </summary>
    public void SetAttackHold(int fingerId)
    {
        m_attackHoldId = fingerId;
        if (fingerId != sm_noFinger && fingerId == m_attackId)
        {
            m_attackId = sm_noFinger;
        }
    }

    public void SetLockOpponent(Target target)
    {
        if (target == null || target.GetCharacter() == null)
        {
            return;
        }
        if (SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
        {
            EventMPWantLock.SafeInvoke(target);
            return;
        }
        SingletonManual<LockManager>.Instance.Lock(GetCharacter(), target);
    }

    /// <summary>
    /// Pad lock starts: while it runs the pad's sticks choose, not move the camera.
    /// </summary>
    public void StartLockingPad(bool keepTarget)
    {
        if (!m_lockEnable)
        {
            return;
        }
        m_lockingPad = true;
        if (!keepTarget)
        {
            SetTargetOpp(null, true);
        }
    }

    /// <summary>
    /// Pad lock ends; with select the nearest live opponent becomes the target (and is locked
    /// unless withoutLock). true when one was found.
    /// </summary>
    public bool StopLockingPad(bool select, bool withoutLock)
    {
        if (!m_lockingPad)
        {
            return false;
        }
        m_lockingPad = false;
        if (!select)
        {
            return false;
        }

        Character nearest = FindNearestOpponent();
        if (nearest == null)
        {
            return false;
        }
        Target target = new Target(nearest);
        SetTargetOpp(target, true);
        if (!withoutLock)
        {
            SetLockOpponent(target);
        }
        return true;
    }

    public override void Tick()
    {
        base.Tick();

        CharacterHuman character = GetCharacter();
        if (character == null || !character.IsEnabled() || character.GetHealth().IsDead())
        {
            return;
        }

        ReadTouches();
        ReadAxes();
    }

    private void ReadTouches()
    {
        bool moveDown = false;
        bool attackDown = false;
        bool holdDown = false;
        bool runDown = false;

        foreach (Touch touch in Input.touches)
        {
            bool ended = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;

            if (touch.phase == TouchPhase.Began)
            {
                if (IsRunPosPressed(touch.position))
                {
                    runDown = true;
                    continue;
                }
                if (InArea(touch.position, m_leftDownTriumph, m_rightUpTriumph))
                {
                    SetState(Action.Triumph, true);
                    continue;
                }
                if (m_movePressedId == sm_noFinger && IsMovePressed(touch.position))
                {
                    m_movePressedId = touch.fingerId;
                    m_moveSlideId = touch.fingerId;
                    m_moveSlideStartPos = touch.position;
                    m_moveSlideDeltaPos = Vector2.zero;
                }
                else if (m_attackId == sm_noFinger)
                {
                    m_attackId = touch.fingerId;
                    m_attackStartPos = touch.position;
                    m_attackStartTime = Time.time;
                }
            }

            if (IsRunPosPressed(touch.position) && !ended)
            {
                runDown = true;
            }

            if (touch.fingerId == m_moveSlideId)
            {
                if (ended)
                {
                    m_movePressedId = sm_noFinger;
                    m_moveSlideId = sm_noFinger;
                    m_moveSlideDeltaPos = Vector2.zero;
                }
                else
                {
                    m_moveSlideDeltaPos = touch.position - m_moveSlideStartPos;
                    moveDown = true;
                }
            }
            else if (touch.fingerId == m_attackHoldId)
            {
                if (ended)
                {
                    m_attackHoldId = sm_noFinger;
                }
                else
                {
                    holdDown = true;
                }
            }
            else if (touch.fingerId == m_attackId)
            {
                attackDown = ReadAttackTouch(touch, ended);
            }
        }

        m_runPressed = runDown;

        if (moveDown)
        {
            ApplyMoveSlide();
        }
        if (holdDown)
        {
            SetState(Action.AttackHold, true);
        }
        if (!attackDown && !holdDown && m_attackId == sm_noFinger && m_attackHoldId == sm_noFinger)
        {
            SetState(Action.AttackHold, false);
        }
    }

    /// <summary>
    /// A swipe past the dead zone attacks once in its direction; a still touch held long enough
    /// becomes the held attack. true while the finger is still tracked.
    /// </summary>
    private bool ReadAttackTouch(Touch touch, bool ended)
    {
        Vector2 delta = touch.position - m_attackStartPos;
        if (delta.magnitude >= m_deadZone * Screen.width)
        {
            SetState(SwipeAction(delta), true);
            m_attackId = sm_noFinger;
            return false;
        }
        if (ended)
        {
            m_attackId = sm_noFinger;
            return false;
        }
        if (Time.time - m_attackStartTime >= m_holdTime)
        {
            SetAttackHold(touch.fingerId);
            SetState(Action.AttackHold, true);
        }
        return true;
    }

    /// <summary>
    /// Still on the pad blocks; a slide moves, at full speed past the move radius or with run.
    /// </summary>
    private void ApplyMoveSlide()
    {
        float radius = m_moveRadius * Screen.height;
        if (m_moveSlideDeltaPos.magnitude < m_deadZone * Screen.width)
        {
            SetState(Action.Block, true);
            return;
        }

        Vector2 move = m_moveSlideDeltaPos / radius;
        if (m_runPressed || move.magnitude > 1.0f)
        {
            move.Normalize();
        }
        SetState(Action.MoveX, move.x);
        SetState(Action.MoveY, move.y);
    }

    private void ReadAxes()
    {
        float moveX = Input.GetAxis("Horizontal");
        float moveY = Input.GetAxis("Vertical");
        if (Mathf.Abs(moveX) > InputUtils.AxisSensitivity || Mathf.Abs(moveY) > InputUtils.AxisSensitivity)
        {
            SetState(Action.MoveX, moveX);
            SetState(Action.MoveY, moveY);
        }

        if (InputUtils.GetAxisRawInt("Block") != 0)
        {
            SetState(Action.Block, true);
        }
        if (IsGamepadTriumphPressedRaw())
        {
            SetState(Action.Triumph, true);
        }

        int attackX = InputUtils.GetAxisRawInt("AttackHorizontal");
        int attackY = InputUtils.GetAxisRawInt("AttackVertical");
        if (attackX != 0 || attackY != 0)
        {
            SetState(SwipeAction(new Vector2(attackX, attackY)), true);
        }

        // The Lock axis: pressed starts the pad lock, released picks and locks.
        bool lockHold = InputUtils.GetAxisRawInt("Lock") != 0;
        if (lockHold && !m_lockAxisHold)
        {
            StartLockingPad(false);
        }
        else if (!lockHold && m_lockAxisHold)
        {
            StopLockingPad(true, false);
        }
        m_lockAxisHold = lockHold;
    }

    /// <summary>
    /// The attack of a swipe by its direction, in eight sectors of 45 degrees around up.
    /// </summary>
    private static Action SwipeAction(Vector2 delta)
    {
        float angle = (float)System.Math.Atan2(delta.x, delta.y) * Mathf.Rad2Deg;
        if (angle < 0.0f)
        {
            angle += 360.0f;
        }
        int sector = Mathf.RoundToInt(angle / 45.0f) % 8;
        switch (sector)
        {
            case 0: return Action.AttackU;
            case 1: return Action.AttackUR;
            case 2: return Action.AttackR;
            case 3: return Action.AttackDR;
            case 4: return Action.AttackD;
            case 5: return Action.AttackDL;
            case 6: return Action.AttackL;
            default: return Action.AttackUL;
        }
    }

    private Character FindNearestOpponent()
    {
        Character player = GetCharacter();
        Character nearest = null;
        float bestSqr = float.MaxValue;
        foreach (Character character in SingletonManual<CharacterManager>.Instance.GetCharacters())
        {
            if (character == player || character.GetHealth().IsDead())
            {
                continue;
            }
            float sqr = (character.GetPosition() - player.GetPosition()).sqrMagnitude;
            if (sqr < bestSqr)
            {
                bestSqr = sqr;
                nearest = character;
            }
        }
        return nearest;
    }

    private static bool InArea(Vector2 pos, Vector2 leftDown, Vector2 rightUp)
    {
        return pos.x > Screen.width * leftDown.x && pos.x < Screen.width * rightUp.x &&
               pos.y > Screen.height * leftDown.y && pos.y < Screen.height * rightUp.y;
    }
}
