/// <summary>
/// FSM Проверка блокирует ли игрок
/// </summary>
public class FSMTargetBlockRule : FSMRule
{
    #region Constructors

    public FSMTargetBlockRule(string name) : base(name)
    {
    }

    #endregion

    protected override bool CheckTriggered(FSMState state)
    {
        // Uses our character's own opponent rather than the controller's target. Triggers while
        // that opponent is blocking, and returns false when no opponent character exists.
        Target opponent = state.GetCallback().GetChar().GetOpponent();
        if (opponent == null)
            return false;

        if (opponent.GetCharacter() == null)
            return false;

        return opponent.GetCharacter().StateIsBlocking();
    }
}
