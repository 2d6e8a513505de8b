/// <summary>
/// Triggers once the controller's target reports a different cutter from the one recorded at
/// activation; the flag then stays set until SetActive runs again.
/// </summary>
public class FSMChangeCutterTargetRule : FSMRule
{
    private bool    m_triggered;
    private Cutter  m_targetCutter;

    public FSMChangeCutterTargetRule( string name ) : base( name )
    {
    }

    public override void SetActive( bool active, FSMState state )
    {
        base.SetActive( active, state );

        if ( active )
        {
            Target opponent = state.GetCallback().GetController().GetTarget();
            // With no target at activation the stored cutter is null, so any non-null cutter on a
            // later target triggers.
            m_targetCutter  = opponent != null ? opponent.GetCutter() : null;
        }
        else
        {
            m_targetCutter = null;
        }

        m_triggered     = false;
    }

    public override void Tick( FSMState state, float delta )
    {
        base.Tick( state, delta );

        Target opponent = state.GetCallback().GetController().GetTarget();
        // A null target leaves the flag as it is.
        if ( opponent != null )
        {
            if ( m_targetCutter != opponent.GetCutter() )
            {
                m_triggered = true;
            }
        }
    }

    protected override bool CheckTriggered( FSMState state )
    {
        return m_triggered;
    }
}
