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
        // Returns false when there is no target. Any non-normal state of the target counts as a
        // fight.
        var target = state.GetCallback().GetController().GetTarget();
        if (target == null)
            return false;
        Character character = target.GetCharacter();
        if (character == null)
            return false;

        // Triggers whenever the target's state is not normal.
        if (character.IsNormal())
            return false;

        return true;
    }
}
