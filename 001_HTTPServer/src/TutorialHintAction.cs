/*
 * Ensures the tutorial manager instance exists during Init, then on start switches it to the
 * configured task and finishes at once.
 */
using UnityEngine;

public class TutorialHintAction : ScenrioAction
{
    [SerializeField]
    private TutorialTask.TaskName m_taskName;

    public TutorialHintAction ()
    {
    }

    public override void Init()
    {
        base.Init();
        SingletonGameObject<TutorialManager>.InitInstance();
    }

    public override void StartAction()
    {
        SingletonGameObject<TutorialManager>.Instance.SwithTask(m_taskName);
        m_finished = true;
    }
}
