using System;

/// <summary>
/// Always holds, once its state has finished: the fallback transition of a state.
/// </summary>
[Serializable]
public class FSMTrueRule : FSMRule
{
    public FSMTrueRule()
    {
        SetOnFinish(true);
    }

    public FSMTrueRule(string name) : base(name)
    {
        SetOnFinish(true);
    }

    protected override bool CheckTriggered(FSMState state)
    {
        return true;
    }
}
