/*
 * Applies a networked hit to a character. The command's punch data is copied into a fresh
 * PunchInfo and passed to TakeHit. Clients then also play a hurt sound for weapon hits on humans
 * and a hit sound for vortex traps.
 */
using System;
using System.Collections.Generic;
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

using UnityEngine;

public class CmdCharacterTakeHit : CmdHandler<CmdCharacterTakeHitDesc> 
{
    public override bool Validate() 
    {
        // Only the upper bound of the index is checked here.
        return base.Validate() && m_desc.CharacterIndex < SingletonManual<CharacterManager>.Instance.GetCharacters().Count;
    }

    public override void Execute() 
    {        
        base.Execute();

        Character c = SingletonManual<CharacterManager>.Instance.GetCharacters()[m_desc.CharacterIndex];
        Punchable.PunchInfo punchInfo = new Punchable.PunchInfo();
        m_desc.PunchInfo.CopyTo(punchInfo);

        c.TakeHit(punchInfo, true);

        // The server applies the hit but plays no sounds.
        if (SingletonGameObject<MultiPlayerManager>.Instance.IsServer())
            return;

        switch (punchInfo.m_type)
        {
            case PunchType.Weapon:
                {
                    if (c.IsHuman())
                    {
                        SoundController controller = (c as CharacterHuman).GetSounds();
                        controller.PlaySound(SoundController.SoundType.hurt);
                    }
                }
                break;
            // Assumes the trap stored in the punch data is a TrapVortex.
            case PunchType.Vortex:
                {
                    (punchInfo.m_trap as TrapVortex).PlayHitSound();
                }
                break;
        }
    }
}
