/*
 * Replays an opponent's Survival timeline against wave changes: Init starts CurScore at the
 * player's current cutter durability and rescales the recorded samples so the first equals that
 * score and the last equals the opponent's TotalScore. Each EventNextWave then sets CurScore from
 * the sample for that wave number.
 */
using System;

public class TimeShiftTimeLineControllerSurvival : TimeShiftTimeLineController
{
    private int[] m_values;

    public TimeShiftTimeLineControllerSurvival()
    {
    }

    public override void Init(byte[] timeline)
    {
        base.Init(timeline);

        float score = 0f;

        foreach(var cutter in CutterManager.Instance.GetCutters())
        {
            score += cutter.GetDurability();
        }

        CurScore = (int)score;

        m_values = new int[timeline.Length / sizeof(int)];

        Buffer.BlockCopy(timeline, 0, m_values, 0, timeline.Length);

        FixTimeLine(m_values, CurScore, SingletonGameObject<TimeShiftManager>.Instance.Opponent.TotalScore);

        SingletonGameObject<TimeShiftManager>.Instance.GetSessionSurvival().EventNextWave += OnNextWave;
    }

    /// <summary>
    /// Linear map from the first-to-last sample range onto maxScore-to-resultScore: samples 100,
    /// 80, 60 with maxScore 200 and resultScore 50 become 200, 125, 50. When the first and last
    /// samples are equal, every entry becomes resultScore.
    /// </summary>
    private void FixTimeLine(int[] values, int maxScore, int resultScore)
    {
        float finalValue = values[values.Length - 1];
        float firstValue = values[0];
        float valueRange = maxScore - resultScore;

        for(int index = 0; index < values.Length; ++index)
        {
            if(firstValue == finalValue)
            {
                values[index] = resultScore;
            }
            else
            {
                values[index] = (int)(resultScore + valueRange * (values[index] - finalValue) / (firstValue -finalValue));
            }
        }
    }

    public override void DeInit()
    {
        base.DeInit();

        SingletonGameObject<TimeShiftManager>.Instance.GetSessionSurvival().EventNextWave -= OnNextWave;
    }

    private void OnNextWave(int waveNumber, CharacterHuman.ArmingType waveType, StartWavesAction curWave)
    {
        // The wave number indexes samples directly; sample 0 is the start, so wave n reads the
        // value after n waves. A wave number at or past the sample count reads the last sample.
        CurScore = m_values[Math.Min(waveNumber, m_values.Length - 1)];
    }
}
