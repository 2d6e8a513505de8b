/// <summary>
/// Re-evaluates on every tick whether the character is on screen, and CheckTriggered reports that
/// result. The character's position is projected into the main camera's viewport and must lie
/// within 0 to 1 on both axes and in front of the camera.
/// </summary>
public class FSMCameraRule : FSMRule
{
    private bool m_triggered;

    public FSMCameraRule( string name ) : base( name )
    {
    }

    public override void SetActive( bool active, FSMState state )
    {
        base.SetActive( active, state );

        m_triggered = false;
    }

    public override void Tick( FSMState state, float delta )
    {
        base.Tick( state, delta );

        Character character = state.GetCallback().GetChar();

        UnityEngine.Camera camera = SingletonManual<CameraManager>.Instance.GetMainCamera();
        UnityEngine.Vector3 posInCamera = camera.WorldToViewportPoint( character.GetPosition() );
        // A negative z means the point is behind the camera.
        if ( posInCamera.x < 0.0f || posInCamera.x > 1.0f || posInCamera.y < 0.0f || posInCamera.y > 1.0f || posInCamera.z < 0.0f )
        {
            m_triggered = false;
        }
        else
        {
            m_triggered = true;
        }
    }

    protected override bool CheckTriggered( FSMState state )
    {
        return m_triggered;
    }
}
