/// <summary>
/// FSM Игрок вышел за серкулярку
/// </summary>
public class FSMPlayerOutOfCutterRule : FSMRule
{
    #region Constructors

    public FSMPlayerOutOfCutterRule(string name) : base(name) { }

    #endregion

    //##############################################################################################################################

    #region Virtual methods

    /// <summary>
    /// Включить рестарт таргета
    /// </summary>
    protected override bool CheckTriggered(FSMState state)
    {
        // While the player stays inside the cutter radius, the rule does not trigger.
        if (SingletonManual<CutterManager>.Instance.IsInCutterRadius(SingletonManual<CharacterManager>.Instance.GetPlayer()))
            return false;

        // Each check that finds the player outside has a side effect: the Distributor is asked to
        // pick a cutter target for our character before the rule reports true.
        SingletonManual<Distributor>.Instance.FindTargetCutter(state.GetCallback().GetChar());
        return true;
    }

    #endregion
}
