/// <summary>
/// Eating state that asks the controller to eat on every tick and finishes once the character is
/// punched. The punch handler is attached on start and detached on finish, so only hits taken
/// during this state end it.
/// </summary>
public class FSMLionEatingState : FSMState
{
    bool m_finished;

    public FSMLionEatingState(string name) : base(name) {}

    public override bool IsFinished()
    {
        return m_finished;
    }

    public override bool IsTransit()
    {
        return false;
    }

    public override void Tick(float delta)
    {
        base.Tick(delta);

        GetCallback().GetController().Eat();
    }

    public override void OnStateStarted()
    {
        base.OnStateStarted();

        // Cleared before subscribing, so a punch from an earlier run does not end this one.
        m_finished = false;

        GetCallback().GetChar().EventCharacterPunched += OnCharacterPunched;
    }

    public override void OnStateFinished()
    {
        GetCallback().GetChar().EventCharacterPunched -= OnCharacterPunched;

        base.OnStateFinished();
    }

    public void OnCharacterPunched(Character current, Character attacker, Punchable.PunchInfo sendPunchInfo)
    {
        m_finished = true;
    }
}
