/// <summary>
/// The rest of IController for Kolhid: targets and running work as for the other fighters; the
/// actions Kolhid has no animation for are reported and skipped.
/// </summary>
public partial class KolhidController
{
    /// <summary>
    /// The forward value goes straight into the MoveY state, scaled by 1.0.
    /// </summary>
    public void Run( float forward )
    {
        SetState( Action.MoveY, 1.0f * forward );
    }
    /// <summary>
    /// Keeps the Target wrapper and the state machine's target object in step; cutter is
    /// dereferenced, so it must not be null.
    /// </summary>
    public void SetTarget( Cutter cutter )
    {
        m_target = new Target( cutter );
        m_fsm.SetTarget( cutter.gameObject );
    }
    /// <summary>
    /// Clears both the wrapper and the state machine's target, as SetTarget sets both.
    /// </summary>
    public void ResetTarget()
    {
        m_target = null;
        m_fsm.SetTarget( null );
    }

    /// <summary>
    /// Each of these only hands Assert.Throw a message naming the action and changes no state.
    /// </summary>
    public void Attack2() { Assert.Throw( "KOLHID can't Attack2!" ); }
    public void Attack3() { Assert.Throw( "KOLHID can't Attack3!" ); }
    public void AttackR() { Assert.Throw( "KOLHID can't AttackR!" ); }
    public void AttackDR() { Assert.Throw( "KOLHID can't AttackDR!" ); }
    public void AttackUR() { Assert.Throw( "KOLHID can't AttackUR!" ); }
    public void AttackL() { Assert.Throw( "KOLHID can't AttackL!" ); }
    public void AttackDL() { Assert.Throw( "KOLHID can't AttackDL!" ); }
    public void AttackUL() { Assert.Throw( "KOLHID can't AttackUL!" ); }
    public void AttackU() { Assert.Throw( "KOLHID can't AttackU!" ); }
    public void AttackD() { Assert.Throw( "KOLHID can't AttackD!" ); }
    public void DodgeRight() { Assert.Throw( "KOLHID can't DodgeRight!" ); }
    public void DodgeLeft() { Assert.Throw( "KOLHID can't DodgeLeft!" ); }
    public void PressTrapButton() { Assert.Throw( "KOLHID can't PressTrapButton!" ); }
    public void PressCutterButton() { Assert.Throw( "KOLHID can't PressCutterButton!" ); }
    public void TakeWeapon() { Assert.Throw( "KOLHID can't TakeWeapon!" ); }
    public void Win() { Assert.Throw( "KOLHID can't Win!" ); }
    public void CastHealth() { Assert.Throw( "KOLHID can't CastHealth!" ); }
    public void CastSpeed() { Assert.Throw( "KOLHID can't CastSpeed!" ); }
    public void Roar() { Assert.Throw( "KOLHID can't Roar!" ); }
    public void Eat() { Assert.Throw( "KOLHID can't Eat!" ); }
    /// <summary>
    /// The action's enum name is joined into the message, so each action reports under its own
    /// name.
    /// </summary>
    public void DoAction( CharacterStateControllerHuman.Action action ) { Assert.Throw( "KOLHID can't " + action + "!" ); }
}
