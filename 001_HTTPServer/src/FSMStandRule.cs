/// <summary>
/// FSM стоит rule
/// </summary>
public class FSMStandRule : FSMRule
{
    #region Constructors

    public FSMStandRule(string name) : base(name)
    {
    }

    #endregion

    protected override bool CheckTriggered(FSMState state)
    {
        // Triggers while our own character is in its standing state, checked again on every call.
        return state.GetCallback().GetChar().StateIsStanding();
    }
}
