/*
 * A ScriptableObject asset holding the list of survival waves, which GetWaves returns live, and a
 * time between waves that defaults to 5.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaveAsset : ScriptableObject
{
    [SerializeField]
    private List<SurvivalWave> m_waves = new List<SurvivalWave>();

    [SerializeField]
    private float m_timeBeetwenWaves = 5.0f;

    public List<SurvivalWave> GetWaves()
    {
        return m_waves;
    }

    public float TimeBeetwenWaves
    {
        get { return m_timeBeetwenWaves; }
    }
}
