/*
 * An FSM state for crowd mood that restarts a texture animation on its controlled object and keeps
 * cycling through random audio clips while it is active. OnStateStarted resets the lifetime,
 * restarts the animation and plays a first clip. Tick counts the lifetime down and picks a new
 * clip once the current one has played for its chosen number of loops. SetControlledObject must be
 * called before the state starts, because OnStateStarted uses the component it looks up.
 */
using UnityEngine;

[System.Serializable]
public class FSMCrowdMoodState : FSMState
{
    public enum StateType
    {
        Negotive,
        Positive
    }

    [System.Serializable]
    public class FSMAudioSettings
    {
        /// <summary>
        /// Clip and loop range: the chosen loop count times the clip length sets how long the clip
        /// plays before the next pick, and m_crossfadeTime is passed to Play.
        /// </summary>
        public AudioClip m_sound;
        public int m_minCycle;
        public int m_maxCycle;
        public float m_crossfadeTime;

        public FSMAudioSettings() { }
        /// <summary>
        /// Zero when no clip is assigned, which makes the play time zero and skips playback.
        /// </summary>
        public float SoundLength { get { return m_sound ? m_sound.length : 0; } }
    }

    /// <summary>
    /// Passed whole to MaterialAnimatedOptionsExtended.Restart when the state starts.
    /// </summary>
    [System.Serializable]
    public class FSMTextureSettings
    {
        public int m_frameFirst;
        public int m_frameCount;
        public float m_length;
        public bool m_revert;
        public bool m_loop;

        public FSMTextureSettings() { }
    }

    public FSMAudioSettings[] m_audioSettings;
    public FSMTextureSettings m_textureSettings;

    private GameObject m_controlledObject;
    
    private MaterialAnimatedOptionsExtended m_options; 

    /// <summary>
    /// Seconds the state lasts; a negative value means IsFinished never returns true.
    /// </summary>
    public float m_lifeTime = -1;
    StateType m_stateType = StateType.Positive;

    float m_lefttime;

    float m_soundTime;

    int m_currentSoundIndex;
    int m_cycleCount;

    public FSMCrowdMoodState() { }

    public FSMCrowdMoodState(string name)
        : base(name)
    {
        m_lefttime = 0;
    }

    [System.Diagnostics.Conditional("DEBUG_LOG")]
    void Log(string msg)
    {
    }

    public override bool IsFinished()
    {
        if ( m_lifeTime < 0 )  return false;
        return m_lefttime <= 0;
    }

    public override bool IsTransit()
    {
        return false;
    }

    /// <summary>
    /// Copies the lifetime and settings into new arrays and objects, while clip references stay
    /// shared. It requires obj to have both settings set, and it does not copy the state type or
    /// the controlled object.
    /// </summary>
    public void Copy(ref FSMCrowdMoodState obj)
    {
        m_lifeTime = obj.m_lifeTime;
        m_textureSettings = new FSMTextureSettings();
        m_textureSettings.m_frameCount = obj.m_textureSettings.m_frameCount;
        m_textureSettings.m_frameFirst = obj.m_textureSettings.m_frameFirst;
        m_textureSettings.m_length = obj.m_textureSettings.m_length;
        m_textureSettings.m_loop = obj.m_textureSettings.m_loop;
        m_textureSettings.m_revert = obj.m_textureSettings.m_revert;

        m_audioSettings = new FSMAudioSettings[obj.m_audioSettings.Length];
        for (int i = 0; i < m_audioSettings.Length; i++)
        {
            m_audioSettings[i] = new FSMAudioSettings();
            m_audioSettings[i].m_sound = obj.m_audioSettings[i].m_sound;
            m_audioSettings[i].m_crossfadeTime = obj.m_audioSettings[i].m_crossfadeTime;
            m_audioSettings[i].m_maxCycle = obj.m_audioSettings[i].m_maxCycle;
            m_audioSettings[i].m_minCycle = obj.m_audioSettings[i].m_minCycle;
        }
    }

    public override void Tick(float delta)
    {
        base.Tick(delta);

        if (m_lifeTime >= 0)
        {
            m_lefttime -= delta;
        }

        // m_soundTime may drop below zero here, and that triggers the next pick.
        if (m_soundTime >= 0)
            m_soundTime -= delta;

        
        if (m_soundTime <= 0)
        {
            // Integer Random.Range excludes its max, so the step runs from 1 to Length-2. Example:
            // with 4 clips at index 0, the next index is 1 or 2, never the same clip.
            m_currentSoundIndex = (m_currentSoundIndex + Random.Range(1, m_audioSettings.Length-1)) % m_audioSettings.Length;
            // The loop count runs from m_minCycle up to but not including m_maxCycle, unless the
            // two are equal.
            m_cycleCount = Random.Range(m_audioSettings[m_currentSoundIndex].m_minCycle, m_audioSettings[m_currentSoundIndex].m_maxCycle);
            m_soundTime = m_audioSettings[m_currentSoundIndex].SoundLength * m_cycleCount;

            // A zero clip length or a zero loop count skips playback, so the next Tick picks
            // again.
            if (m_soundTime > 0)
            {
                GetCallback().GetCrowdController().Play(m_audioSettings[m_currentSoundIndex].m_sound, m_audioSettings[m_currentSoundIndex].m_crossfadeTime);
            }
        }
    }

    public void SetControlledObject(GameObject obj)
    {
        m_controlledObject = obj;       
        m_options = m_controlledObject.GetComponent<MaterialAnimatedOptionsExtended>();
    }

    public void SetStateType(StateType type)
    {
        m_stateType = type;
    }

    public override void OnStateStarted()
    {       
        base.OnStateStarted();

        // The lifetime restarts from m_lifeTime each time the state is entered.
        m_lefttime = m_lifeTime;
        m_options.Restart(m_textureSettings);

        m_currentSoundIndex = (m_currentSoundIndex + Random.Range(1, m_audioSettings.Length-1)) % m_audioSettings.Length;
        m_cycleCount = Random.Range(m_audioSettings[m_currentSoundIndex].m_minCycle, m_audioSettings[m_currentSoundIndex].m_maxCycle);
        m_soundTime = m_audioSettings[m_currentSoundIndex].SoundLength * m_cycleCount;
        if (m_soundTime > 0) {
            GetCallback().GetCrowdController().Play(m_audioSettings[m_currentSoundIndex].m_sound, m_audioSettings[m_currentSoundIndex].m_crossfadeTime);

        }
    }

    public void SetTime(float time)
    {
        m_lifeTime = time;
    }

    public float GetTime()
    {
        return m_lifeTime;
    }

    public StateType GetStateType()
    {
        return m_stateType;
    }
}
