using UnityEngine;

/// <summary>
/// Правило состояния мертвого персонажа
/// </summary>
public class FSMDeadRule : FSMRule {

    public FSMDeadRule(string name) : base(name)
    {
    }

    /// <summary>
    /// Triggers whenever the own character is dead.
    /// </summary>
    protected override bool CheckTriggered(FSMState state)
    {
        return state.GetCallback().GetChar().GetHealth().IsDead();
    }
}
