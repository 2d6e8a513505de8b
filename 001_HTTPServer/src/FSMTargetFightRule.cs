/// <summary>
/// FSM есть драка
/// </summary>
public class FSMTargetFightRule : FSMRule
{
    #region Constructors

    public FSMTargetFightRule(string name) : base(name)
    {
    }

    #endregion

    protected override bool CheckTriggered(FSMState state)
    {
        // Assumes a target object is present. Any non-normal state of the target counts as a
        // fight.
        Character character = state.GetCallback().GetController().GetTarget().GetCharacter();
        if (character == null)
            return false;

        // Triggers whenever the target's state is not normal.
        if (character.IsNormal())
            return false;

        return true;
    }
}
