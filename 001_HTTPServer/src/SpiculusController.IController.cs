/// <summary>
/// The rest of IController for Spiculus: targets and running work as for the other fighters; the
/// actions Spiculus has no animation for are reported and skipped.
/// </summary>
public partial class SpiculusController
{
    /// <summary>
    /// The forward amount becomes the MoveY state value unchanged; for example, 0.5 sets MoveY to
    /// 0.5.
    /// </summary>
    public void Run( float forward )
    {
        SetState( Action.MoveY, 1.0f * forward );
    }
    /// <summary>
    /// The target is kept in two places: the controller's own Target wrapper and the state
    /// machine's GameObject. Both must change together, and cutter must not be null because its
    /// gameObject is read.
    /// </summary>
    public void SetTarget( Cutter cutter )
    {
        m_target = new Target( cutter );
        m_fsm.SetTarget( cutter.gameObject );
    }
    /// <summary>
    /// Clears both copies set in SetTarget so they stay in step.
    /// </summary>
    public void ResetTarget()
    {
        m_target = null;
        m_fsm.SetTarget( null );
    }

    /// <summary>
    /// Each of these actions only calls Assert.Throw with its own name in the message and changes
    /// no state.
    /// </summary>
    public void AttackCombo3() { Assert.Throw( "SPICULUS can't AttackCombo3!" ); }
    public void AttackR() { Assert.Throw( "SPICULUS can't AttackR!" ); }
    public void AttackDR() { Assert.Throw( "SPICULUS can't AttackDR!" ); }
    public void AttackUR() { Assert.Throw( "SPICULUS can't AttackUR!" ); }
    public void AttackL() { Assert.Throw( "SPICULUS can't AttackL!" ); }
    public void AttackDL() { Assert.Throw( "SPICULUS can't AttackDL!" ); }
    public void AttackUL() { Assert.Throw( "SPICULUS can't AttackUL!" ); }
    public void DodgeRight() { Assert.Throw( "SPICULUS can't DodgeRight!" ); }
    public void DodgeLeft() { Assert.Throw( "SPICULUS can't DodgeLeft!" ); }
    public void PressTrapButton() { Assert.Throw( "SPICULUS can't PressTrapButton!" ); }
    public void PressCutterButton() { Assert.Throw( "SPICULUS can't PressCutterButton!" ); }
    public void TakeWeapon() { Assert.Throw( "SPICULUS can't TakeWeapon!" ); }
    public void CastHealth() { Assert.Throw( "SPICULUS can't CastHealth!" ); }
    public void Roar() { Assert.Throw( "SPICULUS can't Roar!" ); }
    public void Eat() { Assert.Throw( "SPICULUS can't Eat!" ); }
    /// <summary>
    /// The message is built from the action value's name, so each skipped action is reported by
    /// name.
    /// </summary>
    public void DoAction( CharacterStateControllerHuman.Action action ) { Assert.Throw( "SPICULUS can't " + action + "!" ); }
}
