/*
 * Shows a full-screen blood splash when the player is hit. Init resolves atlas entries from
 * m_textureNames and subscribes to the player's punch event. OnCharacterPunched rolls a chance and
 * picks a random splash, Tick advances a small state machine, and Draw paints the splash at the
 * current alpha. Init must run before any hit, and DeInit unsubscribes from the same player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BloodSpots
{
    Rect m_spotRect = new Rect();
    Color m_color;
    /// <summary>
    /// -1 is idle, 0 is the tick right after a hit, 1 holds at full opacity and 2 fades.
    /// </summary>
    int m_state = -1;
    float m_prevTime = 0f;
    float m_time = 0f;
    float m_alpha;
    float m_deltaTime;
    List<Atlas.Entry> m_spots = new List<Atlas.Entry>();

    [SerializeField]
    string[] m_textureNames;
    [SerializeField]
    float m_duration;
    int m_current = -1;
    [SerializeField]
    int m_chanceUsual = 30;
    [SerializeField]
    int m_chanceFinal = 60;
    [SerializeField]
    int m_chanceSuper = 100;
    
    public void Init()
    {
        SingletonManual<CharacterManager>.Instance.GetPlayer().EventCharacterPunched += OnCharacterPunched;
        for (int i = 0; i < m_textureNames.Length; ++i)
        {
            m_spots.Add(SingletonManual<HudManager>.Instance.GetAtlas().GetEntry(m_textureNames[i]));
        }
        // Draw changes only the alpha of this captured GUI color and sets it back to 1 afterwards.
        m_color = GUI.color;
    }

    public void DeInit()
    {
        SingletonManual<CharacterManager>.Instance.GetPlayer().EventCharacterPunched -= OnCharacterPunched;
    }
    
    public void Tick()
    {
        if (m_state < 0)
            return;
        // Real time drives the fade, and a gap of more than one second, such as after a pause,
        // counts as zero.
        m_deltaTime = Time.realtimeSinceStartup - m_prevTime;
        if (m_deltaTime > 1f)
            m_deltaTime = 0f;
        m_prevTime = Time.realtimeSinceStartup;
        m_time += m_deltaTime;
        switch (m_state)
        {
            case 0:
                m_state = 1;
                m_time = 0f;
                m_alpha = 1f;
                break;
            case 1:
                // Holds full opacity for half a second before fading.
                if (m_time >= 0.5f)
                {
                    m_time = 0f;
                    m_state = 2;
                }
                break;
            case 2:
                // Linear fade: with m_duration 2, alpha is 0.5 one second into state 2 and reaches
                // 0 at two seconds, which returns to idle.
                m_alpha = 1f - m_time / m_duration;
                if (m_alpha <= 0f)
                {
                    m_state = -1;
                    m_current = -1;
                    m_alpha = 0f;
                }
                break;
            default:
                break;
        }
    }

    public void Draw()
    {
        if (m_current == -1 || m_state <= 0)
            return;
        m_color.a = m_alpha;
        GUI.color = m_color;
        m_spotRect.Set(0f, 0f, Screen.width, Screen.height);
        GUI.DrawTextureWithTexCoords(m_spotRect, m_spots[m_current].m_atlas, m_spots[m_current].m_textCoords);
        m_color.a = 1f;
        GUI.color = m_color;
    }

    public void OnCharacterPunched(Character current, Character attacker, Punchable.PunchInfo sendPunchInfo)
    {
        if (!Profile.Instance.GetCurrentSettings().IsViolenceEnable)
            return;
        if (sendPunchInfo.m_beBlocked)
            return;
        if (attacker.IsBossSpiculus() && attacker.StateIsSandAttack())
            return;
        bool have = false;
        // rand is 0 to 99 and compared with <=, so a chance of 30 passes for 31 of 100 values and
        // a chance of 100 always passes.
        int rand = UnityEngine.Random.Range(0, 100);
        if (sendPunchInfo.IsFinal())
        {
            if (rand <= m_chanceFinal)
                have = true;
        }
        else if (sendPunchInfo.IsSpecial() || sendPunchInfo.IsSuper())
        {
            if (rand <= m_chanceSuper)
                have = true;
        }
        else if (rand <= m_chanceUsual)
        {
            have = true;
        }
        if (have)
        {
            m_current = UnityEngine.Random.Range(0, m_spots.Count);
            m_state = 0;
            // The first Tick then measures from the hit, not from an earlier splash.
            m_prevTime = Time.realtimeSinceStartup;
        }
    }
}
