/*
 * Feeds the player's health into the bar every tick. Normal health fills the bar, overhealth
 * switches to a second bar showing extra health, and at or below 20% health the bar blinks. Init
 * starts the previous value at max health, so the bar begins full. The time step given to the base
 * bar is real time while the Macler screen shows during a pause, and Time.deltaTime otherwise.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerHealthBar : HealthBar
{
    private float m_velocity;
    private float m_time;
    private float m_prevTime;
    private float m_deltaTime;
    private bool m_isJp;


    public HUDTexture m_frame;

    public float m_blinkFrequency = 0.5f;

    public void Init()
    {
        m_active = true;
        base.Init(SingletonManual<HudManager>.Instance.GetAtlas());
        m_prev = SingletonManual<CharacterManager>.Instance.GetPlayer().GetHealth().GetMaxHealth();
        m_frame.Init(SingletonManual<HudManager>.Instance.GetAtlas());
    }

    public override void DeInit()
    {
        base.DeInit();
    }

    public override void SetPrevValue()
    {
        // When health rose, SmoothDamp moves m_cur from m_prev toward the new value, so gains
        // animate instead of jumping.
        if (m_cur > m_prev)
            m_cur = Mathf.SmoothDamp(m_prev, m_cur, ref m_velocity, m_smoothTime, float.PositiveInfinity, m_deltaTime);
        base.SetPrevValue();
    }

    public override void Tick()
    {
        m_deltaTime = 0;
        m_isSecondBar = SingletonManual<CharacterManager>.Instance.GetPlayer().GetHealth().CurrentOverhealth;
        if (m_isSecondBar)
        {
            m_isJp = true;
            m_cur = SingletonManual<CharacterManager>.Instance.GetPlayer().GetHealth().GetExtraHealth();
        }
        else
        {
            m_cur = SingletonManual<CharacterManager>.Instance.GetPlayer().GetHealth().GetCurrentHealth();
            if (m_isJp)
            {
                // Leaving overhealth snaps the previous value to normal health, so the bar does
                // not animate down from the extra-health value.
                m_isJp = false;
                m_prev = m_cur;///Needs when disable jasonpattom
            }
        }
        m_max = SingletonManual<CharacterManager>.Instance.GetPlayer().GetHealth().GetMaxHealth();
        m_maxInvert = 1f / m_max;
        if (SingletonManual<PauseManager>.Instance.IsPause() && SingletonManual<PauseManager>.Instance.IsMaclerScreen())
        {
            m_deltaTime = Time.realtimeSinceStartup - m_prevTime;
            // A jump of more than one second either way counts as zero.
            if (Mathf.Abs(m_deltaTime) > 1f)
            {
                m_deltaTime = 0f;
            }
            m_prevTime = Time.realtimeSinceStartup;
        }
        else
        {
            m_deltaTime = Time.deltaTime;
        }
        m_time += m_deltaTime;
        // E.g. 20 of 100 gives 0.2 and blinks: visibility toggles every m_blinkFrequency seconds.
        if (m_cur * m_maxInvert <= 0.2f)
        {
            if (m_time > m_blinkFrequency)
            {
                m_time = 0f;
                m_visible = !m_visible;
            }
        }
        else
        {
            m_visible = true;
        }
        base.Tick(m_deltaTime);
    }

    public override void Draw()
    {
        // Hidden during a pause except on the Macler screen.
        if (SingletonManual<PauseManager>.Instance.IsPause() && !SingletonManual<PauseManager>.Instance.IsMaclerScreen())
        {
            return;
        }
        m_frame.Draw();
        base.Draw();
    }
}
