using System;
using UnityEngine;

/// <summary>
/// Fires with a set chance (0..1), drawn once its state has finished.
/// </summary>
[Serializable]
public class FSMRandomRule : FSMRule
{
    [SerializeField]
    private float m_chance = 0.5f;

    public FSMRandomRule()
    {
        SetOnFinish(true);
    }

    public FSMRandomRule(string name) : base(name)
    {
        SetOnFinish(true);
    }

    protected override bool CheckTriggered(FSMState state)
    {
        // A zero chance never fires, even on a draw of exactly 0.
        if (m_chance <= 0.0f)
        {
            return false;
        }

        return UnityEngine.Random.Range(0.0f, 1.0f) <= m_chance;
    }
}
