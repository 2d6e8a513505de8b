using System;

/// <summary>
/// Holds a result set from outside, for example by an event handler of the machine.
/// </summary>
[Serializable]
public class FSMSimpleRule : FSMRule
{
    private bool m_result = false;

    public FSMSimpleRule()
    {
        SetOnFinish(true);
    }

    public FSMSimpleRule(string name) : base(name)
    {
        SetOnFinish(true);
    }

    public void SetResult(bool result)
    {
        m_result = result;
    }

    public bool GetResult()
    {
        return m_result;
    }

    protected override bool CheckTriggered(FSMState state)
    {
        return m_result;
    }
}
