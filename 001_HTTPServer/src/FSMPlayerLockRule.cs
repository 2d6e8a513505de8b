/// <summary>
/// FSM Правило блокировки игрока
/// </summary>
public class FSMPlayerLockRule : FSMRule
{
    #region Constructors

    /// <summary>
    /// This is the base lock rule; FSMNotActivePlayerLockRule adds a role check before running this
    /// test.
    /// </summary>
    public FSMPlayerLockRule(string name) : base(name)
    {
    }

    #endregion

    //##############################################################################################################################

    #region Virtual methods

    protected override bool CheckTriggered(FSMState state)
    {
        // Triggers only when our target is a player whose current opponent is our own character.
        // For example, a player fighting another AI returns false.
        Target target = state.GetCallback().GetController().GetTarget();
        Character character = target.GetCharacter();
        if (character == null || character.IsPlayer() == false)
            return false;

        if (character.GetOpponent() == null)
            return false;

        if (character.GetOpponent().GetCharacter() != state.GetCallback().GetChar())
            return false;

        return true;
    }

    #endregion
}
