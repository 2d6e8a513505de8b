/// <summary>
/// Sand-kick block state that requests AttackU each tick until the deceptive-strike state appears.
/// It then finishes on the first tick after that state ends. Both flags are cleared on each start.
/// </summary>
public class FSMSpiculusSandKickBlockState : FSMState
{
    bool m_finished;
    bool m_started;

    public FSMSpiculusSandKickBlockState(string name) : base(name) {}

    public override bool IsFinished()
    {
        return m_finished;
    }

    public override bool IsTransit()
    {
        return false;
    }

    public override void OnStateStarted()
    {
        base.OnStateStarted();

        m_finished = false;
        m_started = false;
    }

    public override void Tick(float delta)
    {
        base.Tick(delta);

        if (!m_started)
        {
            GetCallback().GetController().AttackU();
        }

        bool attackStarted = GetCallback().GetChar().StateIsDeceptiveStrike();
        if (attackStarted)
        {
            m_started = true;
        }
        else if (m_started)
        {
            m_finished = true;
        }
    }
}
