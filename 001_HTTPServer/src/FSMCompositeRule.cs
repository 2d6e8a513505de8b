using System;
using System.Collections.Generic;

/// <summary>
/// Joins several rules: by default all must hold (AND); with OR any one is enough. Each part is
/// checked with its own finish setting, in the order added, stopping once the answer is known.
/// </summary>
[Serializable]
public class FSMCompositeRule : FSMRule
{
    public enum Operation
    {
        Operation_AND,
        Operation_OR,
    }

    private List<FSMRule> m_rules = new List<FSMRule>();
    private Operation m_operation = Operation.Operation_AND;

    public FSMCompositeRule()
    {
    }

    public FSMCompositeRule(string name) : base(name)
    {
    }

    public void AddRule(FSMRule rule)
    {
        m_rules.Add(rule);
    }

    public void SetOperation(Operation operation)
    {
        m_operation = operation;
    }

    internal override void CollectRules(List<FSMRule> rules)
    {
        base.CollectRules(rules);
        for (int i = 0; i < m_rules.Count; i++)
        {
            m_rules[i].CollectRules(rules);
        }
    }

    protected override bool CheckTriggered(FSMState state)
    {
        bool any = m_operation == Operation.Operation_OR;
        for (int i = 0; i < m_rules.Count; i++)
        {
            if (m_rules[i].IsTriggered(state) == any)
            {
                return any;
            }
        }

        // AND of no rules holds, OR of no rules does not.
        return !any;
    }
}
