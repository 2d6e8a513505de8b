/// <summary>
/// Правило перехода из состояния состояния
/// </summary>
public class FSMCutterStateRule : FSMRule
{
    private Cutter.StatueStates m_state;

	public FSMCutterStateRule(string name, Cutter.StatueStates state) : base(name)
	{
        m_state = state;
	}

    /// <summary>
    /// Triggers only when the controller's current target is a cutter whose state equals m_state.
    /// No target, or a target that is not a cutter, yields false.
    /// </summary>
    protected override bool CheckTriggered(FSMState state)
    {
        if (state.GetCallback().GetController().GetTarget() == null)
        {
            return false;
        }
        if (state.GetCallback().GetController().GetTarget().GetCutter() == null)
        {
            return false;
        }
        return state.GetCallback().GetController().GetTarget().GetCutter().GetState() == m_state;
    }
}
