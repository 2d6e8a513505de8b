/// <summary>
/// Transit state that finishes immediately after asking the controller to reset its target.
/// </summary>
public class FSMLionResetTargetState : FSMState
{
    public FSMLionResetTargetState(string name) : base(name) {}

    public override bool IsFinished()
    {
        return true;
    }

    public override bool IsTransit()
    {
        return true;
    }

    public override void OnStateStarted()
    {
        base.OnStateStarted();

        GetCallback().GetController().ResetTarget();
    }
}
