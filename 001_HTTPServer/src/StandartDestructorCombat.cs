/*
 * Combat sub-machine that runs a single cutter combat state and locks the character on its
 * controller's target while active. OnStateStarted locks before the base start. OnStateFinished
 * unlocks and resets the base colour after the base finish, so the lock covers the whole time the
 * state is running.
 */
using UnityEngine;

[System.Serializable]
public class StandartDestructorCombat : CombatCommon
{
    [SerializeField]
    private AIFSMCombatCutter m_cutterCombat;

    public StandartDestructorCombat(string name) : base(name)
    {
        m_cutterCombat = new AIFSMCombatCutter(name + "_cutter");
        AddState(m_cutterCombat);

        AddRuleToState(m_init, m_cutterCombat, m_trueRule);
    }

    public override void OnStateStarted()
    {
        SingletonManual<LockManager>.Instance.Lock(GetCallback().GetChar(), GetCallback().GetController().GetTarget(), false);
        base.OnStateStarted();
    }

    public override void OnStateFinished()
    {
        base.OnStateFinished();
        SingletonManual<LockManager>.Instance.Unlock(GetCallback().GetChar(), false);
        GetCallback().GetChar().ResetBaseColor();
    }

    /// <summary>
    /// Also forwards the provider to the inner cutter state, which the constructor creates without
    /// one.
    /// </summary>
    public override void SetTarget(MoveTargetProvider target)
    {
        base.SetTarget(target);
        m_cutterCombat.SetTarget(target);
    }
}
