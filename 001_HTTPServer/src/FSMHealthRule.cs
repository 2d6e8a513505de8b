using System;
using UnityEngine;

/// <summary>
/// Правило по допустимому уровню жизни
/// </summary>
[Serializable]
public class FSMHealthRule : FSMRule
{
    public enum Operation
    {
        Less,
        Greater
    }

    [SerializeField] private Operation m_type = Operation.Less;
    [SerializeField] private float m_health = 30.0f;

    public FSMHealthRule(string name) : base(name)
    {

    }

    protected override bool CheckTriggered(FSMState state)
    {
        // Health is compared in percent, so m_health is 0 to 100.
        float charHealth = GetState().GetCallback().GetChar().GetHealth().GetCurrentHealthInPercent();
        if (m_type == Operation.Less) // Если пришедшие очки жизни меньше порогового значения
        {
            return charHealth < m_health;
        }

        if (m_type == Operation.Greater) // Если пришедшие очки жизни больше порогового значения
        {
            return charHealth > m_health;
        }
        // Only reached by an enum value outside Less and Greater.
        Assert.Throw("Error!");
        return false;
    }
}
