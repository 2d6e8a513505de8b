/// <summary>
/// FSM Таргет сейчас игрок
/// </summary>
public class FSMPlayerTargetRule : FSMRule
{
    #region Constructors

    public FSMPlayerTargetRule(string name) : base(name)
    {
    }

    #endregion

    //##############################################################################################################################

    #region Virtual methods

    protected override bool CheckTriggered(FSMState state)
    {
        // Triggers when the controller's target holds a character and that character is the
        // player. A missing target, or a target that holds no character, returns false.
        Target target = state.GetCallback().GetController().GetTarget();
        if (target == null)
            return false;

        if (target.GetCharacter() == null)
            return false;

        return target.GetCharacter().IsPlayer();
    }

    #endregion
}
