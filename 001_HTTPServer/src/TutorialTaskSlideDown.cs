/*
 * A tutorial step that finishes on a swipe whose Angle lies at or beyond ±157.5 degrees, or on a
 * new joystick down-attack press. It has no hand animation. IsDone sets m_done itself when it
 * succeeds, and it uses inherited swipe state such as m_magnitude, m_deltaPosition and
 * m_offsetSlide.
 */
using UnityEngine;

[System.Serializable]
public class TutorialTaskSlideDown : TutorialTask
{
    private bool m_isJoystickBePressed;

    public override void Init(TutorialManager.TutorialHands hands, Atlas joystickAtlas, Atlas keyboardAtlas)
    {
        Init(hands, TutorialTask.TaskName.TN_down, joystickAtlas, keyboardAtlas);
    }

    protected override void Init(TutorialManager.TutorialHands hands, TutorialTask.TaskName name, Atlas joystickAtlas, Atlas keyboardAtlas)
    {
        base.Init(hands, name, joystickAtlas, keyboardAtlas);

        m_animationName = "";
    }

    protected override bool IsDone()
    {
        foreach (Touch finger in Input.touches)
        {
            if (finger.phase == TouchPhase.Began)
            {
                continue;
            }
            else if (finger.phase == TouchPhase.Moved)
            {
                // While the per-frame movement keeps growing, only the largest delta is kept. Once
                // it stops growing, the kept delta is judged.
                if (Helper.deltaPosition(finger).magnitude > m_magnitude)
                {
                    m_magnitude = Helper.deltaPosition(finger).magnitude;
                    m_deltaPosition = Helper.deltaPosition(finger);
                }
                else
                {
                    float angle = Angle(m_deltaPosition);
                    // A kept delta longer than m_attackDelta of the width but outside the ±157.5
                    // degree band marks the swipe as wrong.
                    if (m_deltaPosition.magnitude / m_resolution.width > m_attackDelta)
                    {
                        if (!(angle >= 157.5f))
                        {
                            if (!(angle <= -157.5f))
                            {
                                m_errorInput = true;
                            }
                        }
                    }

                    if (angle >= 157.5f || angle <= -157.5f)
                    {
                        // A delta inside the band adds the peak magnitude. Success needs a quarter
                        // of the screen height, for example 480 on a 1920-pixel-high screen, with
                        // no error flagged.
                        m_offsetSlide += m_magnitude;
                        if (m_offsetSlide >= 1f / 4f * m_resolution.height)
                        {
                            if (!m_errorInput)
                            {
                                m_done = true;
                                return true;
                            }
                        }
                    }
                    // Resets the peak to the current delta, so the next growth phase starts from
                    // here.
                    m_magnitude = Helper.deltaPosition(finger).magnitude;
                }
            }
            else if (finger.phase == TouchPhase.Ended || finger.phase == TouchPhase.Canceled)
            {
                // On release, one long enough delta inside the band succeeds without the
                // accumulated distance. Otherwise all swipe state is cleared for the next try.
                if (m_deltaPosition.magnitude / m_resolution.width > m_attackDelta)
                {
                    float angle = Angle(m_deltaPosition);
                    if (angle >= 157.5f || angle <= -157.5f)
                    {
                        m_done = true;
                        return true;
                    }
                }
                m_mousePosition = Vector3.zero;
                m_deltaPosition = Vector2.zero;
                m_magnitude = 0f;
                m_offsetSlide = 0f;
                m_errorInput = false;
            }
        }

        // Only a rising edge counts, and SetActive samples the stick so a stick held at activation
        // is ignored.
        if (!m_isJoystickBePressed && CharacterStateControllerPlayer.IsJoystickRawDownAttackPressed())
        {
            m_errorInput = false;
            m_done = true;
            return true;
        }
        m_isJoystickBePressed = CharacterStateControllerPlayer.IsJoystickRawDownAttackPressed();
        return false;
    }

    public override void SetActive(CursorController.InputType lastInputType)
    {
        base.SetActive(lastInputType);
        m_isJoystickBePressed = CharacterStateControllerPlayer.IsJoystickRawDownAttackPressed();
    }
};
