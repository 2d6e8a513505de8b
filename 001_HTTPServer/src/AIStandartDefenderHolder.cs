/*
 * Adapts a serialized StandartDefender machine to FSMHolder by forwarding every call, including
 * SetDefendedCutter, which the other holders here reject. Init installs the callback before
 * starting the machine. DeInit finishes it before clearing the callback, so both state hooks run
 * while a callback is set.
 */
using UnityEngine;

public class AIStandartDefenderHolder : FSMHolder
{
    [SerializeField]
    protected StandartDefender m_fsm = new StandartDefender();

    public override void Init( FSMCallback callback )
    {
        m_fsm.SetCallback(callback);
        m_fsm.OnStateStarted();
    }
    public override void DeInit()
    {
        m_fsm.OnStateFinished();
        m_fsm.SetCallback(null);
    }
    public override void Tick( float delta )
    {
        m_fsm.Tick( delta );
    }

    public override void SetTarget( GameObject target )
    {
        m_fsm.SetTarget( target );
    }
    public override void SetMovePoint( GameObject point )
    {
        m_fsm.SetMovePoint(point);
    }
    public override void SetMovePoint( GameObject point, bool run )
    {
        m_fsm.SetMovePoint( point, run );
    }

    public override void SetDefendedCutter( GameObject target )
    {
        m_fsm.SetDefendedCutter( target );
    }
    public override void Reset()
    {
        m_fsm.Reset();
    }
}
