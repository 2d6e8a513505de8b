/*
 * Begins a star collector session and finishes in the same call.
 */
using UnityEngine;

public class StartConditionsAction : ScenrioAction {

    public override void StartAction()
    {
        StarCollector.Instance().SessionBegin();

        m_finished = true;
    }
}
