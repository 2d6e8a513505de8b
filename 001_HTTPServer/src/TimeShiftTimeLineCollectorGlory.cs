/*
 * Scores the player's Glory run: player and character-manager events award points, which pass
 * through a multiplier that rises from 1 to at most 5 as progress crosses the configured borders
 * and falls back after idle periods. AddListeners and RemoveListeners attach and detach those
 * handlers, Init resets the score and multiplier, and Tick runs the idle decay and appends
 * CurScore to TimeLine on a fixed timer. PackTimeLine turns those samples into bytes for upload.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;

[Serializable]
public class TimeShiftTimeLineCollectorGlory : TimeShiftTimeLineCollector , IAttackSessionListener
{
    public List<int> TimeLine { get; private set; }

    public Action<int, float, bool> EventMultiplierUpdated;
    public Action<int>  EventCurrentBorderPointsUpdated;

    #region config params
    /// <summary>
    /// The border for multiplier m is m_borders[m - 1], counted in multiplied points; Init reads
    /// the first entry, and ChangeCurrentScore and DecreaseMultiplier index up to m_borders[3].
    /// </summary>
    [SerializeField] private List<float> m_borders = new List<float>();
	[SerializeField] private int m_simpleHitPoints = 1;
    [SerializeField] private int m_superHitPoints = 1;
    [SerializeField] private int m_simpleSpecialHitPoints = 2;
    [SerializeField] private int m_stunSpecialHitPoints = 3;
    [SerializeField] private int m_combo4Points = 5;
    [SerializeField] private int m_combo6Points = 10;
    [SerializeField] private int m_combo9Points = 20;
    [SerializeField] private int m_dodgeFromNonBlockablePoints = 3;
    [SerializeField] private int m_stunPoints = 5;
    [SerializeField] private int m_killPoints = 30;
    [SerializeField] private int m_bonusKillByTrapPoints = 10;
    [SerializeField] private int m_bonusKillWithGorePoints = 10;
    [SerializeField] private int m_bonusForMultippleKillPoints = 10;
    [SerializeField] private int m_bonusForMultippleGorePoints = 20;
    [SerializeField] private float m_koeficientXGloryPoints = 1f;
    [SerializeField] private float m_koeficientYGloryPoints = 1.5f;
    /// <summary>
    /// These three are the idle seconds before the first multiplier drop, the seconds between later
    /// drops, and the seconds between TimeLine samples.
    /// </summary>
    [SerializeField] private float m_timeWithoutActions = 10f;
    [SerializeField] private float m_timeToDecreaseMultiplier = 3f;
    [SerializeField] private float m_snapshotFrequency = 2f;
    #endregion

    private int m_multiplier = 1;

    /// <summary>
    /// Progress toward the current border in already multiplied points; DecreaseMultiplier rescales
    /// it and ForceReset clears it.
    /// </summary>
    private float m_pointsWithCurMultiplier;
    private float m_curTimeWithoutActions;

    /// <summary>
    /// Set by the first idle drop so Tick keeps dropping every m_timeToDecreaseMultiplier seconds;
    /// any scoring clears it.
    /// </summary>
    private bool m_needDecreaseMultiplier;

    private float m_time;

    /// <summary>
    /// Targets already scored in the current attack, cleared when an attack starts; m_gored spans
    /// the session until DeInit, so a character gives the gore bonus once.
    /// </summary>
    private List<Character> m_punched = new List<Character>();

    /// <summary>
    /// These flags record that a kill or gore already happened in this attack, so later ones earn
    /// the multiple-kill or multiple-gore bonus.
    /// </summary>
    private bool m_killOnAttack = false;
	private bool m_goreOnAttack = false;

    private List<Character> m_gored;

    public TimeShiftTimeLineCollectorGlory()
    {
        m_gored = new List<Character>();
        TimeLine = new List<int>(10);
    }

    /// <summary>
    /// The Conditional attribute drops calls to Log unless the symbol is defined; the body is empty
    /// either way.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG_TIMESHIFT_TIMELINE_COLLECTOR_GLORY")]
    private void Log(string message)
    {
    }

    public override void Init()
    {
        base.Init();

        TimeLine.Clear();

        CurScore = 0;
        m_multiplier = 1;
        m_pointsWithCurMultiplier = 0f;

        m_time = 0f;
        m_curTimeWithoutActions = 0f;

        // Listeners get the starting state: multiplier 1 with the first border as target.
        EventMultiplierUpdated.SafeInvoke(m_multiplier, m_borders[0], false);
    }

    public override void DeInit()
    {
        m_gored.Clear();

        base.DeInit();
    }

    public void AddListeners()
    {
        CharacterHuman player = CharacterManager.Instance.GetPlayer();
        player.EventAttackStarted += OnAttackStarted;
        player.EventAttackEnd += OnAttackEnd;
        player.EventCharacterPunch += OnCharacterPunch;
        player.EventDeadCharacterPunch += OnDeadCharacterPunch;
        player.EventTriumph += OnTriumph;
        player.EventSuccessfulPlayerDodge += OnDodge;
        player.EventFallDown += OnCharacterFallDawn;

        CharacterManager.Instance.EventCharacterDeath += OnCharacterDeath;

        // The IAttackSessionListener methods below are empty, so points come only from the player
        // and death handlers.
        GameManager.Instance.GetCurrentSession().AddListener(this);
    }

    public void RemoveListeners()
    {
        CharacterManager.Instance.EventCharacterDeath -= OnCharacterDeath;

        CharacterHuman player = CharacterManager.Instance.GetPlayer();
        player.EventAttackStarted -= OnAttackStarted;
        player.EventAttackEnd -= OnAttackEnd;
        player.EventCharacterPunch -= OnCharacterPunch;
        player.EventDeadCharacterPunch -= OnDeadCharacterPunch;
        player.EventTriumph -= OnTriumph;
        player.EventSuccessfulPlayerDodge -= OnDodge;
        player.EventFallDown -= OnCharacterFallDawn;

        GameManager.Instance.GetCurrentSession().RemoveListener(this);
    }

    /// <summary>
    /// Drops one level and scales progress to keep its fraction of the border: borders 100, 200,
    /// 400 at multiplier 3 with progress 300 gives multiplier 2 and progress 300 × 200 / 400 = 150.
    /// Going from 5 to 4 clears progress instead, and at multiplier 1 progress is just cleared. The
    /// idle timer restarts after each call.
    /// </summary>
    private void DecreaseMultiplier()
    {
        if (m_multiplier > 1)
        {
            m_multiplier--;
            EventMultiplierUpdated.SafeInvoke(m_multiplier, m_borders[m_multiplier - 1], false);

            if (m_multiplier == 4)
            {
                m_pointsWithCurMultiplier = 0;
            }
            else
            {
                m_pointsWithCurMultiplier = (m_pointsWithCurMultiplier * m_borders[m_multiplier - 1]) / m_borders[m_multiplier];
            }
        }
        else
        {
            m_pointsWithCurMultiplier = 0;
        }

        EventCurrentBorderPointsUpdated.SafeInvoke((int)m_pointsWithCurMultiplier);

        m_curTimeWithoutActions = 0f;
    }

	public override void Tick(float delta)
	{
        

        // With the defaults, 10 idle seconds give the first drop and set the flag; since each drop
        // resets the timer, another follows every 3 seconds until points arrive or multiplier 1
        // with no progress is reached.
        m_curTimeWithoutActions += delta;
        if (m_curTimeWithoutActions >= m_timeWithoutActions)
        {
            if (m_multiplier > 1 || m_pointsWithCurMultiplier > 0)
            {
                m_needDecreaseMultiplier = true;
                DecreaseMultiplier();
            }
        }

        if (m_needDecreaseMultiplier && m_curTimeWithoutActions > m_timeToDecreaseMultiplier)
        {
            if (m_multiplier > 1 || m_pointsWithCurMultiplier > 0)
            {
                DecreaseMultiplier();
            }
        }

        m_time += delta;
        // Resetting to 0 rather than subtracting discards overshoot, so samples are at least
        // m_snapshotFrequency seconds apart.
        if (m_time >= m_snapshotFrequency)
        {
            m_time = 0f;
            TimeLine.Add(CurScore);
        }
    }

    /// <summary>
    /// Adds points through the multiplier, moving up a level whenever progress would pass the
    /// border. Points reaching the border count at the old multiplier and the rest at the new one:
    /// borders 100, 200, multiplier 1, progress 90 and 30 points give 10 at ×1, then 20 at ×2 = 40
    /// progress, so CurScore rises by 50. If the remainder alone passes the next border, progress
    /// is zeroed and the loop repeats.
    /// </summary>
    public void ChangeCurrentScore(int points)
    {
        bool fCont = true;
        float fCumPoints = 0;

        while(fCont)
        {
            fCont = false;
            if (m_multiplier < 5 && m_pointsWithCurMultiplier + points * m_multiplier > m_borders[m_multiplier - 1])
            {
                float fPoints = (m_borders[m_multiplier - 1] - m_pointsWithCurMultiplier) / m_multiplier;
                fCumPoints += fPoints * m_multiplier;
                points -= (int)fPoints;

                m_multiplier++;
                // At the top level, the last border is reported with the flag true; otherwise the
                // new level's border is reported.
                if (m_multiplier >= m_borders.Count + 1)
                {
                    EventMultiplierUpdated.SafeInvoke(m_multiplier, m_borders[m_borders.Count-1], true);
                }
                else
                {
                    EventMultiplierUpdated.SafeInvoke(m_multiplier, m_borders[m_multiplier -1], false);
                }
                m_pointsWithCurMultiplier = points * m_multiplier;

                if (m_multiplier < 5 && m_pointsWithCurMultiplier > m_borders[m_multiplier - 1])
                {
                    m_pointsWithCurMultiplier = 0;
                    fCont = true;
                }
                else
                {
                    fCumPoints += m_pointsWithCurMultiplier;
                }
            }
            else
            {
                // Below the border, or at multiplier 5, points just scale by the multiplier and
                // add to progress.
                points = points * m_multiplier;
                m_pointsWithCurMultiplier += points;
                fCumPoints += points;
            }

            // Once the multiplier passes the border count, listeners see the last border instead
            // of the growing progress.
            if (m_multiplier < m_borders.Count + 1)
            {
                EventCurrentBorderPointsUpdated.SafeInvoke((int)m_pointsWithCurMultiplier);
            }
            else
            {
                EventCurrentBorderPointsUpdated.SafeInvoke((int)m_borders[m_borders.Count - 1]);
            }
        }

        CurScore += (int)fCumPoints;
        // Any scoring restarts the idle timer and stops the repeated idle drops.
        m_curTimeWithoutActions = 0f;
        m_needDecreaseMultiplier = false;
    }

    /// <summary>
    /// BinaryWriter writes each sample as a 4-byte little-endian int, so the result is
    /// TimeLine.Count × 4 bytes, which the controllers unpack with Buffer.BlockCopy.
    /// </summary>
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

    /// <summary>
    /// Runs when the player falls: the multiplier and progress go straight to 1 and 0 without
    /// rescaling, while CurScore is kept.
    /// </summary>
    private void ForceReset()
    {
        m_multiplier = 1;
        EventMultiplierUpdated.SafeInvoke(m_multiplier, m_borders[m_multiplier - 1], false);
        
        m_pointsWithCurMultiplier = 0;
        EventCurrentBorderPointsUpdated.SafeInvoke((int)m_pointsWithCurMultiplier);
    }

    #region listeners
    private void OnAttackStarted(Character player, PunchType punchType)
    {
        m_killOnAttack = false;
        m_goreOnAttack = false;
        m_punched.Clear();
    }

    private void OnAttackEnd(Character player)
    {
        m_killOnAttack = false;
        m_goreOnAttack = false;
        // Finisher bonuses depend on the combo controller's last action; other action types add
        // nothing.
        switch (CharacterManager.Instance.GetPlayer().GetComboController().GetLastActionType())
        {
            case CharacterComboControllerDesc.ActionType.ComboFin:
                ChangeCurrentScore(m_combo4Points);
                break;
            case CharacterComboControllerDesc.ActionType.MasterFin:
                ChangeCurrentScore(m_combo6Points);
                break;
            case CharacterComboControllerDesc.ActionType.GrandMasterFin:
                ChangeCurrentScore(m_combo9Points);
                break;
        }
    }

    private void OnCharacterFallDawn(Character player)
    {
        ForceReset();
    }

    /// <summary>
    /// A dead target gives the gore bonus once per session, and not at all if it was already hit in
    /// this attack or the punch has no gore.
    /// </summary>
    private void OnDeadCharacterPunch(Character player, Character target, Punchable.PunchInfo punchInfo)
    {
        if (m_punched.Contains(target)) return;

        if (punchInfo.GetSummaryGore().IsNone())
        {
            return;
        }
        if (m_gored.Contains(target))
        {
            return;
        }

        m_gored.Add(target);
        ChangeCurrentScore(m_bonusKillWithGorePoints);
    }

    private void OnCharacterPunch(Character player, Character target, Punchable.PunchInfo punchInfo)
    {
        // Each target scores at most once per attack; the overload below adds hit points and
        // bonuses.
        if (m_punched.Contains(target)) return;
        m_punched.Add(target);
        OnCharacterPunch(punchInfo);
    }

    /// <summary>
    /// A scoring hit earns the simple hit points plus at most one type bonus, checked as super,
    /// then special, then stun-special, and a separate stun bonus when the punch stuns.
    /// </summary>
    private void OnCharacterPunch(Punchable.PunchInfo punchInfo)
	{
        ChangeCurrentScore(m_simpleHitPoints);

        if (punchInfo.IsSuper())
        {
            float superAmplifier = CharacterManager.Instance.GetPlayer().GetLocomotion().GetModeFight().GetSuperAmplifier() * CharacterManager.Instance.GetPlayer().GetComboController().GetSuperAttacks().m_amplifier;
            float points = m_superHitPoints * superAmplifier;
            // Adding the fractional part before truncating rounds halves up: 2.4 becomes 2.8 and
            // then 2, while 2.6 becomes 3.2 and then 3. The result is never below
            // m_superHitPoints.
            points += points % 1;
            int gotPoints = (int)points;
            gotPoints = Math.Max(gotPoints, m_superHitPoints);
            ChangeCurrentScore(gotPoints);
        }
        else if (punchInfo.IsSpecial())
        {
            ChangeCurrentScore(m_simpleSpecialHitPoints);
        }
        else if (punchInfo.m_type == PunchType.StunSpecial)
        {
            ChangeCurrentScore(m_stunSpecialHitPoints);
        }

        if (punchInfo.m_stunningTime > 0)
        {
            ChangeCurrentScore(m_stunPoints); 
        }
    }

    private void OnDodge(Character attacker, Character player)
    {
        // A dodge scores only when the attacker's locomotion reports a penetrate task.
        if (attacker.GetLocomotion().IsPenetrateTask())
        {
            ChangeCurrentScore(m_dodgeFromNonBlockablePoints);
        }
    }

    private void OnTriumph(bool isFirstLevelActive, bool isSecondLevelActive, int gloryPoints)
    {
        // Glory points scale by the X coefficient, and also by the Y coefficient at the second
        // level, then truncate: 7 points at the second level give 7 × 1 × 1.5 = 10.5, so 10.
        float fPoints = gloryPoints * m_koeficientXGloryPoints;
        if (isSecondLevelActive) fPoints *= m_koeficientYGloryPoints;
        ChangeCurrentScore((int)fPoints);
    }

    /// <summary>
    /// Only enemy deaths credited to the player score. Besides the kill points, a kill without gore
    /// earns the multiple-kill bonus from the second such kill in one attack. A gory kill earns the
    /// gore bonus once per character, plus the multiple-gore bonus from the second in one attack,
    /// and a trap kill adds its bonus in every case.
    /// </summary>
    public void OnCharacterDeath(Character deadMen, CharacterDeadInfo deadInfo)
    {
        if (deadMen.IsPlayer())
            return;

        if (!deadInfo.IsPlayerKillEnemy())
        {
            return;
        }
        ChangeCurrentScore(m_killPoints);

        if (deadInfo.m_punchInfo.GetSummaryGore().IsNone())
        {
            if (m_killOnAttack)
            {
                ChangeCurrentScore(m_bonusForMultippleKillPoints);
            }
            m_killOnAttack = true;
        }
        else if (!m_gored.Contains(deadMen))
        {
            m_gored.Add(deadMen);
            ChangeCurrentScore(m_bonusKillWithGorePoints);
            if (m_goreOnAttack)
            {
                ChangeCurrentScore(m_bonusForMultippleGorePoints);
            }
            m_goreOnAttack = true;
        }

        if (deadInfo.IsPlayerKillEnemyByTrap())
        {
            ChangeCurrentScore(m_bonusKillByTrapPoints);
        }
    }
    #endregion

    #region IAttackSessionListener
    public void OnCombo(int count)
    {
    }
    
    public void OnHit(int bloodShed, int damage)
    {
    }
    
    public void OnHitInFoothold(int characterCount)
    {
    }
    
    public void OnSpecialHited(int flightDistance, int starCount)
    {
    }
    
    public void OnSuccessfulDodge(int vsLion)
    {
    }
    
    public void OnMaxCombo(int maxCombo)
    {
    }
    #endregion

    public string[] GetDebugStrings()
    {
        string[] debugText = new string[3];
        debugText[0] = "multiplier = " + m_multiplier;
        debugText[1] = "points with cur M = " + m_pointsWithCurMultiplier;
        // At multiplier 5, where no border applies, the third line reads infinity.
        if (m_multiplier < 5)
        {
            debugText[2] = "border for cur M = " + m_borders[m_multiplier - 1];
        }
        else
        {
            debugText[2] = "border for cur M = infinity";
        }

        return debugText;
    }

}
