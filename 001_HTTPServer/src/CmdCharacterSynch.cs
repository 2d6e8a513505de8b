/*
 * Applies a client-side snapshot of every human in the session. For each index it sets the host
 * position and turns the human toward the heading decoded from the matching rotation value.
 */
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CmdCharacterSynch : CmdHandler<CmdCharacterSynchDesc>
{
    static float m_angleKoeficient = 360f / 254f;

    public override bool Validate()
    {
        if (!(base.Validate() && this.CheckForClient()))
            return false;

        if (m_desc.Positions == null || m_desc.RotationsBytesY == null)
            return false;

        int humansCount = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().Humans.Count;

        // The arrays may be longer than the human list, and extra entries are ignored. Shorter
        // ones are rejected, so the loop never reads past their end.
        return m_desc.Positions.Count() >= humansCount && m_desc.RotationsBytesY.Count() >= humansCount;
    }

    public override void Execute()
    {
        base.Execute();

        List<CharacterHuman> humans = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().Humans;
        for (int i = 0; i < humans.Count; i++)
        {
            CharacterHuman human = humans[i];
            human.SetHostPosition(m_desc.Positions[i]);

            Quaternion q = Quaternion.AngleAxis(m_desc.RotationsBytesY[i] * m_angleKoeficient, Vector3.down);
            Vector3 dir = q * Vector3.right;

            human.SetTargetDir(dir, true);
        }
    }

    public static float AngleKoeficient { get { return m_angleKoeficient; } }
}
