/// <summary>
/// FSM проверка атакует ли противник
/// </summary>
public class FSMTargetAttackRule : FSMRule
{
    #region Constructors

    public FSMTargetAttackRule(string name) : base(name)
    {
    }

    #endregion

    protected override bool CheckTriggered(FSMState state)
    {
        // Looks at our character's own opponent, not the controller's target. Triggers while that
        // opponent is attacking, and returns false when there is no opponent character.
        Target opponent = state.GetCallback().GetChar().GetOpponent();
        if (opponent == null)
            return false;

        if (opponent.GetCharacter() == null)
            return false;

        return opponent.GetCharacter().StateIsAttacking();
    }
}
