/// <summary>
/// Transit state that finishes at once. On start it asks the LockManager to lock the lion onto the
/// controller's current target.
/// </summary>
public class FSMLionLockState : FSMState
{
    public FSMLionLockState(string name) : base(name) {}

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

        SingletonManual<LockManager>.Instance.Lock(GetCallback().GetChar(), GetCallback().GetController().GetTarget(), false); 
    }
}
