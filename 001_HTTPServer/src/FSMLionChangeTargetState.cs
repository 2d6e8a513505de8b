/// <summary>
/// Transit state that finishes at once. On start it reads the controller's target character and
/// returns early when there is none or it is dead.
/// </summary>
public class FSMLionChangeTargetState : FSMState
{
    public FSMLionChangeTargetState(string name) : base(name) {}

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

        Character target = GetCallback().GetController().GetTarget().GetCharacter();

        if (target == null)
        {
            return;
        }

        if (target.GetHealth().IsDead())
        {
            return;
        }
    }
}
