/*
 * Starts the referenced TimerEvent and finishes in the same call.
 */
using UnityEngine;

public class StartTimerAction : ScenrioAction {
    public override void StartAction()
    {
        m_timer.Start();
        m_finished = true;
    }

    public TimerEvent m_timer;
}
