/// <summary>
/// FSM Цель имеет других противников
/// </summary>
public class FSMTargetHasOtherOpponnentsRule : FSMRule
{
    #region Constructors

    public FSMTargetHasOtherOpponnentsRule(string name) : base(name) { }

    #endregion

    //##############################################################################################################################

    #region Virtual methods

    protected override bool CheckTriggered(FSMState state)
    {
        Target target = state.GetCallback().GetController().GetTarget();
        if (target == null || target.GetCharacter() == null)
            return false;

        // Player targets never count; only an AI target can have another opponent here.
        if (target.GetCharacter().IsPlayer())
            return false;

        // Asks the Distributor whom our target is itself assigned to. The rule triggers when that
        // is some other character, for example when our target is busy with another AI.
        Character ourTarget = SingletonManual<Distributor>.Instance.GetTarget(target.GetCharacter());
        // A target that the Distributor has not assigned to anyone returns false.
        if (ourTarget == null)
            return false;

        if (ourTarget != state.GetCallback().GetChar())
            return true;

        return false;
    }

    #endregion
}
