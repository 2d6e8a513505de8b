using System;
using System.Collections.Generic;

/// <summary>
/// Holds when the wrapped rule's condition does not. The machine activates and ticks the wrapped
/// rule along with this one.
/// </summary>
[Serializable]
public class FSMInvertRule : FSMRule
{
    private FSMRule m_rule;

    public FSMInvertRule(FSMRule rule) : base("not_" + rule.GetName())
    {
        m_rule = rule;
    }

    internal override void CollectRules(List<FSMRule> rules)
    {
        base.CollectRules(rules);
        m_rule.CollectRules(rules);
    }

    protected override bool CheckTriggered(FSMState state)
    {
        return !m_rule.CheckCondition(state);
    }
}
