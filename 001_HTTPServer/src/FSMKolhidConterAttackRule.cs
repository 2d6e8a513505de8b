/*
 * Rule that fires once the controller's current target character starts an attack, provided the
 * FSMSimpleRule base check also passes.
 */
using UnityEngine;

public class FSMKolhidConterAttackRule : FSMSimpleRule
{
    bool m_triggered;

    public FSMKolhidConterAttackRule(string name) : base(name)
    {
        SetOnFinish(false);
    }

    public override void SetActive(bool active, FSMState state)
    {
        base.SetActive(active, state);

        // Subscribes to the target's attack event only while active and unsubscribes on
        // deactivation. The flag is cleared either way, so an attack seen before activation does
        // not count.
        if (active)
        {
            GetState().GetCallback().GetController().GetTarget().GetCharacter().EventAttackStarted += OnAttackStarted;
        }
        else
        {
            GetState().GetCallback().GetController().GetTarget().GetCharacter().EventAttackStarted -= OnAttackStarted;
        }

        m_triggered = false;
    }

    protected override bool CheckTriggered(FSMState state)
    {
        if (!base.CheckTriggered(state))
        {
            return false;
        }

        return m_triggered;
    }

    public void OnAttackStarted(Character current, PunchType type)
    {
        m_triggered = true;
    }
}
