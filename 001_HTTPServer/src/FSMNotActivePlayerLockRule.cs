/// <summary>
/// FSM не активный игрок для локвания rule
/// </summary>
public class FSMNotActivePlayerLockRule : FSMPlayerLockRule
{
    #region Constructors

    public FSMNotActivePlayerLockRule(string name) : base(name)
    {
    }

    #endregion

    /// <summary>
    /// Runs the same test as the player lock rule, except that it never fires while the Distributor
    /// gives our character the Active role.
    /// </summary>
    protected override bool CheckTriggered(FSMState state)
    {
        if (SingletonManual<Distributor>.Instance.GetRole(state.GetCallback().GetChar()) == Distributor.Role.Active)
            return false;

        return base.CheckTriggered(state);
    }
}
