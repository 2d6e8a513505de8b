/// <summary>
/// FSM Таргет под львом
/// </summary>
public class FSMTargetUnderLionState : FSMState
{
    #region Constructors

    public FSMTargetUnderLionState(string name) : base(name)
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
        // The state is finished and transit at once, so it only plays its voice line on start and
        // then hands control on.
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
        base.OnStateStarted();
        // Plays the TargetLionAttack voice on our own character, not on the target.
        GetCallback().GetChar().PlayVoice(VoiceController.VoiceType.TargetLionAttack);
    }

    #endregion
}
