/// <summary>
/// FSM Таргет под львом
/// </summary>
public class FSMTargetUnderLionRule : FSMRule
{
    /// <summary>
    /// This is the last character the rule fired for. The same character cannot fire twice in a
    /// row; it can fire again only after another character has fired.
    /// </summary>
    private Character m_oldTarget;

    #region Constructors

    public FSMTargetUnderLionRule(string name) : base(name)
    {
    }

    #endregion

    protected override bool CheckTriggered(FSMState state)
    {
        Target target = GetState().GetCallback().GetController().GetTarget();
        if (target == null)
            return false;

        if (target.GetCharacter() == null)
            return false;

        if (m_oldTarget == target.GetCharacter())
            return false;

        if (target.GetCharacter().IsPlayer() == false)
            return false;

        CharacterHuman player = target.GetCharacter() as CharacterHuman;
        if (player == null)
            return false;

        // Fires when the player target currently has a QTE lion. The target is remembered only at
        // this point, not on earlier returns.
        if (player.GetQTELion() == null)
            return false;

        m_oldTarget = target.GetCharacter();

        return true;
    }
}
