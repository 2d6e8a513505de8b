/*
 * A tutorial step that never finishes by its own check, because IsDone always returns false; it
 * ends only when m_forceDone is set while the step is active. Activation hides the message manager
 * and turns the step on without drawing alpha, and completion shows the messages again.
 */
using UnityEngine;

public class TutorialTaskGoToSpiculus : TutorialTask
{
	public override void Init(TutorialManager.TutorialHands hands, Atlas joystickAtlas, Atlas keyboardAtlas)
    {
        Init(hands, TutorialTask.TaskName.TN_goToSpiculus, joystickAtlas, keyboardAtlas);
    }
	
    protected override void Init(TutorialManager.TutorialHands hands, TutorialTask.TaskName name, Atlas joystickAtlas, Atlas keyboardAtlas)
    {
        base.Init(hands, name, joystickAtlas, keyboardAtlas);
    }

    protected override bool IsDone()
    {
        return false;
    }

    public override void Tick()
    {   
        // This Tick does not call base.Tick, and only the forced flag can end the step.
        if (m_active && m_forceDone)
        {
            m_active = false;
            m_done = true;
            SingletonGameObject<MessageManager>.Instance.SetActive(true);
        }
    }

    public override void SetActive(CursorController.InputType lastInputType)
    {
        SingletonGameObject<MessageManager>.Instance.SetActive(false);
        m_active = true;
        m_needDrawAlpha = false;
    }
};
