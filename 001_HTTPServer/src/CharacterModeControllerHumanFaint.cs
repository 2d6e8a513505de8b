/*
 * Runs a faint sequence as a character mode. OnActivate spawns a stun-star effect, makes the
 * character hit-immune, resets the progress flags and prepares the begin task. Each Tick then
 * calls ProcessFaint, which queues the begin task once and then the idle task once. While idle
 * time is under m_faintIdleTime and no forced end is set, it keeps adding frame time, then queues
 * the end task and restores health. DetermineCurrentMode holds the mode at Faint until that end
 * step starts, and OnDeactivate clears the flags and the immunity.
 */
using System;
using UnityEngine;

// defines:
// CHARACTER_MODE_CONTROLLER_HUMAN_FAINT_DEBUG

[Serializable]
public class CharacterModeControllerHumanFaint : CharacterModeControllerHuman
{
    /// <summary>
    /// Invoked with true on activation and false on deactivation.
    /// </summary>
    public Action<bool> EventFaintActiveChange = null;
    /// <summary>
    /// Raised once per faint, on the first idle-phase tick where the idle task is current.
    /// </summary>
    public Action EventFaintFell = null;

    /// <summary>
    /// Seconds of idle before the end task; also used as the stun-star effect's maximum time.
    /// </summary>
    [SerializeField]
    private float m_faintIdleTime = 10f;
    /// <summary>
    /// Fraction of max health restored at faint end, e.g. max 200 × 0.25 gives 50.
    /// </summary>
    [SerializeField]
    private float m_regenerateHealthPercent = 0.25f;

    private int m_idFaintBegin = -1;
    private int m_idFaintIdle = -1;
    private int m_idFaintEnd = -1;

    private float m_currFaintIdleTime;

    /// <summary>
    /// Starts true so the first ProcessFaint queues the begin task.
    /// </summary>
    private bool m_isAlreadyFaintBegin = true;
    private bool m_isAlreadyIddle;
    private bool m_isAlreadyFell;
    private bool m_isAlreadyFaintEnd;

    /// <summary>
    /// Set by SetForceFaintEndProcess to cut the idle phase short.
    /// </summary>
    private bool m_forceFaintEnd;

    public CharacterModeControllerHumanFaint()
        : base(CharacterModeControllerHuman.Type.Faint)
    {
    }

    /// <summary>
    /// Calls to this method are dropped unless the debug symbol is defined.
    /// </summary>
    [System.Diagnostics.Conditional("CHARACTER_MODE_CONTROLLER_HUMAN_FAINT_DEBUG")]
    public void Log(object logInfo)
    {
    }

    public override void Tick()
    {
        base.Tick();

        ProcessHitImmune();

        UpdateDirection();

        ProcessFaint();
    }

    public override void Init(CharacterLocomotion locomotion)
    {
        base.Init(locomotion);

        // OnActivate indexes m_tasks with these IDs, so Init must run first.
        m_idFaintBegin = GetTaskID("Faint Start");
        m_idFaintIdle = GetTaskID("Faint Idle");
        m_idFaintEnd = GetTaskID("Faint End");
    }

    public override void DeInit()
    {
        base.DeInit();
    }

    public override void OnActivate()
    {
        base.OnActivate();

        ResetStartsEffect();

        EffectManager ea = SingletonGameObject<EffectManager>.Instance;
        m_ls.m_stunStarEffect = ea.PlayEffect(ea.GetEffectId("StunStar_6"), m_ls.m_stunStarPoint, new Vector3(0f, 0f, 0.375f), Quaternion.AngleAxis(90f, new Vector3(1f, 0f, 0f)), false, false, 0);
        if (m_ls.m_stunStarEffect != null)
        {
            EffectTimeLimiter etl = m_ls.m_stunStarEffect.GetComponent<EffectTimeLimiter>();
            if (etl != null)
            {
                etl.m_maxTime = m_faintIdleTime;
            }
        }

        m_isAlreadyFaintBegin = true;
        m_currFaintIdleTime = 0f;
        m_forceFaintEnd = false;
        m_isAlreadyIddle = false;
        m_isAlreadyFell = false;
        m_isAlreadyFaintEnd = false;

        // The begin task is rewound, made unbreakable and given realtime priority here, but it is
        // queued only on the first Tick.
        m_tasks[m_idFaintBegin].SetCurrentTime(0f);
        m_tasks[m_idFaintBegin].SetCanBreak(false);
        m_tasks[m_idFaintBegin].SetPriority(CharacterTask.Priority.Realtime);

        GetCharacter().SetHitImmune(true);

        EventFaintActiveChange.SafeInvoke(true);
    }

    public override void OnDeactivate()
    {
        m_isAlreadyFaintBegin = true;
        m_currFaintIdleTime = 0f;
        m_forceFaintEnd = false;
        m_isAlreadyIddle = false;
        m_isAlreadyFell = false;
        m_isAlreadyFaintEnd = false;

        EventFaintActiveChange.SafeInvoke(false);

        GetCharacter().SetHitImmune(false);

        base.OnDeactivate();
    }

    public override int DetermineCurrentMode()
    {
        int determinedMode = base.DetermineCurrentMode();

        if( determinedMode == (int)Type.Normal )
        {
            // Overrides a switch to Normal until the end task has been queued, so the faint plays
            // out.
            if ( !m_isAlreadyFaintEnd )
            {
                return (int)Type.Faint; // we need to show "Faint" for finishing
            }
        }

        return determinedMode;
    }

    public bool isFaint()
    {
        // True only while one of the three faint tasks is the current one.
        return  m_curID == m_idFaintBegin ||
                m_curID == m_idFaintIdle ||
                m_curID == m_idFaintEnd;
    }

    private bool ProcessFaint()
    {
        if (m_isAlreadyFaintBegin)
        {
            m_isAlreadyFaintBegin = false;
            QueueTask(m_idFaintBegin, true);
            return true;
        }

        // Idle time grows by Time.deltaTime per tick, so at 60 fps a 10 s limit takes about 600
        // ticks.
        if (m_currFaintIdleTime < m_faintIdleTime && !m_forceFaintEnd)
        {
            if (m_curID == m_idFaintIdle)
            {
                if (!m_isAlreadyFell)
                {
                    m_isAlreadyFell = true;
                    EventFaintFell.SafeInvoke();
                }
            }

            m_currFaintIdleTime += Time.deltaTime;

            if (!m_isAlreadyIddle)
            {
                m_isAlreadyIddle = true;
                QueueTask(m_idFaintIdle);
            }

            return true;
        }

        // Runs once per faint; afterwards ProcessFaint returns false every tick.
        if (!m_isAlreadyFaintEnd)
        {
            m_isAlreadyFaintEnd = true;
            QueueTask(m_idFaintEnd);

            float incHealth = GetCharacter().GetHealth().GetMaxHealth()*m_regenerateHealthPercent;
            GetCharacter().GetHealth().IncreaseHealth(incHealth, false);
            return true;
        }

        return false;
    }

    public void SetForceFaintEndProcess()
    {
        m_forceFaintEnd = true;

        // Also hides the stun star early, since its timer was set to the full idle time.
        ResetStartsEffect();
    }

    private void ResetStartsEffect()
    {
        // Dropping the reference lets a later OnActivate store a fresh effect.
        if (m_ls.m_stunStarEffect != null)
        {
            m_ls.m_stunStarEffect.SetActive(false);
            m_ls.m_stunStarEffect = null;
        }
    }

    private void UpdateDirection()
    {
    }
}
