/*
 * One HUD star that draws as full, empty, pulsing or spinning, depending on its state.
 * StartPulsAnimation and StartAroundAnimation switch the state and subscribe a handler that, when
 * the animation ends, sets Full or Empty, unsubscribes itself and raises the matching public
 * event. Init must follow construction or copying because it binds the pulse animation to this
 * star's own full texture.
 */
using System;
using UnityEngine;

[Serializable]
public class HUDStar
{
    public Action<HUDStar> EventRotationAnimationEnded;
    public Action<HUDStar> EventPulsAnimationEnded;

    public void Init(Atlas atlas)
    {
        m_star.Init(atlas);
  
        m_emptyStar.Init(atlas);

        m_currentState = StarState.Empty;
        m_pulsAnimation.Init(m_star);
    }

    /// <summary>
    /// Deep-copies the textures and animations so the copy animates on its own. The copied pulse
    /// animation still points at the source texture until Init rebinds it.
    /// </summary>
    public HUDStar(HUDStar hudStar)
    {
        m_star = new HUDTexture(hudStar.m_star);
        m_emptyStar = new HUDTexture(hudStar.m_emptyStar);
        m_pulsAnimation = new PulsAnimation(hudStar.m_pulsAnimation);
        m_aroundAnimation = new RotationAnimation(hudStar.m_aroundAnimation);
        m_currentState = hudStar.m_currentState;
        IsVisible = hudStar.m_isVisible;
    }

    public HUDStar()
    {}

    /// <summary>
    /// Number has no drawing branch and falls through to the assert in Draw.
    /// </summary>
    public enum StarState
    {
        Full,
        Empty,
        AroundAnimation,
        PulsAnimation,
        Number,
    }

    /// <summary>
    /// Switching to Full stops Tick from calling the pulse animation, which otherwise raises its
    /// end event on every tick once its time has run out.
    /// </summary>
    private void OnPulsAnimationEnded()
    {
        CurrentState = StarState.Full;
        m_pulsAnimation.EventAnimationEnded -= OnPulsAnimationEnded;
        EventPulsAnimationEnded.SafeInvoke(this);
    }
    
    /// <summary>
    /// Switching to Empty takes Draw off the rotation path, which would otherwise raise its end
    /// event on every frame.
    /// </summary>
    private void OnRotationAnimationEnded()
    {
        CurrentState = StarState.Empty;
        m_aroundAnimation.EventEndAnimation -= OnRotationAnimationEnded;
        EventRotationAnimationEnded.SafeInvoke(this);
    }

    public void Draw()
    {
        if (!m_isVisible)
        {
            return;
        }

        switch (m_currentState)
        {
            case StarState.Full:
                m_star.Draw();
                break;
            case StarState.Empty:
                // The pulse moves the full texture, so the empty texture is placed at the full
                // texture's current position on every draw.
                m_emptyStar.SetPosCoord(m_star.GetPos());
                m_emptyStar.Draw();
                break;
            case StarState.AroundAnimation:
                m_aroundAnimation.Draw();
                break;
            case StarState.PulsAnimation:
                m_pulsAnimation.Draw();
                break;
            default:
                Assert.Throw("Unknown star state!");
                break;
        }
    }
    
    /// <summary>
    /// Only the pulse needs ticking; the rotation measures elapsed time inside its own Draw.
    /// </summary>
    public void Tick()
    {
        if (!m_isVisible)
        {
            return;
        }
        if (m_currentState == StarState.PulsAnimation)
        {
            m_pulsAnimation.Tick();
        }
    }

    /// <summary>
    /// The argument picks which texture spins: true spins the full star, as in the win sequence,
    /// and false spins the empty star, as when the stars disappear.
    /// </summary>
    public void StartAroundAnimation(bool m_isRotateFullStar)
    {
        m_currentState = StarState.AroundAnimation;
        m_aroundAnimation.EventEndAnimation += OnRotationAnimationEnded;
        if (m_isRotateFullStar)
        {
            m_aroundAnimation.StartAnimation(m_star);
        }
        else
        {
            m_aroundAnimation.StartAnimation(m_emptyStar);
        }
    }

    public void StartPulsAnimation()
    {
        m_pulsAnimation.StartAnimation();
        m_currentState = StarState.PulsAnimation;
        m_pulsAnimation.EventAnimationEnded += OnPulsAnimationEnded; 
    }

    public void SetPos(Vector2 pos)
    {
        m_star.SetPosCoord(pos);
        m_emptyStar.SetPosCoord(pos);
    }

    public void SetPos(Vector3 pos)
    {
        m_star.SetPosCoord(pos);
        m_emptyStar.SetPosCoord(pos);
    }

    public Vector3 GetPos()
    {
        return m_star.GetPos();
    }

    [SerializeField]
    private PulsAnimation m_pulsAnimation;
    [SerializeField]
    private RotationAnimation m_aroundAnimation;

    [SerializeField]
    private HUDTexture m_star = new HUDTexture();

    [SerializeField]
    private HUDTexture m_emptyStar = new HUDTexture();

    public StarState CurrentState 
    {
        get { return m_currentState; }
        set { m_currentState = value; }
    }

    public bool IsVisible 
    {
        get { return m_isVisible; }
        set { m_isVisible = value; }
    }

    public StarState m_currentState = StarState.Empty;
    private bool m_isVisible = true;
}
