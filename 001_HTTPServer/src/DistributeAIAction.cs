/*
 * Asks ScenarioManager to initialise AI, then finishes at once.
 */
using UnityEngine;

public class DistributeAIAction : ScenrioAction
{
    public override void StartAction()
    {
		SingletonManual<ScenarioManager>.Instance.InitAI();

        m_finished = true;
    }
}
