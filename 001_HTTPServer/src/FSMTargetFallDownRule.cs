/// <summary>
/// FSM Таргет упал 
/// </summary>
public class FSMTargetFallDownRule : FSMRule
{
    #region Constructors

    public FSMTargetFallDownRule(string name) : base(name)
    {
    }

    #endregion

    //--------------------------------------------------------------------------------------------------------------------------

    protected override bool CheckTriggered(FSMState state)
    {
        // Returns false when no target object is present. The flying state is taken to mean the target was
        // knocked down.
        Target target = state.GetCallback().GetController().GetTarget();
        if (target == null || target.GetCharacter() == null)
            return false;

        return target.GetCharacter().StateIsFlying();
    }
}
