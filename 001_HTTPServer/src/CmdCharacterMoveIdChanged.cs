/*
 * On the client, forces the indexed character's normal locomotion mode to the move id carried by
 * the command.
 */
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;
using System.Collections.Generic;

public class CmdCharacterMoveIdChanged : CmdHandler<CmdCharacterMoveIdChangedDesc>
{
    public override bool Validate()
    {
        bool v = base.Validate();

        v &= this.ValidateCharacterIndex(m_desc.CharacterIndex, false);
        v &= this.CheckForClient();

        return v;
    }

    public override void Execute()
    {
        base.Execute();

        List<Character> characters = SingletonManual<CharacterManager>.Instance.GetCharacters();
        // The cast below assumes the character at this index has human locomotion.
        Character c = characters[m_desc.CharacterIndex];
        (c.GetLocomotion() as CharacterLocomotionHuman).GetModeNormal().ForceChangeMoveId(m_desc.MoveId);
    }    
}
