/// <summary>
/// Правило проверки роли в групповом расладе
/// </summary>
public class FSMGroupRoleRule : FSMRule
{
    Distributor.Role m_role = Distributor.Role.Active;

    /// <summary>
    /// The rule's name is built from the role. It triggers while the Distributor assigns this role
    /// to the state's character.
    /// </summary>
    public FSMGroupRoleRule(Distributor.Role role) : base("group_rule: " + role)
    {
        m_role = role;
    }

    protected override bool CheckTriggered(FSMState state)
    {
        return SingletonManual<Distributor>.Instance.GetRole(state.GetCallback().GetChar()) == m_role;
    }
}
