/// <summary>
/// FSM Игрок ударил
/// </summary>
public class FSMPlayerHitRule : FSMRule
{
    #region Parametres

    /// <summary>
    /// Set by OnCharacterPunched and read by CheckTriggered. SetActive clears it on every call, so
    /// it reports only hits since the last activation change.
    /// </summary>
    private bool m_triggered = false;

    #endregion

    //##############################################################################################################################

    #region Constructors

    public FSMPlayerHitRule(string name) : base(name) { }

    #endregion

    //##############################################################################################################################

    #region Virtual methods

    /// <summary>
    /// Вызывается изменения состояния правила
    /// </summary>
    /// <param name="active">Если true то правило активно, иначе происходит выход из правила</param>
    /// <param name="state">Это состояние которое содержит правило</param>
    public override void SetActive(bool active, FSMState state)
    {
        base.SetActive(active, state);
        m_triggered = false;
        // Subscribes only while active and unsubscribes on deactivation, so punches that land
        // outside the state are not counted.
        if (active)
        {
            GetState().GetCallback().GetChar().EventCharacterPunched += OnCharacterPunched;
        }
        else
        {
            GetState().GetCallback().GetChar().EventCharacterPunched -= OnCharacterPunched;
        }
    }

    protected override bool CheckTriggered(FSMState state)
    {
        return m_triggered;
    }

    #endregion

    //##############################################################################################################################

    #region Events

    public void OnCharacterPunched(Character current, Character attacker, Punchable.PunchInfo sendPunchInfo)
    {
        // Each guard below returns early and leaves the flag unchanged; only a hit that passes all
        // of them sets it.
        if (attacker.IsPlayer() == false)
            return;

        // Characters that hold the Active role are skipped.
        Distributor.Role role = SingletonManual<Distributor>.Instance.GetRole(GetState().GetCallback().GetChar());
        if (role == Distributor.Role.Active)
            return;

        Target targetTarget = GetState().GetCallback().GetController().GetTarget();
        // Our controller's target must be a player character.
        if (targetTarget == null || targetTarget.GetCharacter() == null || targetTarget.GetCharacter().IsPlayer() == false)
            return;

        if (attacker.GetOpponent() == null)
            return;

        // The attacking player's current opponent must be our own character.
        if (attacker.GetOpponent().GetCharacter() != GetState().GetCallback().GetChar())
            return;

        // A dead character is not triggered by hits that arrive after death.
        if (GetState().GetCallback().GetChar().GetHealth().IsDead())
            return;

        m_triggered = true;
    }

    #endregion
}
