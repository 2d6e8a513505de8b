/// <summary>
/// FSM Правило типа ловушки
/// </summary>
public class FSMTrapTypeRule : FSMRule
{
    /// <summary>
    /// Stays at Trap.Type.Number until SetType changes it.
    /// </summary>
    private Trap.Type m_type = Trap.Type.Number;

    #region Constructors

    public FSMTrapTypeRule(string name) : base(name) { }

    #endregion

    protected override bool CheckTriggered(FSMState state)
    {
        // Only human characters are checked: their last trap must be of m_type and still active;
        // any other character returns false.
        if(state.GetCallback().GetChar().IsHuman())
            return state.GetCallback().GetChar().GetLastTrap().GetTrapType() == m_type && state.GetCallback().GetChar().GetLastTrap().IsActive();

        return false;
    }

    public void SetType(Trap.Type type)
    {
        m_type = type;
    }
}
