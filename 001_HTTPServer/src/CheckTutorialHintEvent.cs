/*
 * Polls the TutorialManager each Tick and finishes once it reports the configured hint as checked.
 */
using UnityEngine;

public class CheckTutorialHintEvent : SimpleEvent
{
    [SerializeField]
    private TutorialTask.TaskName m_taskName;

    public override void Tick()
    {
        if (SingletonGameObject<TutorialManager>.Instance.CheckHint(m_taskName))
        {            
            m_finished = true;

            // The analytics event carrying the task name is sent only in tutorial mode while story
            // progress is at the tutorial area.
            if (SingletonGameObject<GameManager>.Instance.IsTutorial() &&
                SingletonGameObject<Profile>.Instance.GetStoryProgress().GetCurrentLevel() == AreaID.Tutorial)
            {
                Flurry.LogEvent(m_taskName.ToString());
            }
        }
    }
}
