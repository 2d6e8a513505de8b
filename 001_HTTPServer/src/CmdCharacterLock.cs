/*
 * Applies a lock-on from one character to a target human. Validation rejects a target that is the
 * attacker itself; execution then sets the distributor target and the lock, and finally passes the
 * command to EventAfterExecute subscribers.
 */
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;
using System;
using System.Collections.Generic;

public class CmdCharacterLock : CmdHandler<CmdCharacterLockDesc>
{
    public override bool Validate()
    {
        bool isValid = base.Validate();
        
        MultiPlayerManager m = SingletonGameObject<MultiPlayerManager>.Instance;       

        isValid &= this.ValidateHumanIndex(m_desc.CharacterIndex);
        isValid &= this.ValidatePlayerId(m_desc.TargetCharacterId);

        // A character may not lock onto itself: the target's session index must differ from
        // CharacterIndex.
        isValid &= m.GetCurSession().GetHumanIndexById(m_desc.TargetCharacterId) != m_desc.CharacterIndex;

        return isValid;
    }

    public override void Execute()
    {
        base.Execute();
        MultiPlayerManager m = SingletonGameObject<MultiPlayerManager>.Instance;

        List<Character> characters = SingletonManual<CharacterManager>.Instance.GetCharacters();
        Character attacker = characters[m_desc.CharacterIndex];
        CharacterHuman target = m.GetCurSession().GetHumanById(m_desc.TargetCharacterId);

        SingletonManual<Distributor>.Instance.SetTarget(attacker, target);

        SingletonManual<LockManager>.Instance.Lock(attacker, new Target(target), true);

        if (EventAfterExecute != null)
            EventAfterExecute(m_desc);
    }

    /// <summary>
    /// Raised after each executed lock with the command data; it is null when nobody subscribes,
    /// hence the check in Execute.
    /// </summary>
    public static event Action<CmdCharacterLockDesc> EventAfterExecute;
}
