/*
 * Sets or clears a human's opponent target, where a target id of -1 clears it. A real target also
 * drops the forced MoveY state and, for the player, resets pressed input along with the target.
 * EventAfterExecute subscribers hear about each executed command.
 */
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;
using System;
using System.Collections.Generic;

public class CmdCharacterTargetOpp : CmdHandler<CmdCharacterTargetOppDesc>
{
    public override bool Validate()
    {
        bool isValid = base.Validate();

        isValid &= this.ValidateHumanIndex(m_desc.CharacterIndex);
        // -1 is accepted as the clear-target value and skips the player id check.
        isValid &= m_desc.TargetCharacterId == -1 || this.ValidatePlayerId(m_desc.TargetCharacterId);

        return isValid;
    }

    public override void Execute()
    {
        base.Execute();
        MultiPlayerManager m = SingletonGameObject<MultiPlayerManager>.Instance;

        List<Character> characters = SingletonManual<CharacterManager>.Instance.GetCharacters();

        // A new Target wraps the human found by id; null stands for no target and is passed on as
        // it is.
        Target target = m_desc.TargetCharacterId == -1 ? null : new Target(m.GetCurSession().GetHumanById(m_desc.TargetCharacterId));

        CharacterHuman c = characters[m_desc.CharacterIndex] as CharacterHuman;
        CharacterStateControllerHuman controller = c.GetStateController();
        controller.SetTargetOpp(target, true);

        if (target != null)
        {
            controller.SetForceState(CharacterStateControllerHuman.Action.MoveY, false);
            if (c.IsPlayer())
            {
                (controller as CharacterStateControllerPlayer).SetTargetOppAndResetPressed(target, true);
            }
        }

        if (EventAfterExecute != null)
            EventAfterExecute(m_desc);
    }

    public static event Action<CmdCharacterTargetOppDesc> EventAfterExecute;
}
