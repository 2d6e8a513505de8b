/// <summary>
/// When the state starts, it assigns the role given to SetRole to this character in the Distributor
/// singleton, then finishes immediately.
/// </summary>
public class FSMChangeGroupRoleState : FSMState
{
    /// <summary>
    /// Until SetRole is called this holds the enum's default value.
    /// </summary>
    private Distributor.Role m_role;

    public FSMChangeGroupRoleState( string name ) : base( name ) 
    {
    }

    public override bool IsFinished()
    {
        return true;
    }

    public void SetRole( Distributor.Role role )
    {
        m_role = role;
    }

    public override void OnStateStarted()
    {
        base.OnStateStarted();

        SingletonManual<Distributor>.Instance.SetRole( GetCallback().GetChar(), m_role );
    }
}
