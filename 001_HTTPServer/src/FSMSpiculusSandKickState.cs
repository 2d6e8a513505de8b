/// <summary>
/// State that requests the special attack on every tick where the combo controller has no queued
/// next action. It finishes when that controller reports a penalty.
/// </summary>
public class FSMSpiculusSandKickState : FSMState
{
    public FSMSpiculusSandKickState(string name) : base(name) {}

    public override bool IsFinished()
    {
        return GetCallback().GetChar().GetComboController().IsPenalty();
    }

    public override bool IsTransit()
    {
        return false;
    }

    public override void Tick(float delta)
    {
        base.Tick(delta);

        if (GetCallback().GetChar().GetComboController().GetNextAction() == null)
        {
            GetCallback().GetController().AttackSpecial();
        }
    }
}
