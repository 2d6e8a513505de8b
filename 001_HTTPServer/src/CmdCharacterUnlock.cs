/*
 * Releases a human's lock-on: its opponent target is cleared, its distributor target is reset and
 * its LockManager lock is released.
 */
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;
using System.Collections.Generic;

public class CmdCharacterUnlock : CmdHandler<CmdCharacterUnlockDesc>
{
    public override bool Validate()
    {
        bool isValid = base.Validate();

        isValid &= this.ValidateHumanIndex(m_desc.CharacterIndex);

        return isValid;
    }

    public override void Execute()
    {
        base.Execute();

        List<Character> characters = SingletonManual<CharacterManager>.Instance.GetCharacters();
        Character attacker = characters[m_desc.CharacterIndex];

        // The attacker is read as a human, and ValidateHumanIndex is the only guard for this cast.
        CharacterHuman c = attacker as CharacterHuman;
        CharacterStateControllerHuman controller = c.GetStateController();
        controller.SetTargetOpp(null, true);
        SingletonManual<Distributor>.Instance.ResetTarget(c);
        SingletonManual<LockManager>.Instance.Unlock(attacker, true);
    }
}
