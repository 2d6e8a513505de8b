/*
 * Rule that fires once the lion has been damaged by a trap while the rule is active. It registers
 * itself as one of the lion's trap listeners on activation and unregisters on deactivation,
 * clearing the trigger each time.
 */
using UnityEngine;

public class FSMLionInTrapRule : FSMRule, ICharacterTrapListener
{
    bool m_triggered;

    public FSMLionInTrapRule(string name) : base(name)
    {}

    public override void SetActive (bool active, FSMState state)
    {
        base.SetActive(active, state);

        if (active)
        {
            GetState().GetCallback().GetChar().GetTrapListeners().AddListener(this);
        }
        else
        {
            GetState().GetCallback().GetChar().GetTrapListeners().RemoveListener(this);
        }

        m_triggered = false;
    }

    protected override bool CheckTriggered(FSMState state)
    {
        return m_triggered;
    }

    public void OnTrapDamaged(Character current, Trap trap, Punchable.PunchInfo punchInfo)
    {
        m_triggered = true;
    }

    /// <summary>
    /// Leaves the trigger untouched; only trap damage counts.
    /// </summary>
    public void OnTrapHandsOfFateSent()
    {
        
    }
}
