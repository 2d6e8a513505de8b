/*
 * Applies damage over time: each AddBleeding spreads its power evenly over five one-second ticks.
 * Tick, called each frame, sums the ticks that have come due for all active bleedings into one
 * reused PunchInfo and delivers them as a single hit. The m_enemies list of that PunchInfo is kept
 * index-aligned with m_bleeding, so each owner sits at its bleeding's position. Adding, removing
 * and clearing always change both lists together.
 */
using System.Collections.Generic;
using UnityEngine;

public class BleedingController
{
    class Bleeding
    {
        public float m_powerPerTick;
        public float m_tickNumber;
        public Character m_ownerBleeding;
        public Bleeding(float power, int tickNumber, Character owner)
        {
            m_tickNumber = tickNumber;
            // Example: power 10 spread over 5 ticks deals 2 per tick.
            m_powerPerTick = power / (float)m_tickNumber;
            m_ownerBleeding = owner;
        }
    };

    float m_time;
    Character m_character;
    List<Bleeding> m_bleeding = new List<Bleeding>();
    Punchable.PunchInfo m_punchInfo = new Punchable.PunchInfo();

    public BleedingController()
    {
    }

    public void Init(Character c)
    {
        m_character = c;
        m_punchInfo.m_needPlayAnimation = false;
        m_punchInfo.m_valid = true;
        m_punchInfo.m_type = PunchType.Fall | PunchType.Bleeding;
    }

    static float sm_interval = 1f;
    static int sm_tickNumber = 5;
    public void Tick()
    {
        if (m_bleeding.Count == 0)
            return;

        m_time += Time.deltaTime;

        if (m_time < sm_interval)
            return;

        m_punchInfo.m_damageDone = 0;
        // A long frame can cover several intervals; each interval is applied and the remainder
        // carries into the next frame. Example: m_time 2.3 applies two ticks and leaves 0.3.
        while (m_time >= sm_interval)
        {
            foreach (Bleeding bleeding in m_bleeding)
            {
                if (bleeding.m_tickNumber > 0)
                {
                    m_punchInfo.m_damageDone += bleeding.m_powerPerTick ;
                    --bleeding.m_tickNumber;
                }
            }
            
            m_time -= sm_interval;
        }

        // Ticks are used up even while booster immunity is active, so damage that comes due during
        // immunity is not delivered.
        if (!m_character.BoosterHitImmune)
            m_character.TakeHit(m_punchInfo, false);

        // FIND DEAD BLEEDING
        for (int i = 0; i < m_bleeding.Count;)
        {
            // Tick counts start as whole numbers and drop by 1, so they reach exactly 0; removing
            // the same index from both lists keeps them aligned.
            if (m_bleeding[i].m_tickNumber == 0f)
            {
                m_bleeding.RemoveAt(i);
                m_punchInfo.m_enemies.RemoveAt(i);
            }
            else
            {
                ++i;
            }
        }
    }

    public virtual void AddBleeding(float bleedingPower, Character owner)
    {
        // The clock restarts only when nothing is bleeding, so a bleeding added to an active one
        // shares the running interval.
        if (m_bleeding.Count == 0)
            m_time = 0;

        m_bleeding.Add(new Bleeding(bleedingPower, sm_tickNumber, owner));
        m_punchInfo.m_enemies.Add(owner);
    }

    public void ClearBleeding()
    {
        m_bleeding.Clear();
        m_punchInfo.m_enemies.Clear();
    }

}
