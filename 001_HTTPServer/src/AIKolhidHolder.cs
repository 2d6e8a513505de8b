/*
 * Wraps a serialized KolhidFSM so that a controller can drive it through the FSMHolder contract as
 * a component. Init sets the callback before the FSM's state starts. DeInit finishes the state
 * while the callback is still set, and then clears it. Ticks, targets, move points and resets pass
 * straight through to the FSM.
 */
using UnityEngine;

public class AIKolhidHolder : FSMHolder 
{
    [SerializeField]
    protected KolhidFSM m_fsm = new KolhidFSM();

    public override void Init(FSMCallback callback)
    {
        m_fsm.SetCallback(callback);
        m_fsm.OnStateStarted();
    }

    public override void DeInit()
    {
        m_fsm.OnStateFinished();
        m_fsm.SetCallback(null);
    }

    public override void Tick(float delta)
    {
        m_fsm.Tick(delta);
    }

    public override void SetTarget(GameObject target)
    {
        m_fsm.SetTarget(target);
    }

    public override void SetMovePoint(GameObject point)
    {
        m_fsm.SetMovePoint(point);
    }

    public override void SetMovePoint(GameObject point, bool run)
    {
        m_fsm.SetMovePoint(point, run);
    }

    public override void SetDefendedCutter(GameObject target)
    {
        Assert.Throw("DRUID can't defend Cutters!");
    }

    public override void Reset()
    {
        m_fsm.Reset();
    }
}
