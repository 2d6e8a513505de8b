/*
 * Strafes our character sideways for a random time, then keeps strafing until the way ahead is
 * clear. On start, the state picks a side at random, tests that side with a sphere cast and
 * switches to the opposite side if it is blocked. It also draws a duration between m_minTime and
 * m_maxTime. Each Tick sends a strafe command for the chosen side. Once the duration is reached,
 * it sphere casts forward over m_rayDistance and finishes only when nothing is hit.
 */
using System;
using UnityEngine;

/// <summary>
/// FSM Страфинг state
/// </summary>
[Serializable]
public class FSMStrafeState : FSMState
{
    [SerializeField] private float m_minTime = 0.3f;
    [SerializeField] private float m_maxTime = 1.0f;
    /// <summary>
    /// A value of zero or less turns off the forward check, so the state ends as soon as the
    /// duration is up.
    /// </summary>
    [SerializeField] private float m_rayDistance = 1.0f;
    [SerializeField] private float m_sideRayDistance = 1.0f;
    //--------------------------------------------------------------------------------------------------------------------------
    private float m_currentTime;
    private bool m_finished;
    private bool m_strafeRight = true;
    private Ray m_ray = new Ray();

    #region Constructors

    /// <summary>
    /// FSM Страфинг
    /// </summary>
    public FSMStrafeState() : base() { }

    /// <summary>
    /// FSM Страфинг
    /// </summary>
    /// <param name="name">Имя состояния</param>
    public FSMStrafeState(string name) : base(name) { }

    #endregion

    #region Virtual methods

    public override void Tick(float delta)
    {
        base.Tick(delta);

        if (m_strafeRight)
            GetCallback().GetController().StrafeRight();
        else
            GetCallback().GetController().StrafeLeft();

        // After the duration, the forward check runs on every Tick, so a blocked path extends the
        // strafe one frame at a time.
        if (GetActiveTime() >= m_currentTime)
        {
            if (m_rayDistance <= 0.0f)
            {
                m_finished = true;
            }
            else
            {
                Character character = GetCallback().GetChar();
                if (DoRay(character.GetPosition(), character.GetDirection(), m_rayDistance) == false)
                {
                    m_finished = true;
                }
                else
                {
                    m_finished = false;
                }
            }
        }
    }

    /// <summary>
    /// Uses a sphere cast with the character's locomotion radius; true means something lies within
    /// distance along dir.
    /// </summary>
    private bool DoRay(Vector3 pos, Vector3 dir, float distance)
    {
        m_ray.origin = pos;
        m_ray.direction = dir;
        if (Physics.SphereCast(m_ray, GetCallback().GetChar().GetLocomotion().GetCharacterRadius(), distance))
        {
            return true;
        }

        return false;
    }

    public override void OnStateStarted()
    {
        base.OnStateStarted();

        m_finished = false;

        Character character = GetCallback().GetChar();
        Vector3 pos = character.GetPosition();
        Vector3 dir = character.GetRight();

        // Example: a roll of 0.3 tests the right side, and if that side is blocked the character
        // strafes left, otherwise right. A roll of 0.7 tests the left side in the same way.
        if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.5f)
        {
            if (DoRay(pos, dir, m_sideRayDistance))
            {
                m_strafeRight = false;
            }
            else
            {
                m_strafeRight = true;
            }
        }
        else
        {
            dir *= -1.0f;
            if (DoRay(pos, dir, m_sideRayDistance))
            {
                m_strafeRight = true;
            }
            else
            {
                m_strafeRight = false;
            }
        }

        // Float Random.Range, so with the default values the duration can be anywhere from 0.3 to
        // 1.0 seconds.
        m_currentTime = UnityEngine.Random.Range(m_minTime, m_maxTime);
    }

    #endregion

    //##############################################################################################################################
    //##############################################################################################################################

    #region Checks

    /// <summary>
    /// Is finished?
    /// </summary>
    public override bool IsFinished()
    {
        return m_finished;
    }

    /// <summary>
    /// Is transit
    /// </summary>
    public override bool IsTransit()
    {
        return false;
    }

    #endregion
}
