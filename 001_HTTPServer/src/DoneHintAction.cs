/*
 * Marks the tutorial's current task as done, but only when it is the configured task, then
 * finishes.
 */
using UnityEngine;

public class DoneHintAction : ScenrioAction
{
	[SerializeField]
	private TutorialTask.TaskName m_taskName;

	public override void StartAction()
	{
		TutorialManager tutorial	= SingletonGameObject<TutorialManager>.Instance;
		if ( tutorial.GetCurrentTaskName() == m_taskName )
		{
			tutorial.SetForceDone();
		}

		m_finished = true;
	}
}
