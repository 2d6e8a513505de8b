/*
 * Plays a button's press cycle as three animation phases (start, pressed, release), whose names
 * Init reads from the object's Animation component in enumeration order. Tick advances the current
 * phase by hand each frame. The start and release phases hand on to the next state when they
 * finish, while the pressed phase loops. A subclass starts the cycle by setting m_state and
 * m_pressed, and once m_canPressed is also true Tick plays the deactivate clip and jumps to the
 * release phase.
 */
using System;

using UnityEngine;

public abstract class Button : MonoBehaviour
{
    public Action<Button, Character> EventMPSetActive;

    [SerializeField]
    protected AudioSource m_audioSource;
    [SerializeField]
    protected AudioClip m_audioClip;
    [SerializeField]
    private AudioClip m_audioClipDeactivate;

    private bool m_registered;
    [SerializeField]
    private float m_radius = 2.5f;
    protected bool m_canPressed = true;
    private float m_playTime;
    private float m_lengthInvStart;
    private float m_lengthInvPressed;
    private float m_lengthInvRelise;
    private string[] m_animationNames = new string[3];

    protected enum ButtonStates
    {
        ButtonStart,
        ButtonPressed,
        ButtonRelise,
        Number
    }

    /// <summary>
    /// Number means idle: Tick plays nothing until a subclass sets a phase, and finishing the
    /// release phase lands back here.
    /// </summary>
    protected ButtonStates m_state = ButtonStates.Number;
    protected bool m_pressed;
    protected CharacterHuman m_characterActive;

    public bool IsPressed
    { 
        get { return m_pressed; }
        set { m_pressed = value; }
    }
    public bool IsCanBePressed
    {
        get { return m_canPressed; }
        set { m_canPressed = value; }
    }
    /// <summary>
    /// Exposes the phase as its enum index, 0 to 3, and accepts one back.
    /// </summary>
    public byte CurrentState
    {
        get { return (byte)m_state; }
        set { m_state = (ButtonStates)value; }
    }
    public virtual void Init()
    {
        m_registered = true;

        int i = 0;
        foreach (AnimationState a in transform.animation)
        {
            m_animationNames[i] = a.name;
            ++i;
        }

        // Cached reciprocals turn elapsed seconds into normalizedTime by a multiplication each
        // frame.
        m_lengthInvStart = 1.0f / transform.animation[m_animationNames[0]].length;
        m_lengthInvPressed = 1.0f / transform.animation[m_animationNames[1]].length;
        m_lengthInvRelise = 1.0f / transform.animation[m_animationNames[2]].length;
    }
    public virtual void DeInit()
    {
        m_registered = false;
    }
    public CharacterHuman GetCharacterActive()
    {
        return m_characterActive;
    }
    public float GetRadius()
    {
        return m_radius;
    }
    public bool IsRegistered()
    {
        return m_registered;
    }

    private void OnDestroy()
    {
        // Deregisters only between Init and DeInit.
        if (IsRegistered())
        {
            ButtonManager.Instance.Deregister(this);
        }
    }

    private void PlayAnimation(string name, float timeInv)
    {
        if (transform.animation.Play(name))
        {
            // normalizedTime is set from the time before this frame's delta is added, so the first
            // frame shows the clip at 0; a 0.5 s clip has inverse 2, so 0.25 s elapsed shows its
            // middle.
            transform.animation[name].normalizedTime = m_playTime * timeInv;
            m_playTime += Time.deltaTime;
            if (m_playTime >= transform.animation[name].length)
            {
                m_playTime = 0;
                // The pressed phase restarts instead of advancing, so it loops until Tick forces
                // the release phase.
                if (name != m_animationNames[1])
                {
                    m_state = m_state + 1;
                }
            }
        }
    }

    public virtual void SetActive(CharacterHuman character, bool mpForce = false)
    {
        m_audioSource.clip = m_audioClip;
        m_audioSource.Play();
    }

    public virtual bool IsCutterButton() { return false; }

    public virtual void Tick()
    {
        if (m_state == ButtonStates.ButtonStart)
        {
            PlayAnimation(m_animationNames[0], m_lengthInvStart);
        }
        else if (m_state == ButtonStates.ButtonPressed)
        {
            PlayAnimation(m_animationNames[1], m_lengthInvPressed);
        }
        else if (m_state == ButtonStates.ButtonRelise)
        {
            PlayAnimation(m_animationNames[2], m_lengthInvRelise);
        }

        if (m_canPressed && m_pressed)
        {
            m_audioSource.clip = m_audioClipDeactivate;
            m_audioSource.Play();
            m_pressed = false;
            m_state = ButtonStates.ButtonRelise;
        }
    }
}
