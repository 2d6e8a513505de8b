/*
 * A tutorial step that finishes when the HUD tip buttons report the macler button pressed, or when
 * it is forced. It shows a hand hint chosen by handedness and picks it again when that setting
 * changes.
 */
using UnityEngine;

[System.Serializable]
public class TutorialTaskPressMacler : TutorialTask
{
    private bool m_leftHanded;

    public override void Init(TutorialManager.TutorialHands hands, Atlas joystickAtlas, Atlas keyboardAtlas)
    {
        Init(hands, TutorialTask.TaskName.TN_pressMacler, joystickAtlas, keyboardAtlas);
    }

    protected override void Init(TutorialManager.TutorialHands hands, TutorialTask.TaskName name, Atlas joystickAtlas, Atlas keyboardAtlas)
    {
        base.Init(hands, name, joystickAtlas, keyboardAtlas);
        if (SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsLeftHanded())
        {
            m_leftHanded = true;
        }

        SetHandeness();
    }

    protected override bool IsDone()
    {
        // Polls the HUD on each frame; no touch or axis input is read here.
        if (SingletonManual<HudManager>.Instance.m_tipButtons.IsMaclerPressed())
        {
            return true;
        }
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

                SingletonGameObject<MessageManager>.Instance.SetActive(true);
            }
        }
        // This handedness check runs even while the step is inactive, unlike the similar checks in
        // the other steps.
        if (m_leftHanded != SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsLeftHanded())
        {
            m_leftHanded = !m_leftHanded;
            SetHandeness();
        }
    }

    public void SetHandeness()
    {
        if (m_leftHanded)
        {
            // The left-handed setting selects the clip with no suffix, and the right-handed
            // setting selects the _righthand clip.
            m_animationName = "Hand_macler";
        }
        else
        {
            m_animationName = "Hand_macler_righthand";
        }

        m_animationLength = m_animation[m_animationName].clip.length;
        m_animationLengthInvert = 1.0f / m_animationLength;
    }

    public override void SetActive(CursorController.InputType lastInputType)
    {
        base.SetActive(lastInputType);

        m_tail2D.enabled = false;
    }
};
