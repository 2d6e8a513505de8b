/*
 * Keeps two copies of the player's graphics quality choices: m_stableQuality, the committed
 * settings that Save persists, and m_currentQuality, the working copy that the getters read and
 * the setters edit. Setters mark m_isChanged, TestCurrentQualitySettings applies the working copy
 * to QualityManager and starts a benchmark, and SaveCurrentQualitySettings commits it as stable,
 * while ResetToStableQualitySettings throws edits away. m_isUsed records whether settings were
 * ever committed; while it is false, Load and Reset take QualityManager's default quality instead
 * of stored values.
 */
using UnityEngine;
using System;

[Serializable]
public class GraphicsQualitySettings : IStorable
{
    /// <summary>
    /// For arena, material and post-processing, 0 is the higher option and 1 the lower; resolution
    /// uses 1 for half resolution, and character quality holds a LOD number.
    /// </summary>
    public class Settings
    {
        public int    m_arenaQuality;
        public int    m_characterQuality;
        public int    m_materialQuality;
        public int    m_postProcessQuality;
        public int    m_resolutionQuality;

        public void Set(QualityManager.Quality q)
        { 
            // Example: a High scene with high materials, sun shafts on and full resolution gives
            // arena 0, material 0, post-process 0 and resolution 0; anything other than a High
            // scene gives arena 1.
            m_arenaQuality = (QualityManager.QualityType.High == q.m_sceneQualityType) ? 0 : 1;

            Predicate<QualityManager.AssetsQuality> aqo = (aq) =>
                {
                    return QualityManager.AssetType.Character == aq.m_assetType;
                };

            // A quality without a Character entry (no table from the scene) gives LOD 0.
            int index = q.m_assetsQuality.FindIndex(aqo);
            m_characterQuality = index >= 0 ? q.m_assetsQuality[index].m_lodNumber : 0;
            
            // в QualityManager highestLOD у персонажа равен -1. В UI это равносильно LOD 0
            if (-1 == m_characterQuality)
                m_characterQuality = 0;

            m_materialQuality = (q.m_highMaterial ? 0 : 1);
            m_postProcessQuality = (q.m_postprocessingEffects.m_sunShafts) ? 0 : 1;
            m_resolutionQuality = q.m_useHalfResolution ? 1 : 0;
        }

        public void Set(Settings s)
        {
            // Copies values field by field, so the two Settings instances never share state and
            // later edits to one leave the other unchanged.
            m_arenaQuality       = s.m_arenaQuality;
            m_characterQuality   = s.m_characterQuality;
            m_materialQuality    = s.m_materialQuality;
            m_postProcessQuality = s.m_postProcessQuality;
            m_resolutionQuality  = s.m_resolutionQuality;
        }
    }

    /// <summary>
    /// m_isChanged is set by any setter and cleared on commit or reset; m_testCompleted is cleared
    /// by testing, committing and Reset, and within this class only SetTestCompleted sets it to
    /// true.
    /// </summary>
    bool m_isUsed;
    bool m_isChanged;
    bool m_testCompleted;

    Settings m_currentQuality = new Settings();
    Settings m_stableQuality = new Settings();

    /// <summary>
    /// Storage keys; the stable values are written under them only once settings have been
    /// committed.
    /// </summary>
    static string sm_isUsed =               "gq_is_used";
    static string sm_arenaQuality =         "gq_arena";
    static string sm_characterQuality =     "gq_character";
    static string sm_materialQuality =      "gq_material";
    static string sm_postProcessQuality =   "gq_sunshafts";
    static string sm_resolutionQuality =    "gq_resolution";

    public Settings GetCurrentQuality()
    {
        return m_currentQuality;
    }

    public bool GetTestCompleted()
    {
        return m_testCompleted;
    }

    public bool GetIsUsed()
    {
        return m_isUsed;
    }

    public bool GetIsChanged()
    {
        return m_isChanged;
    }

    public int GetArenaQuality()
    {
        return m_currentQuality.m_arenaQuality;
    }

    public int GetCharacterQuality()
    {
        return m_currentQuality.m_characterQuality;
    }

    public int GetMaterialQuality()
    {
        return m_currentQuality.m_materialQuality;
    }

    public int GetPostProcessQuality()
    {
        return m_currentQuality.m_postProcessQuality;
    }

    public int GetResolutionQuality()
    {
        return m_currentQuality.m_resolutionQuality;
    }

