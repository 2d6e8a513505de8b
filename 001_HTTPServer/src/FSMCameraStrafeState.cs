/*
 * Moves the character sideways to bring it back into view. OnStateStarted compares the character's
 * facing with the camera's right axis to pick a preferred side. If a sphere cast finds that side
 * blocked, it takes the other one, and each Tick issues the matching strafe command. Every m_time
 * seconds the state casts along the strafe direction and finishes once that side is blocked.
 */
using System;
using UnityEngine;

[Serializable]
public class FSMCameraStrafeState : FSMState
{
    [SerializeField]
    private float m_time = 1.0f;

    [SerializeField]
    private float m_rayDistance = 0.5f;

    private float m_currentTime;
    private bool  m_strafeRight;
    private bool  m_finished;

    private Ray m_ray = new Ray();

    public FSMCameraStrafeState()
    {
    }

    public FSMCameraStrafeState( string name ) : base( name )
    {
    }

    public override bool IsFinished()
    {
        return m_finished;
    }

    public override bool IsTransit()
    {
        return false;
    }

    public override void Tick( float delta )
    {
        base.Tick( delta );

        if ( m_strafeRight )
        {
            // The strafe command is sent on every tick, not only at the timed checks.
            GetCallback().GetController().StrafeRight();
        }
        else
        {
            GetCallback().GetController().StrafeLeft();
        }

        // The countdown uses Unity's frame delta time rather than the delta argument.
        m_currentTime -= UnityEngine.Time.deltaTime;
        if ( m_currentTime <= 0.0f )
        {
            UnityEngine.Vector3 pos = GetCallback().GetChar().GetPosition();
            UnityEngine.Vector3 dir = GetCallback().GetChar().GetRight();
            if ( !m_strafeRight )
            {
                dir *= -1.0f;
            }

            // Each check overwrites m_finished, so the state counts as finished only while the
            // latest cast is blocked.
            if ( DoRay( pos, dir ) )
            {
                m_finished = true;
            }
            else
            {
                m_finished = false;
            }

            m_currentTime = m_time;
        }
    }

    public override void OnStateStarted()
    {
        base.OnStateStarted();

        Character character = GetCallback().GetChar();

        UnityEngine.Camera camera = SingletonManual<CameraManager>.Instance.GetMainCamera();
        UnityEngine.Vector3 direction = character.GetDirection();
        UnityEngine.Vector3 cameraDir = camera.transform.right;
        // A negative dot product means the character faces against the camera's right axis;
        // strafing right is then preferred, otherwise left.
        float               vecMul    = UnityEngine.Vector3.Dot( direction, cameraDir );

        if ( vecMul < 0.0f )
        {
            UnityEngine.Vector3 pos = character.GetPosition();
            UnityEngine.Vector3 dir = character.GetRight();
            // If the preferred side is blocked, the other side is taken without casting it.
            if ( DoRay( pos, dir ) )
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
            UnityEngine.Vector3 pos = character.GetPosition();
            UnityEngine.Vector3 dir = character.GetRight();
            dir *= -1.0f;
            if ( DoRay( pos, dir ) )
            {
                m_strafeRight = true;
            }
            else
            {
                m_strafeRight = false;
            }
        }

        // A zero timer makes the first Tick cast at once, so a side that is already blocked ends
        // the state on that tick.
        m_currentTime = 0.0f;
        m_finished    = false;
    }

    private bool DoRay( UnityEngine.Vector3 pos, UnityEngine.Vector3 dir )
    {
        m_ray.origin    = pos;
        m_ray.direction = dir;

        // Same test as the camera strafe rule: a sphere of the character's radius swept up to
        // m_rayDistance, where any hit counts as blocked.
        if ( UnityEngine.Physics.SphereCast( m_ray, GetCallback().GetChar().GetLocomotion().GetCharacterRadius(), m_rayDistance ) )
        {
            return true;
        }

        return false;
    }
}
