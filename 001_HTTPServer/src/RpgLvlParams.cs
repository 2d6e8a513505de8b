/*
 * Tracks a character's level and how its skill points are spread over health, stamina, attack and
 * defence. m_points is kept as the unspent share of m_maxPoints. Recalc must run after the level
 * or the per-level rate changes, since it derives both totals. The four Update methods then move
 * points between the free pool and one stat.
 */
using System;
using UnityEngine;

[Serializable]
public class RpgLvlParams
{
    public int Level
    {
        get
        {
            return m_level;
        }
        // Dropping to a lower level clears all four allocations. m_points and m_maxPoints keep
        // their old values until Recalc runs.
        set
        {
            if (value < m_level)
            {
                Reset();
            }
            m_level = value;
        }
    }

    /// <summary>
    /// A value of -1 means there is no separate display level, so the real level is shown.
    /// </summary>
    public int LevelForShow
    {
        get
        {
            if (m_levelForShow == -1)
            {
                return m_level;
            }
            return m_levelForShow;
        }
        set 
        {
            m_levelForShow = value;
        }
    }

    /// <summary>
    /// With level 3 and 5 points per level, m_maxPoints is 15. With 4, 3, 2 and 1 spent, m_points
    /// is 15 - 10 = 5.
    /// </summary>
    public void Recalc(Profile profile)
    {
        m_maxPoints = m_level * profile.GetExperience().GetSkillPointsPerLevel();
        m_points = m_maxPoints - m_healthPoints - m_staminaPoints - m_attackPoints - m_defencePoints;
    }

    private void Reset()
    {
        m_healthPoints = 0;
        m_staminaPoints = 0;
        m_attackPoints = 0;
        m_defencePoints = 0;
    }

    public int GetPoints()
    {
        return m_points;
    }

    public int GetMaxPoints()
    {
        return m_maxPoints;
    }

    public int GetHealthPoints()
    {
        return m_healthPoints;
    }

    public int GetStaminaPoints()
    {
        return m_staminaPoints;
    }

    public int GetAttackPoints()
    {
        return m_attackPoints;
    }

    public int GetDefencePoints()
    {
        return m_defencePoints;
    }

    /// <summary>
    /// Returns the stat's current points to the pool, clamps the request to between 0 and the pool,
    /// then takes that amount back out. With 5 free and 4 in health, asking for 12 gives a pool of
    /// 9, so health becomes 9 and 0 remain free. Asking for -3 instead sets health to 0 and frees
    /// all 4. The other three Update methods follow the same steps.
    /// </summary>
    public void UpdateHealthPoints(int pts)
    {
        if (pts < 0)
        {
            pts = 0;
        }
        m_points += m_healthPoints;
        if (pts > m_points)
        {
            pts = m_points;
        }
        m_healthPoints = pts;
        m_points -= pts;
    }

    public void UpdateStaminaPoints(int pts)
    {
        if (pts < 0)
        {
            pts = 0;
        }
        m_points += m_staminaPoints;
        if (pts > m_points)
        {
            pts = m_points;
        }
        m_staminaPoints = pts;
        m_points -= pts;
    }

    public void UpdateAttackPoints(int pts)
    {
        if (pts < 0)
        {
            pts = 0;
        }
        m_points += m_attackPoints;
        if (pts > m_points)
        {
            pts = m_points;
        }
        m_attackPoints = pts;
        m_points -= pts;
    }

    public void UpdateDefencePoints(int pts)
    {
        if (pts < 0)
        {
            pts = 0;
        }
        m_points += m_defencePoints;
        if (pts > m_points)
        {
            pts = m_points;
        }
        m_defencePoints = pts;
        m_points -= pts;
    }

    [SerializeField]
    private int m_level;

    [SerializeField]
    private int m_maxPoints;

    [SerializeField]
    private int m_points;

    [SerializeField]
    private int m_healthPoints;

    [SerializeField]
    private int m_staminaPoints;

    [SerializeField]
    private int m_attackPoints;

    [SerializeField]
    private int m_defencePoints;

    [SerializeField]
    private int m_levelForShow = -1;
}
