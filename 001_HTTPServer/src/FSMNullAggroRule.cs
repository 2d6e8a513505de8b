/// <summary>
/// FSM ноль агрессии
/// </summary>
public class FSMNullAggroRule : FSMRule
{
    #region Constructors

    public FSMNullAggroRule(string name) : base(name)
    {
    }

    #endregion

    //--------------------------------------------------------------------------------------------------------------------------

    protected override bool CheckTriggered(FSMState state)
    {
        // Reads the owning state through GetState() rather than through the state argument.
        float aggroLevel = GetState().GetCallback().GetController().GetAggression();
        // Aggression at or below 0.001 counts as none: for example, 0.0005 triggers and 0.002 does
        // not.
        return aggroLevel <= 0.001f;
    }
}
