/*
 * Makes a button raise or lower a set of cutters, each mapped to true for up or false for down.
 * SetActive sends each cutter whose active flag differs from its target the matching move, then
 * holds the button pressed and locked. Tick re-arms it once the cooldown has run out and an
 * unbroken cutter is back where a press would change it, and shuts the button off when every
 * cutter is broken.
 */
using System.Collections.Generic;

using UnityEngine;

using System.Linq;

public class CutterButton : Button
{
    float m_cooldown = -1;
    Dictionary<Cutter, bool> m_cutters = new Dictionary<Cutter, bool>();
    bool m_active = true;
    float m_curCooldownTime = -1;

    public float Cooldown
    {
        get { return m_cooldown; }
        set { m_cooldown = value; }
    }

    public Cutter.FriendlyType GetFriendlyType()
    {
        // Reads the first entry in the dictionary's enumeration order; First throws when no
        // cutters are set.
        return m_cutters.First().Key.GetFriendlyType();
    }
    public bool GetUpType()
    {
        return m_cutters.First().Value;
    }
    public override void SetActive(CharacterHuman character, bool mpForce = false)
    {
        // In real-time multiplayer an unforced press is only handed to EventMPSetActive; nothing
        // else changes in this call.
        if (!mpForce && GameManager.Instance.IsMPRealTimeMode())
        {
            EventMPSetActive.SafeInvoke(this, character);
            return;
        }

        base.SetActive(character, mpForce);

        m_characterActive = character;

        foreach (var p in m_cutters)
        {
            // Moves a cutter only when GetActive differs from its target.
            if ((!p.Key.GetActive() && p.Value) || (p.Key.GetActive() && !p.Value))
            {
                if (p.Value)
                {
                    p.Key.MoveUp();
                }
                else
                {
                    p.Key.MoveDown();
                }
            }
        }

        // While locked and pressed, the base Tick does not release the button until this Tick sets
        // m_canPressed again.
        m_canPressed = false;
        
        m_state = ButtonStates.ButtonStart;
        m_pressed = true;
        m_curCooldownTime = m_cooldown;
    }

    public override void Tick()
    {
        if (m_active)
        {
            base.Tick();

            if (m_curCooldownTime >= 0)
            {
                m_curCooldownTime -= Time.deltaTime;
            }

            int activeCount = 0;
            int reversToNotActiveCount = 0;

            foreach (var p in m_cutters)
            {
                if (!p.Key.IsBroken())
                {
                    ++activeCount;
                    // Counts a cutter with neither random nor permanent activation that is down
                    // but should go up, or a non-random cutter that is up but should go down.
                    if ((p.Key.IsWithNotActivation() && p.Key.GetState() == Cutter.StatueStates.StatueDown && p.Value) || (!p.Key.IsRandomActivation() && p.Key.GetState() == Cutter.StatueStates.StatueUp && !p.Value))
                    {
                        ++reversToNotActiveCount;
                    }
                }
            }

            // With Cooldown 3 the timer runs from 3 to below 0 after about three seconds of ticks;
            // with the default -1 there is no wait.
            if (reversToNotActiveCount > 0 && !m_canPressed && m_curCooldownTime < 0)
            {
                m_canPressed = true;
            }

            if (activeCount == 0)
            {
                // With every cutter broken, m_active false stops all further ticking, base
                // animation included.
                m_pressed = true;
                m_canPressed = false;
                m_active = false;
            }
        }
    }

    /// <summary>
    /// <para> cutter , up/down</para>
    /// </summary>
    public void SetCutters(Dictionary<Cutter, bool> cutters)
    {
        // Keeps the caller's dictionary reference, so later changes to it are seen here.
        m_cutters = cutters;
    }
    public void SetAudio(AudioSource audioSource)
    {
        m_audioSource = audioSource;
        m_audioClip = audioSource.clip;
    }
    public override bool IsCutterButton() { return true; }
    public bool IsCutterAttached(Cutter cutter)
    {
        return m_cutters.Keys.Any(c => c == cutter);
    }
}
