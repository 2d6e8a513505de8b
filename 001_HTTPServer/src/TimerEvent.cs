/*
 * Counts frame time after Start and finishes once the total reaches m_interval, then stops
 * counting.
 */
using UnityEngine;

public class TimerEvent : SimpleEvent
{
    [SerializeField]
    private float m_interval;
    [SerializeField]
    private bool m_needShow;
    private float m_time = 0.0f;
    private bool m_started = false;

    public bool Started
    {
        get { return m_started; }
    }

    public bool NeedShow
    {
        get { return m_needShow; }
    }

    public float Time
    {
        get { return m_time; }
    }

    public float Interval
    {
        get { return m_interval; }
    }

    public void Start()
    {
        m_time = 0.0f;
        m_started = true;
        m_finished = false;
    }

    public bool Pause
    {
        get { return !m_started; }
        // Pause only flips m_started, so resuming keeps the elapsed time. Clearing it after the
        // timer finished makes the next Tick finish again at once.
        set { m_started = !value; }
    }

    public override void Tick()
    {
        if (m_started)
        {
            m_time += UnityEngine.Time.deltaTime;

            // With an interval of 2 and frames of 0.016 s, the total reaches 2 at about the 125th
            // tick.
            if (m_time >= m_interval)
            {
                m_finished = true;
                m_started = false;
            }
        }
    }
}
