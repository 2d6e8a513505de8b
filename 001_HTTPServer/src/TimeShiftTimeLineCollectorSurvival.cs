/*
 * Measures the Survival score as the summed durability of all cutters, truncated to an int and
 * recomputed on every durability change. TimeLine gets one sample when Init runs and one each time
 * the survival session reports a wave end, and PackTimeLine writes those samples as 4-byte ints
 * for upload. Init attaches the handlers that DeInit detaches, so DeInit should follow Init.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class TimeShiftTimeLineCollectorSurvival : TimeShiftTimeLineCollector
{
    public List<int> TimeLine { get; private set; }

    public TimeShiftTimeLineCollectorSurvival()
    {
        TimeLine = new List<int>(10);
    }

    public override void Init()
    {
        base.Init();

        SingletonGameObject<TimeShiftManager>.Instance.GetSessionSurvival().EventWaveEnded += OnWaveEnded;

        TimeLine.Clear();

        List<Cutter> cutters = CutterManager.Instance.GetCutters();
        foreach (Cutter cutter in cutters)
        {
            cutter.EventDurabilityChange += OnDurabilityChange;
        }
        // The score is computed before the first sample, so sample 0 holds the starting
        // durability.
        RecalScore();
        TimeLine.Add(CurScore);
    }

    public override void DeInit()
    {
        base.DeInit();

        SingletonGameObject<TimeShiftManager>.Instance.GetSessionSurvival().EventWaveEnded -= OnWaveEnded;

        List<Cutter> cutters = CutterManager.Instance.GetCutters();
        foreach (Cutter cutter in cutters)
        {
            cutter.EventDurabilityChange -= OnDurabilityChange;
        }
    }

    private void OnDurabilityChange(Breakable owner, float value)
    {
        RecalScore();
    }

    private void OnWaveEnded(int finishedWaveNumber, CharacterHuman.ArmingType nextWaveType, StartWavesAction curWave)
    {
        // Sample n is taken when the n-th wave ends.
        TimeLine.Add(CurScore);
        
    }

    public override byte[] PackTimeLine()
    {
        var memoryStream = new MemoryStream(TimeLine.Count * sizeof(int));
        var br = new BinaryWriter(memoryStream);

        foreach (var launchData in TimeLine)
        {
            br.Write(launchData);
        }

        br.Close();
        byte[] result = memoryStream.ToArray();
        memoryStream.Close();

        return result;
    }

    private void RecalScore()
    {
        float score = 0f;
        List<Cutter> cutters = CutterManager.Instance.GetCutters();
        foreach (Cutter cutter in cutters)
        {
            score += cutter.GetDurability();
        }
        CurScore = (int)score;
    }
}
