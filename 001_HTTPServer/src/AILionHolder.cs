/*
 * Adapts a serialized LionFSM to the FSMHolder interface by forwarding each call to it. Init
 * installs the callback before starting the machine. DeInit finishes the machine before clearing
 * the callback, so both state hooks run while a callback is set.
 */
using UnityEngine;

public class AILionHolder : FSMHolder
{
    [SerializeField]
    protected LionFSM m_fsm = new LionFSM();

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
        m_fsm.SetMovePoint( point );
    }
    public override void SetMovePoint( GameObject point, bool run )
    {
        m_fsm.SetMovePoint( point, run );
    }
    public override void SetDefendedCutter( GameObject target )
    {
        // This holder calls Assert.Throw here instead of forwarding cutter defence to its machine.
        Assert.Throw( "DRUID can't defend Cutters!" );
    }
    public override void Reset()
    {
        m_fsm.Reset();
    }
}
