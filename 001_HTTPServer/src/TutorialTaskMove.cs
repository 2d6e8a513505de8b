/*
 * A tutorial step for movement. It finishes when the player holds the on-screen move control with
 * one finger and swipes within the vertical angle bands with another finger far enough, or when
 * MoveX goes from rest to pressed. IsDone tracks both finger ids across frames. For touch-only
 * input, Tick plays a second hand animation on real time. On completion Tick restores time, shows
 * messages and gives the finger ids and slide data to the player controller's SetMove. Handedness
 * is checked again on each active frame.
 */
using UnityEngine;

[System.Serializable]
public class TutorialTaskMove : TutorialTask
{
    private Animation m_secondAnimation;
    private CharacterStateControllerPlayer m_controller;
    private bool m_movePressed;
    private bool m_moveSlide;
    private Vector2 m_moveSlideStartPos;
    private Vector2 m_moveSlideDeltaPos;
    private Tail2D m_secondTail2D;
    private float m_secondAnimationLength;
    private float m_secondAnimationLengthInvert;
    private float m_secondPlayTime;
    private float m_secondLastTickTime;
    /// <summary>
    /// -1 means no finger is tracked; these ids are passed to SetMove on completion.
    /// </summary>
    private int m_movePressedId = -1;
    private int m_moveSlideId = -1;   
    private string m_secondAnimationName;
    /// <summary>
    /// Minimum swipe step as a fraction of screen width; 0.05 on a 1000-pixel-wide screen is 50
    /// pixels.
    /// </summary>
    private float m_moveDelta = 0.05f;
    private bool m_leftHanded = false;
    private bool m_isJoystickPressed;

    public override void Init(TutorialManager.TutorialHands hands, Atlas joystickAtlas, Atlas keyboardAtlas)
    {
        Init(hands, TutorialTask.TaskName.TN_move, joystickAtlas, keyboardAtlas);
    }

    protected override void Init(TutorialManager.TutorialHands hands, TutorialTask.TaskName name, Atlas joystickAtlas, Atlas keyboardAtlas)
    {
        base.Init(hands, name, joystickAtlas, keyboardAtlas);

        if (SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsLeftHanded())
        {
            m_leftHanded = true;
        }

        SetHandeness();

        m_secondAnimationName = "Hand_right_to_left_to_right";
        m_secondAnimation = hands.m_secondAnimation;
        // The clip must exist in hands.m_secondAnimation. Its inverse length turns elapsed seconds
        // into normalized time in Tick.
        m_secondAnimationLength = m_secondAnimation[m_secondAnimationName].clip.length;
        m_secondAnimationLengthInvert = 1.0f / m_secondAnimationLength;
        m_secondTail2D = hands.m_secondTail2D;

        m_controller = SingletonManual<CharacterManager>.Instance.GetPlayer().GetStateController() as CharacterStateControllerPlayer;
    }

    protected override bool IsDone()
    {
        foreach (Touch finger in Input.touches)
        {
            if (finger.phase == TouchPhase.Began)
            {
                // A new touch on the move control becomes the held finger. Any other new touch
                // becomes the slide finger and resets its start point and delta.
                if (m_controller.IsMovePressed(finger.position))
                {
                    m_movePressed = true;
                    m_movePressedId = finger.fingerId;
                }
                else
                {
                    m_moveSlide = true;
                    m_moveSlideId = finger.fingerId;
                    m_moveSlideStartPos = finger.position;
                    m_moveSlideDeltaPos = Vector3.zero;
                }
            }
            else if (finger.phase == TouchPhase.Ended || finger.phase == TouchPhase.Canceled)
            {
                if (m_movePressed)
                {
                    if (m_movePressedId == finger.fingerId)
                    {
                        m_movePressed = false;
                        m_movePressedId = -1;
                    }
                }

                if (m_moveSlide)
                {
                    if (finger.fingerId == m_moveSlideId)
                    {
                        m_moveSlide = false;
                        m_moveSlideId = -1;
                        m_moveSlideDeltaPos = Vector3.zero;
                    }
                }

                // Any touch that ends clears the error flag, so a swipe in the wrong direction can
                // be retried.
                m_errorInput = false;
            }

            // Slide progress is measured only while both fingers are down, and only for the slide
            // finger.
            if (m_movePressed && m_moveSlide)
            {
                if (m_moveSlideId == finger.fingerId)
                {
                    Vector3 deltaPosition = finger.position - m_moveSlideStartPos;
                    // The start point moves forward once the finger has travelled more than
                    // m_moveDelta of the width. m_moveSlideDeltaPos therefore holds the latest
                    // step, not the whole swipe.
                    if (deltaPosition.magnitude / m_resolution.width > m_moveDelta)
                    {
                        m_moveSlideStartPos = finger.position;
                        m_moveSlideDeltaPos = deltaPosition;
                    }
                    float angle = Angle(m_moveSlideDeltaPos);
                    if (m_moveSlideDeltaPos.magnitude / m_resolution.width > m_moveDelta)
                    {
                        // A step longer than the threshold whose angle lies outside both 45..135
                        // and -135..-45 degrees marks the input as wrong.
                        if (!(angle >= 45f && angle <= 135f))
                        {
                            if (!(angle >= -135f && angle <= -45f))
                            {
                                m_errorInput = true;
                            }
                        }
                    }
                    if (angle >= 45f && angle <= 135f)
                    {
                        // The latest step length is added on every frame, even when the start
                        // point did not move. The step succeeds once the total reaches a quarter
                        // of the width, for example 250 on a 1000-pixel screen, and no error has
                        // been flagged.
                        m_offsetSlide += m_moveSlideDeltaPos.magnitude;
                        if (m_offsetSlide >= 1f / 4f * m_resolution.width && !m_errorInput)
                        {
                            return true;
                        }
                    }
                    else if (angle >= -135 && angle <= -45f)
                    {
                        m_offsetSlide += m_moveSlideDeltaPos.magnitude;
                        if (m_offsetSlide >= 1f / 4f * m_resolution.width && !m_errorInput)
                        {
                            return true;
                        }
                    }
                }
            }
        }

        // Joystick or keyboard path: it succeeds on the frame MoveX changes from zero to non-zero.
        int pressed = InputUtils.GetAxisRawInt(CharacterStateControllerHuman.Action.MoveX.ToString());
        if (!m_isJoystickPressed && pressed != 0)
        {
            return true;
        }
        m_isJoystickPressed = pressed != 0;
        return false;
    }

