/*
 * Replays an opponent's Glory timeline: the packed int samples are unpacked and rescaled by
 * FixTimeLine, then Tick steps through them one per m_frequency seconds, setting CurScore to each
 * in turn and stopping at the last. SetFrequency spreads the samples over a given scene time.
 */
using System;

public class TimeShiftTimeLineControllerGlory : TimeShiftTimeLineController
{
    private int[] m_values;
    private int m_snapshotNumber = 1;

    private float m_time = 0f;

    private float m_frequency = 1f;

    public TimeShiftTimeLineControllerGlory()
    {
    }

    public override void Init(byte[] timeline)
    {
        base.Init(timeline);

        // The byte length must be a multiple of 4 or BlockCopy throws, and at least two samples
        // are needed because index 1 is read.
        m_values = new int[timeline.Length / sizeof(int)];

        Buffer.BlockCopy(timeline, 0, m_values, 0, timeline.Length);
        m_snapshotNumber = 1;
        CurScore = m_values[m_snapshotNumber];

        // Rescales the samples to run from 0 at the first sample up to TotalScore minus the
        // starting score at the last. If the first and last samples are equal, every sample
        // becomes 0.
        FixTimeLine(m_values, CurScore, SingletonGameObject<TimeShiftManager>.Instance.Opponent.TotalScore);
    }

    private void FixTimeLine(int[] values, int maxScore, int resultScore)
    {
        float firstValue = values[0];
        float finalValue = values[values.Length - 1];
        float valueRange = resultScore - maxScore;
        float sampleSpan = finalValue - firstValue;

        for(int index = 0; index < values.Length; ++index)
        {
            values[index] = sampleSpan != 0f ? (int)(valueRange * (values[index] - firstValue) / sampleSpan) : 0;
        }
    }

    public void SetFrequency(float sceneTime)
    {
        // For example, 60 seconds over 30 samples gives one snapshot every 2 seconds.
        m_frequency = sceneTime / m_values.Length;
    }

    public override void DeInit()
    {
        base.DeInit();
    }

    public override void Tick(float delta)
    {
        base.Tick(delta);

        m_time += delta;
        // A long frame advances several snapshots and keeps the remainder in m_time.
        while (m_time >= m_frequency)
        {
            m_time -= m_frequency;
            NextSnapshot();
        }
    }

    private void NextSnapshot()
    {
        if (m_values.Length > m_snapshotNumber)
        {
            CurScore = m_values[m_snapshotNumber];
            m_snapshotNumber++;
        }
    }
}
