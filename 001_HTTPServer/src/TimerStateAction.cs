/*
 * Sets the referenced TimerEvent's pause state to m_pause, then finishes.
 */
using UnityEngine;

public class TimerStateAction : ScenrioAction {
    public override void StartAction()
    {
        m_timer.Pause = m_pause;

        m_finished = true;
    }

    public bool m_pause;
    public TimerEvent m_timer;
}
