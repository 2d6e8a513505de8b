/*
 * A tutorial step that finishes when the player uses the triumph action. This can be a touch that
 * begins inside the controller's triumph rectangle or a new gamepad triumph press. On completion
 * Tick resets time and the HUD wreath, shows messages and forces the Triumph action on the player
 * controller.
 */
using UnityEngine;

[System.Serializable]
public class TutorialTaskPressGlory : TutorialTask
{
    private CharacterStateControllerPlayer m_controller;
    private bool m_joystickPressed = false;

    public override void Init(TutorialManager.TutorialHands hands, Atlas joystickAtlas, Atlas keyboardAtlas)
    {
        Init(hands, TutorialTask.TaskName.TN_pressGlory, joystickAtlas, keyboardAtlas);
    }

    protected override void Init(TutorialManager.TutorialHands hands, TutorialTask.TaskName name, Atlas joystickAtlas, Atlas keyboardAtlas)
    {
        base.Init(hands, name, joystickAtlas, keyboardAtlas);

        m_action = CharacterStateControllerHuman.Action.Triumph;
        m_animationName = "Hand_glory";
        m_animationLength = m_animation[m_animationName].clip.length;
        m_animationLengthInvert = 1.0f / m_animationLength;

        m_controller = SingletonManual<CharacterManager>.Instance.GetPlayer().GetStateController() as CharacterStateControllerPlayer;
    }

    /// <summary>
    /// LeftDownTriumph and RightUpTriumph are fractions of the screen. For example, x bounds of 0.8
    /// and 0.95 on a 1000-pixel width accept x strictly between 800 and 950, with the edges
    /// excluded.
    /// </summary>
    private bool IsTriumphPressed(Vector2 pos)
    {
        if (pos.x > m_resolution.width * m_controller.LeftDownTriumph.x)
        {
            if (pos.x < m_resolution.width * m_controller.RightUpTriumph.x)
            {
                if (pos.y > m_resolution.height * m_controller.LeftDownTriumph.y)
                {
                    if (pos.y < m_resolution.height * m_controller.RightUpTriumph.y)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    protected override bool IsDone()
    {
        foreach (Touch touch in Input.touches)
        {
            if (touch.phase == TouchPhase.Began)
            {
                if (IsTriumphPressed(touch.position))
                {
                    return true;
                }
            }
        }
        // Only a rising edge counts, so a press still held from when SetActive sampled it is
        // ignored.
        if (!m_joystickPressed && IsJoystickGloryPressed())
        {
            return true;
        }
        m_joystickPressed = IsJoystickGloryPressed();
        return false;
    }

    public override void Tick()
    {
        base.Tick();

        if (m_active)
        {
            if (IsDone() || m_forceDone)
            {
                m_active = false;
                m_done = true;

                StopDisableAnimation();

                SingletonManual<SlowmotionManager>.Instance.Reset();
                SingletonManual<HudManager>.Instance.m_wreath.Reset();
                SingletonGameObject<MessageManager>.Instance.SetActive(true);
                m_controller.SetForceState(m_action, true);
            }
        }
    }

    private bool IsJoystickGloryPressed()
    {
        return m_controller.IsGamepadTriumphPressedRaw();
    }

    public override void SetActive(CursorController.InputType lastInputType)
    {
        base.SetActive(lastInputType);

        // Time is slowed to zero while the hint shows; Tick resets it on completion.
        SingletonManual<SlowmotionManager>.Instance.SetTimeScale(0.0f, 0.5f);

        m_joystickPressed = IsJoystickGloryPressed();
    }
};
