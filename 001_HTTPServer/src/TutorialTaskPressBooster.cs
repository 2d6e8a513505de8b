/*
 * A tutorial step that waits for a click on a HUD slot. SetActive forces time to zero, enables
 * tick slot 0 and subscribes OnClickSlot. After the first click, Tick unsubscribes, enables slots
 * 1 and 2, stops the hint, resets time and shows messages. m_forceDone is not checked here, and
 * IsMessageUp always returns false.
 */
using UnityEngine;

[System.Serializable]
public class TutorialTaskPressBooster : TutorialTask
{
    private bool m_boosterClicked;

    public override void Init(TutorialManager.TutorialHands hands, Atlas joystickAtlas, Atlas keyboardAtlas)
    {
        Init(hands, TutorialTask.TaskName.TN_booster, joystickAtlas, keyboardAtlas);
    }

    protected override void Init(TutorialManager.TutorialHands hands, TutorialTask.TaskName name, Atlas joystickAtlas, Atlas keyboardAtlas)
    {
        base.Init(hands, name, joystickAtlas, keyboardAtlas);

        m_animationName = "Hand_booster";
        m_animationLength = m_animation[m_animationName].clip.length;
        m_animationLengthInvert = 1.0f / m_animationLength;
    }

    protected override bool IsDone()
    {
        return m_boosterClicked;
    }

    public override void Tick()
    {
        base.Tick();

        if (m_active && IsDone())
        {
            SingletonManual<HudManager>.Instance.HUDMultiPlayerElement.EventClickSlot -= OnClickSlot;

            SingletonManual<HudManager>.Instance.HUDMultiPlayerElement.EnableTickSlot(1);
            SingletonManual<HudManager>.Instance.HUDMultiPlayerElement.EnableTickSlot(2);

            m_active = false;
            m_done = true;

            StopDisableAnimation();

            SingletonManual<SlowmotionManager>.Instance.Reset();
            SingletonGameObject<MessageManager>.Instance.SetActive(true);
        }
    }

    public override void SetActive(CursorController.InputType lastInputType)
    {
        base.SetActive(lastInputType);

        SingletonManual<SlowmotionManager>.Instance.ForceSetTimeScale(0.0f);

        SingletonManual<HudManager>.Instance.HUDMultiPlayerElement.EnableTickSlot(0);
        SingletonManual<HudManager>.Instance.HUDMultiPlayerElement.EventClickSlot += OnClickSlot;

        // Cleared on each activation, so a click from an earlier run cannot end this one.
        m_boosterClicked = false;
    }

    private void OnClickSlot(int number)
    {
        // Any slot number sets the flag.
        m_boosterClicked = true;
    }

    public override bool IsMessageUp()
    {
        return false;
    }
};
