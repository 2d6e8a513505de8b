/// <summary>
/// FSM Игрок потерял сознание
/// </summary>
public class FSMPlayerFaintRule : FSMRule
{
    #region Constructors

    /// <summary>
    /// Конструктор
    /// </summary>
    public FSMPlayerFaintRule(string name) : base(name)
    {
    }

    #endregion

    //##############################################################################################################################

    #region Virtual methods

    protected override bool CheckTriggered(FSMState state)
    {
        // Checks the player from CharacterManager, not this state's target.
        Character player = SingletonManual<CharacterManager>.Instance.GetPlayer();
        // A dead player never counts as fainted, even if its health also reports faint.
        if (player.GetHealth().IsDead())
            return false;

        if (player.GetHealth().IsFaint())
            return true;

        return false;
    }

    #endregion
}
