/*
 * Triggers a sideways move when the character has left the main camera's view and has room to step
 * aside. Every m_time seconds, Tick projects the character into viewport space. Being off screen
 * with free space on a side sets the flag; anything else clears it, and the result holds until the
 * next check. CanStrafe and DoRay test for free space with sideways sphere casts.
 */
using System;
using UnityEngine;

[Serializable]
public class FSMCameraStrafeRule : FSMRule
{
    [SerializeField]
    private float m_time = 2.0f;

    [SerializeField]
    private float m_rayDistance = 0.5f;

    private float m_currentTime;
    private bool  m_triggered;

    private Ray m_ray = new Ray();

    public FSMCameraStrafeRule()
    {
    }

    public FSMCameraStrafeRule( string name ) : base( name )
    {
    }

    public override void SetActive( bool active, FSMState state )
    {
        base.SetActive( active, state );

        // Zeroing the timer makes the first Tick after activation check at once.
        m_currentTime = 0.0f;
        m_triggered   = false;
    }

    public override void Tick( FSMState state, float delta )
    {
        base.Tick( state, delta );

        // The countdown uses Unity's frame delta time rather than the delta argument.
        m_currentTime -= UnityEngine.Time.deltaTime;
        if ( m_currentTime <= 0.0f )
        {
            Character character = state.GetCallback().GetChar();

            UnityEngine.Camera camera = SingletonManual<CameraManager>.Instance.GetMainCamera();
            UnityEngine.Vector3 posInCamera = camera.WorldToViewportPoint( character.GetPosition() );
            if ( posInCamera.x < 0.0f || posInCamera.x > 1.0f || posInCamera.y < 0.0f || posInCamera.y > 1.0f || posInCamera.z < 0.0f )
            {
                if ( CanStrafe() )
                {
                    m_triggered = true;
                }
                else
                {
                    m_triggered = false;
                }
            }
            else
            {
                m_triggered = false;
            }

            // The interval restarts after every check, whatever its outcome.
            m_currentTime = m_time;
        }
    }

    private bool CanStrafe()
    {
        Character character = GetState().GetCallback().GetChar();
        UnityEngine.Vector3 pos = character.GetPosition();

        // Tries the right side first and casts to the left only if the right is blocked, so
        // strafing is refused only when both sides hit something.
        UnityEngine.Vector3 dir = character.GetRight();
        if ( DoRay( pos, dir ) )
        {
            dir *= -1.0f;
            if ( DoRay( pos, dir ) )
            {
                return false;
            }
        }

        return true;
    }

    private bool DoRay( UnityEngine.Vector3 pos, UnityEngine.Vector3 dir )
    {
        m_ray.origin    = pos;
        m_ray.direction = dir;

        // Sweeps a sphere of the character's radius up to m_rayDistance (0.5 by default); any
        // collider hit counts as blocked.
        if ( UnityEngine.Physics.SphereCast( m_ray, GetState().GetCallback().GetChar().GetLocomotion().GetCharacterRadius(), m_rayDistance ) )
        {
            return true;
        }

        return false;
    }

    protected override bool CheckTriggered( FSMState state )
    {
        return m_triggered;
    }
}
