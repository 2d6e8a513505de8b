/// <summary>
/// FSM Цель потеряла сознание
/// </summary>
public class FSMTargetFaintRule : FSMRule
{
    #region Constructors

    public FSMTargetFaintRule(string name) : base(name) { }

    #endregion

    //##############################################################################################################################

    #region Virtual methods

    protected override bool CheckTriggered(FSMState state)
    {
        Target target = state.GetCallback().GetController().GetTarget();
        // Checks the controller's target; a missing target, or a target without a character,
        // returns false.
        if (target == null)
            return false;

        if (target.GetCharacter() == null)
            return false;

        // Death takes priority: a dead target returns false even if it is also reported as
        // fainted.
        if (target.GetCharacter().GetHealth().IsDead())
            return false;

        if (target.GetCharacter().GetHealth().IsFaint())
            return true;

        return false;
    }

    #endregion
}
