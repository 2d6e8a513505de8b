/*
 * Two time-based effects for a HUD star texture. PulsAnimation moves the texture to a larger,
 * centred position for a fixed time and then restores it. RotationAnimation scales the GUI
 * horizontally around the texture's centre along a curve so that it looks like a spin. Once their
 * time is up, both raise their end event on every call until the owner stops calling Tick or Draw.
 */
using System;
using UnityEngine;

[Serializable]
public class PulsAnimation
{
    public Action EventAnimationEnded;
    public PulsAnimation()
    {
        m_startingPos = new Vector3();
        m_animationPos = new Vector3();
    }

    /// <summary>
    /// Copies settings and positions but keeps the same texture reference; SetImage rebinds it.
    /// </summary>
    public PulsAnimation(PulsAnimation pulsAnimation)
    {
        m_bigStarSizeCoef = pulsAnimation.m_bigStarSizeCoef;
        m_time = pulsAnimation.m_time;
        m_startTime = pulsAnimation.m_startTime;
        m_image = pulsAnimation.m_image;
        m_startingPos = pulsAnimation.m_startingPos;
        m_animationPos = pulsAnimation.m_animationPos;
    }

    public void Init(HUDTexture image)
    {
        SetImage(image);
    }

    public void Tick()
    {
        if(m_image == null)
        {
            Assert.Throw("Need image instance for playing animation! Use method SetImage() for set it.");
            return;
        }
        if(Time.time - m_startTime > m_time)
        {
            m_image.SetPosCoord(m_startingPos);
            m_isStarted = false;
            EventAnimationEnded.SafeInvoke();
        }
    }

    public void StartAnimation()
    {
        if (m_image == null)
        {
            Assert.Throw("Need image instance for playing animation! Use method SetImage() for set it.");
            return;
        }
        // A second start while running keeps the original start time.
        if (m_isStarted)
        {
            return;
        }

        m_isStarted = true;
        m_startTime = Time.time;
        m_image.SetPosCoord(m_animationPos);
    }

    /// <summary>
    /// Captures the texture's rest position at bind time. The centre adds half the rect size
    /// converted to fractions of the screen. The big position is that centre minus half of
    /// m_bigStarSizeCoef horizontally, with the vertical half scaled by the screen aspect and the
    /// texture's size factor, and z carries m_bigStarSizeCoef. Example: x 0.1 with a 40-pixel-wide
    /// rect on an 800-pixel screen gives a centre of 0.125, and a coefficient of 0.1 gives x 0.075.
    /// </summary>
    public void SetImage(HUDTexture image)
    {
        m_image = image;
        m_startingPos.Set(m_image.GetPos().x, m_image.GetPos().y, m_image.GetPos().z);
        Vector2 posCenter = new Vector2(
            m_startingPos.x + m_image.GetRect().width / Screen.width / 2f,
            m_startingPos.y + m_image.GetRect().height / Screen.height / 2f);
        m_animationPos.Set(
            (posCenter.x - m_bigStarSizeCoef / 2), 
            (posCenter.y - m_bigStarSizeCoef * Screen.width / m_image.GetSizeCoef() / Screen.height / 2),
            m_bigStarSizeCoef);
    }

    public void Draw()
    {
        if(m_image == null)
        {
            return;
        }
        m_image.Draw();
    }

    [SerializeField]
    private float m_bigStarSizeCoef;
    [SerializeField]
    private float m_time;

    private float m_startTime;
    private HUDTexture m_image ;
    private Vector3 m_startingPos;
    private Vector3 m_animationPos;
    private bool m_isStarted;
}

[Serializable]
public class RotationAnimation
{
    public Action EventEndAnimation;

    /// <summary>
    /// Copies the timing and the curve; the texture stays null until StartAnimation.
    /// </summary>
    public RotationAnimation(RotationAnimation rotationAnimation)
    {
        m_animationCurve = rotationAnimation.m_animationCurve;
        m_rotationTime = rotationAnimation.m_rotationTime;
        m_imageRect = new Rect(rotationAnimation.m_imageRect);
        m_animationPosRect = new Rect(rotationAnimation.m_animationPosRect);
        m_vect1 = Vector2.zero;
        m_vect2 = Vector2.zero;
        m_image = null;
        m_startTime = rotationAnimation.m_startTime;
    }

    public RotationAnimation() { }

    /// <summary>
    /// Uses the given texture's current rect as the draw rect for the whole spin.
    /// </summary>
    public void StartAnimation(HUDTexture image)
    {
        m_image = image;
        m_startTime = Time.time;
        m_animationPosRect = m_imageRect = m_image.GetRect();
    }

    public void Draw()
    {
        if(m_image == null)
        {
            return;
        }
        float passedTime = Time.time - m_startTime;
        // Once the time is up it raises the end event and draws nothing; this repeats on each Draw
        // until the owner stops drawing it.
        if (passedTime > m_rotationTime)
        {
            EventEndAnimation.SafeInvoke();
            return;
        }
        // animationTime grows with the square of the elapsed time, so the spin speeds up. With
        // m_rotationTime 2, one second in gives 0.5 and two seconds give 2, each wrapped to the
        // curve duration.
        float timeCoef = passedTime / m_rotationTime;
        float animationTime = (passedTime * timeCoef) % Helper.Duration(m_animationCurve);
        float animationCurveValue = m_animationCurve.Evaluate(animationTime);
        
        Matrix4x4 guiMatrixBefore = GUI.matrix;

        m_vect1.Set(animationCurveValue, 1);
        m_vect2.Set(m_animationPosRect.x + m_animationPosRect.width / 2.0f, 1);
        // Scales only x, around the rect's horizontal centre, squeezing the texture to the curve
        // value's width.
        GUIUtility.ScaleAroundPivot(m_vect1, m_vect2);
        m_image.SetRect(m_animationPosRect);
        m_image.Draw();

        m_vect1.Set(1.0f / animationCurveValue, 1);
        m_vect2.Set(m_animationPosRect.x + m_animationPosRect.width / 2.0f, 1);
        GUIUtility.ScaleAroundPivot(m_vect1, m_vect2);

        // Restoring the saved matrix keeps later GUI drawing unaffected by the scale.
        GUI.matrix = guiMatrixBefore;
    }

    [SerializeField]
    private float m_rotationTime;

    private Rect m_imageRect;
    private HUDTexture m_image;
    private float m_startTime;

    [SerializeField]
    private AnimationCurve m_animationCurve = new AnimationCurve();
    private Rect m_animationPosRect = new Rect();

    private Vector2 m_vect1 = Vector2.zero;
    private Vector2 m_vect2 = Vector2.zero;

    public HUDTexture Image
    { set { m_image = value; } }
}