    public override void Tick()
    {
        base.Tick();

        if (m_active)
        {
            if (!IsJoystickAvailable && !IsKeyboardAvailable)
            {
                // The hint is advanced by real time, so it still animates while the game's time
                // scale is zero. When it reaches the clip length it restarts from zero and clears
                // the trail.
                if (m_secondAnimation.Play(m_secondAnimationName))
                {
                    m_secondAnimation[m_secondAnimationName].normalizedTime = m_secondPlayTime * m_secondAnimationLengthInvert;
                    m_secondPlayTime += (Time.realtimeSinceStartup - m_secondLastTickTime);
                    m_secondLastTickTime = Time.realtimeSinceStartup;
                    if (m_secondPlayTime >= m_secondAnimation[m_secondAnimationName].length)
                    {
                        m_secondPlayTime = 0f;
                        m_secondAnimation[m_secondAnimationName].normalizedTime = m_secondPlayTime * m_secondAnimationLengthInvert;
                        m_secondTail2D.Clear();
                    }
                }
                m_secondAnimation.Sample();
            }

            if (IsDone() || m_forceDone)
            {
                m_active = false;
                m_done = true;

                StopDisableAnimation();

                m_secondAnimation.Stop();
                m_secondAnimation.gameObject.SetActive(false);

                SingletonManual<SlowmotionManager>.Instance.Reset();
                SingletonGameObject<MessageManager>.Instance.SetActive(true);

                // Passes the tracked touches and slide state to the player controller when the
                // step ends.
                m_controller.SetMove(m_movePressedId, m_moveSlideId, m_moveSlideStartPos, m_moveSlideDeltaPos);
            }
            // Swaps the hint clip if the handedness setting changes while the step is active.
            if (m_leftHanded != SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsLeftHanded())
            {
                m_leftHanded = !m_leftHanded;
                SetHandeness();
            }
        }
    }

    public override void SetActive(CursorController.InputType lastInputType)
    {
        base.SetActive(lastInputType);

        // Sets the time scale to zero through the slow-motion manager; Tick resets it on
        // completion.
        SingletonManual<SlowmotionManager>.Instance.SetTimeScale(0.0f, 0.2f);

        // The two-finger hint is shown only when neither joystick nor keyboard is available.
        if (!IsJoystickAvailable && !IsKeyboardAvailable)
        {
            m_secondAnimation.gameObject.SetActive(true);
            m_secondAnimation.Play(m_secondAnimationName);
        }
        m_secondTail2D.Clear();

        m_tail2D.enabled = false;

        m_isJoystickPressed = InputUtils.GetAxisRawInt(CharacterStateControllerHuman.Action.MoveX.ToString()) != 0;
    }

    public void SetHandeness()
    {
        if (m_leftHanded)
        {
            m_animationName = "Hand_block_long_left";
        }
        else
        {
            m_animationName = "Hand_block_long";
        }

        m_animationLength = m_animation[m_animationName].clip.length;
        m_animationLengthInvert = 1.0f / m_animationLength;
    }
};
