/*
 * A tutorial step that finishes when the HUD trap tip button is pressed. The press can come from a
 * touch that begins on the button or from IsTrapPressed called with a zero position, which Tick
 * checks on each active frame. On completion it resets time, shows messages and forces
 * PressTrapTipButton on the player's state controller. SetActive forces time to zero and clears
 * the pressed flag. m_forceDone is not checked here.
 */
using UnityEngine;

[System.Serializable]
public class TutorialTaskPressTrap : TutorialTask
{
    private bool m_isTrapPressed;
    private bool m_leftHanded;

    public override void Init(TutorialManager.TutorialHands hands, Atlas joystickAtlas, Atlas keyboardAtlas)
    {
        Init(hands, TutorialTask.TaskName.TN_trap, joystickAtlas, keyboardAtlas);
    }

    protected override void Init(TutorialManager.TutorialHands hands, TutorialTask.TaskName name, Atlas joystickAtlas, Atlas keyboardAtlas)
    {
        base.Init(hands, name, joystickAtlas, keyboardAtlas);

        m_action = CharacterStateControllerHuman.Action.PressTrapTipButton;
        // Init picks the clip directly but leaves m_leftHanded false. For a left-handed profile,
        // the first active Tick therefore sees a mismatch and calls SetHandeness, which picks the
        // same left clip again.
        if (SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsLeftHanded())
        {
            m_animationName = "Hand_trap_button_left";
        }
        else
        {
            m_animationName = "Hand_trap_button";
        }

        m_animationLength = m_animation[m_animationName].clip.length;
        m_animationLengthInvert = 1.0f / m_animationLength;
    }

    protected override bool IsDone()
    {
        return m_isTrapPressed;
    }

    public override void Tick()
    {
        base.Tick();

        if (m_active)
        {
            foreach (Touch touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Began)
                {
                    if (SingletonManual<HudManager>.Instance.m_tipButtons.IsTrapPressed(touch.position))
                    {
                        m_isTrapPressed = true;
                    }
                }
            }

            if (!m_isTrapPressed)
            {
                // Called with Vector2.zero when no touch hit the button; IsTrapPressed decides
                // what that position means.
                m_isTrapPressed = SingletonManual<HudManager>.Instance.m_tipButtons.IsTrapPressed(Vector2.zero);
            }

            if (IsDone())
            {
                m_active = false;
                m_done = true;

                StopDisableAnimation();

                SingletonManual<SlowmotionManager>.Instance.Reset();
                SingletonGameObject<MessageManager>.Instance.SetActive(true);
                SingletonManual<CharacterManager>.Instance.GetPlayer().GetStateController().SetForceState(m_action, true);
            }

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

        SingletonManual<SlowmotionManager>.Instance.ForceSetTimeScale(0.0f);

        // Cleared on every activation so that an earlier press does not end the step at once.
        m_isTrapPressed = false;
    }

    public void SetHandeness()
    {
        if (m_leftHanded)
        {
            m_animationName = "Hand_trap_button_left";
        }
        else
        {
            m_animationName = "Hand_trap_button";
        }

        m_animationLength = m_animation[m_animationName].clip.length;
        m_animationLengthInvert = 1.0f / m_animationLength;
    }
};