    public void Save(IStorage storage)
    {
        // Only the flag is written while settings are uncommitted, so nothing under the other keys
        // is written in that case.
        storage.SetInt(sm_isUsed, (GetIsUsed() == true) ? 1 : 0);

        if (GetIsUsed() == true)
        {
            storage.SetInt(sm_arenaQuality, m_stableQuality.m_arenaQuality);
            storage.SetInt(sm_characterQuality, m_stableQuality.m_characterQuality);
            storage.SetInt(sm_materialQuality, m_stableQuality.m_materialQuality);
            storage.SetInt(sm_postProcessQuality, m_stableQuality.m_postProcessQuality);
            storage.SetInt(sm_resolutionQuality, m_stableQuality.m_resolutionQuality);
        }
    }

    public void Load(IStorage storage)
    {
        // Load does not touch m_isChanged or m_testCompleted.
        SetIsUsed(storage.GetInt(sm_isUsed, 0) == 1);

        if (GetIsUsed() == true)
        {
            m_stableQuality.m_arenaQuality       = storage.GetInt(sm_arenaQuality);
            m_stableQuality.m_characterQuality   = storage.GetInt(sm_characterQuality);
            m_stableQuality.m_materialQuality    = storage.GetInt(sm_materialQuality);
            m_stableQuality.m_postProcessQuality = storage.GetInt(sm_postProcessQuality);
            m_stableQuality.m_resolutionQuality  = storage.GetInt(sm_resolutionQuality);
        }
        else
        {
            // Uncommitted settings are rebuilt from QualityManager's default quality on every
            // load.
            m_stableQuality.Set(SingletonGameObject<QualityManager>.Instance.GetDefaultQuality());
        }

        // The working copy is replaced by the stable values, discarding any pending edits.
        m_currentQuality.Set(m_stableQuality);
    }

    public void Reset()
    {
        // Unlike ResetToDefaultQualitySettings, this does not apply the defaults to
        // QualityManager, but it does clear m_testCompleted.
        SetIsUsed(false);
        m_isChanged = false;
        m_testCompleted = false;
        m_stableQuality.Set(SingletonGameObject<QualityManager>.Instance.GetDefaultQuality());
        m_currentQuality.Set(m_stableQuality);
    }

    public void SetTestCompleted(bool val)
    {
        m_testCompleted = val;
    }

    /// <summary>
    /// Private, so m_isUsed only changes through Load, Reset, committing, or resetting to defaults.
    /// </summary>
    void SetIsUsed(bool val)
    {
        m_isUsed = val;
    }

    public void SetCharacterQuality(int val)
    {
        // Setters only edit the working copy; nothing is applied to QualityManager until
        // TestCurrentQualitySettings runs.
        m_isChanged = true;
        m_currentQuality.m_characterQuality = val;
    }

    public void SetArenaQuality(int val)
    {
        m_isChanged = true;
        m_currentQuality.m_arenaQuality = val;
    }

    public void SetMaterialQuality(int val)
    {
        m_isChanged = true;
        m_currentQuality.m_materialQuality = val;
    }

    public void SetPostProcessQuality(int val)
    {
        m_isChanged = true;
        m_currentQuality.m_postProcessQuality = val;
    }

    public void SetResolutionQuality(int val)
    {
        m_isChanged = true;
        m_currentQuality.m_resolutionQuality = val;
    }

    public void TestCurrentQualitySettings()
    {
        m_testCompleted = false;
        // Raises the frame-rate target and keeps the screen awake for the benchmark;
        // SaveCurrentQualitySettings puts both back to their defaults.
        Application.targetFrameRate = 9999;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        SingletonGameObject<QualityManager>.Instance.SetQuality(new QualityManager.Quality(m_currentQuality));
        SingletonGameObject<GameManager>.Instance.PlayBenchmark();
    }

    public void SaveCurrentQualitySettings()
    {
        // Commits the working copy as stable; it does not call QualityManager itself.
        SetIsUsed(true);
        m_isChanged = false;
        m_testCompleted = false;
        m_stableQuality.Set(m_currentQuality);
        Application.targetFrameRate = -1;
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }

    public void ResetToStableQualitySettings()
    {
        // Without pending edits the working copy already matches stable, so nothing is done;
        // QualityManager is not updated either way.
        if (m_isChanged)
        {
            m_isChanged = false;
            m_currentQuality.Set(m_stableQuality);
        }
    }

    public void ResetToDefaultQualitySettings()
    {
        SetIsUsed(false);
        m_isChanged = false;
        m_stableQuality.Set(SingletonGameObject<QualityManager>.Instance.GetDefaultQuality());
        m_currentQuality.Set(m_stableQuality);
        // Applies the defaults immediately, unlike Reset; m_testCompleted is left as it was.
        SingletonGameObject<QualityManager>.Instance.SetQuality(new QualityManager.Quality(SingletonGameObject<QualityManager>.Instance.GetDefaultQuality()));
    }
}
