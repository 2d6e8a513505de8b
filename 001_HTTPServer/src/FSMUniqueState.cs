/*
 * Kick state that fires a random upper or lower attack and finishes after the character's attack
 * has begun and then ended. Tick retries the kick until one is accepted or an attack is seen.
 * While active, the state listens to the character's own punches, so an unblocked hit on a human
 * can redirect this character to the player.
 */
using System;
using UnityEngine.Assertions;
using UnityEngine;

[System.Serializable]
public class FSMUniqueState : FSMState
{
    bool m_finished;
    bool m_started;

    [SerializeField]
	private bool m_dontChangeTargetIfPlayer = true;

    public FSMUniqueState() {}
    public FSMUniqueState(string name) : base(name) {}

    public override bool IsFinished()
    {
        return m_finished;
    }

    public override bool IsTransit()
    {
        return false;
    }

    public override void Tick(float delta)
    {
        base.Tick(delta);

        if (!m_started)
        {
            if (DoKick())
            {
                m_started = true;
            }
        }

        bool attackStarted = GetCallback().GetChar().StateIsAttacking();
        if (attackStarted)
        {
            m_started = true;
        }
        else if (m_started)
        {
            m_finished = true;
        }
    }

    bool DoKick()
    {
        int attackType = UnityEngine.Random.Range(0, 2);

        switch(attackType)
        {
            case 0:
                GetCallback().GetController().AttackU();
                // After requesting the action, returns whether it was allowed, that is, not
                // disabled.
                return !GetCallback().GetController().StateIsDisabled(CharacterStateControllerHuman.Action.AttackU);
            case 1:
                GetCallback().GetController().AttackD();
                return !GetCallback().GetController().StateIsDisabled(CharacterStateControllerHuman.Action.AttackD);
            default: 
                // Not reached, since Range(0, 2) yields only 0 or 1.
                Assert.Throw("Unknown attack type!");
                return false;
        }
    }

    public override void OnStateStarted()
    {
        base.OnStateStarted();

        GetCallback().GetChar().EventCharacterPunch += OnCharacterPunch;

        // The flags are cleared after this kick, so its result is not kept, and Tick keeps trying
        // kicks until m_started is set.
        DoKick();
        m_finished = false;
        m_started = false;
    }

    public override void OnStateFinished()
    {
        GetCallback().GetChar().EventCharacterPunch -= OnCharacterPunch;

        base.OnStateFinished();
    }

    public void OnCharacterPunch(Character current, Character target, Punchable.PunchInfo sendPunchInfo)
    {
        if (target.IsPlayer() && m_dontChangeTargetIfPlayer)
        {
            return;
        }

	    if (!target.IsHuman())
        {
            return;
        }

        // Only an unblocked hit, with the player alive and not engaged by any opponent, makes the
        // Distributor point this character at the player.
        if (!sendPunchInfo.m_beBlocked)
        {
            Character player = SingletonManual<CharacterManager>.Instance.GetPlayer();
		    
            if (player.GetHealth().IsDead())
            {
			    return;
		    }

            if(!SingletonManual<Distributor>.Instance.HasOpponents(player))
            {
                SingletonManual<Distributor>.Instance.SetTarget(GetCallback().GetChar(), player);
            }
		    
        }
	}
}
