/// <summary>
/// Fires when the crowd controller's triumph flag is set, clearing it so each set fires once.
/// </summary>
public class FSMCrowdTriumphRule : FSMRule
{
	public FSMCrowdTriumphRule() : base("crowd_triumph_rule")
	{
		SetOnFinish(false);
	}

	protected override bool CheckTriggered (FSMState state)
	{
		if (state.GetCallback().GetCrowdController().GetTriumph())
		{
			state.GetCallback().GetCrowdController().SetTriumph(false);
			return true;
		}
		return false;
	}
}
