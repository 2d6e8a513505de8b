/*
 * Implements the physics check of FSMPhysicCastRule as a sphere cast whose radius is the
 * character's locomotion radius, so the check covers the character's width rather than a single
 * line.
 */
using System;
using UnityEngine;

/// <summary>
/// FSM Redn luch
/// </summary>
[Serializable]
public class FSMSphereCastRule : FSMPhysicCastRule
{
    #region Parameters

    private Ray m_ray = new Ray();

    #endregion

    //##############################################################################################################################

    #region Constructors

    public FSMSphereCastRule() : base() { }
    public FSMSphereCastRule(string name) : base(name) { }

    #endregion

    //##############################################################################################################################

    #region Virtual methods

    protected override bool PhysicCast(Vector3 pos, Vector3 dir, float distance)
    {
        m_ray.origin = pos;
        m_ray.direction = dir;
        // The reused m_ray gets a fresh origin and direction before every cast.
        return Physics.SphereCast(m_ray,GetState().GetCallback().GetChar().GetLocomotion().GetCharacterRadius(),distance);
    }

    #endregion
}
