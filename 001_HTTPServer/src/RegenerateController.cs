/*
 * Runs regeneration effects, each of which spreads a total heal over a number of ticks, and adds
 * their combined amount to the character's health. Elapsed time builds up, each whole interval
 * uses one tick from every effect that still has ticks, and effects that are finished are removed
 * after the heal is applied.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

class RegenerateController {
    // A single regeneration effect: health per tick and the number of remaining ticks.
    private class Regeneration {
        public float m_powerPerTick;
        public float m_tickNumber;
        public bool m_toFullHealth;

        public Regeneration(float power, int tickNumber, bool fullHP = false) {
            m_tickNumber = tickNumber;
            // Power is the total heal over all ticks; for example, 50 over 5 ticks gives 10 per
            // tick.
            m_powerPerTick = power / m_tickNumber;
            m_toFullHealth = fullHP;
        }
    }

    private float m_time = 0;

    /// <summary>
    /// These defaults are used by the single-argument AddRegeneration: one tick per second, five
    /// ticks in all.
    /// </summary>
    private static float sm_interval = 1.0f;
    private static int sm_tickNumber = 5;
    private Character m_character;
    private List<Regeneration> m_regeneration = new List<Regeneration>();

    [Conditional("REGENERATE_CONTROLLER_DEBUG")]
    public void Log(object logInfo) {
    }
    public void Init(Character c) {
        m_character = c;
    }

    public void Tick() {
        if (m_regeneration.Count == 0) {
            return;
        }

        m_time += Time.deltaTime;
        if (m_time < sm_interval) {
            return;
        }

        float val = 0f;
        // Catches up on missed intervals: after 2.3 s each active effect gives two ticks and 0.3 s
        // carries over. The total is applied in a single IncreaseHealth call.
        while (m_time >= sm_interval) {
            foreach (Regeneration current in m_regeneration) {
                if (current.m_tickNumber > 0) {
                    val += current.m_powerPerTick;
                    current.m_tickNumber--;
                }
            }
            m_time -= sm_interval;
        }
        HealthController health = m_character.GetHealth();
        // Called without mpForce, so in MP real-time mode the heal is raised as an event instead
        // of being applied locally.
        health.IncreaseHealth(val);
        bool hasMaxHealth = health.GetCurrentHealth() == health.GetMaxHealth();
        int i = 0;
        while (i < m_regeneration.Count) {
            // A full-health effect stops as soon as health reaches the max, while other effects
            // keep using up their ticks even at full health.
            if (m_regeneration[i].m_tickNumber == 0f || (hasMaxHealth && m_regeneration[i].m_toFullHealth)) {
                m_regeneration.RemoveAt(i);
            }
            else {
                i++;
            }
        }
    }

    public virtual void AddRegeneration(float regenerationPower) {
        // Restarting the timer when the list is empty keeps leftover time from firing a tick at
        // once.
        if (m_regeneration.Count == 0) {
            m_time = 0f;
        }
        m_regeneration.Add(new Regeneration(regenerationPower, sm_tickNumber));
    }

    public virtual void AddRegeneration(float regenerationPower, int tickNumber, bool fullHP) {
        if (m_regeneration.Count == 0) {
            m_time = 0f;
        }

        m_regeneration.Add(new Regeneration(regenerationPower, tickNumber, fullHP));
    }

    public void ClearRegeneration() {
        m_time = 0f;
        m_regeneration.Clear();
    }
}
