/*
 * Fires at most once per m_cooldown seconds. It fires only while the character's health is at
 * least m_minHealth percent and the character stands at least m_minDistance from the SetTo
 * position. Tick adds time to m_current, and a failed health or distance check zeroes it, so the
 * cooldown counts from the last failure or trigger. With a 5 second cooldown checked every tick,
 * the rule fires after 5 seconds of meeting both conditions without a break.
 */
using System;
using UnityEngine;

[Serializable]
public class FSMNeutralFunnyRule : FSMRule
{
    [SerializeField] private float m_cooldown;
    [SerializeField] private float m_minDistance;
    [SerializeField] private float m_minHealth;
    private PositionProvider m_to;
    protected float m_current;

    public FSMNeutralFunnyRule()
    {
    }

    public FSMNeutralFunnyRule(string name) : base(name)
    {
    }

    public override void SetActive(bool active, FSMState state)
    {
        base.SetActive(active, state);
        m_current = 0.0f;
    }

    public void SetTo(PositionProvider to)
    {
        m_to = to;
    }

    public override void Tick(FSMState state, float delta)
    {
        base.Tick(state, delta);
        m_current += delta;
    }

    protected override bool CheckTriggered(FSMState state)
    {
        float curHealth = GetState().GetCallback().GetChar().GetHealth().GetCurrentHealthInPercent();
        if (curHealth < m_minHealth)
        {
            m_current = 0.0f;
            return false;
        }

        Vector3 fromPos= GetState().GetCallback().GetChar().GetPosition();
        Vector3 toPos = m_to.GetPosition();
        float currentDist = Vector3.Distance(fromPos, toPos);
        if (currentDist < m_minDistance)
        {
            m_current = 0.0f;
            return false;
        }

        if (m_current < m_cooldown)
        {
            return false;
        }
        m_current = 0.0f;
        return true;
    }
}
