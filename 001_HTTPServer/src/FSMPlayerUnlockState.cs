/// <summary>
/// FSM Разблокировать игрока
/// </summary>
public class FSMPlayerUnlockState : FSMState
{
    #region Constructors

    public FSMPlayerUnlockState(string name) : base(name)
    {
    }

    #endregion

    //##############################################################################################################################
    //##############################################################################################################################

    #region Checks

    /// <summary>
    /// Is finished?
    /// </summary>
    public override bool IsFinished()
    {
        // The state is finished and transit at once, so it does its work on start and does not
        // hold.
        return true;
    }

    /// <summary>
    /// Is transit
    /// </summary>
    public override bool IsTransit()
    {
        return true;
    }

    #endregion

    //##############################################################################################################################

    #region Virtual methods

    /// <summary>
    /// On state started
    /// </summary>
    public override void OnStateStarted()
    {
        // Clears the auto lock first, then unlocks the current target character.
        base.OnStateStarted();
        SingletonManual<LockManager>.Instance.SetAutoLock(null);
        // The target is read without a null check, so a target must be set when this state is
        // entered.
        SingletonManual<LockManager>.Instance.Unlock(GetCallback().GetController().GetTarget().GetCharacter(), false);
    }

    #endregion
}
