/// <summary>
/// Rule that fires while the lion has an opponent.
/// </summary>
public class FSMLionLockedRule : FSMRule
{
    public FSMLionLockedRule(string name) : base(name)
    {}

    protected override bool CheckTriggered(FSMState state)
    {
        return state.GetCallback().GetChar().GetOpponent() != null;
    }
}
