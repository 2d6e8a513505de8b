/*
 * Turns one human toward a heading received as a single quantised value. On the server, a command
 * from another player is instead stamped with the sender's index and relayed to the others without
 * being applied there.
 */
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

using UnityEngine;

public class CmdCharacterSetRotation : CmdHandler<CmdCharacterSetRotationDesc>
{
    /// <summary>
    /// Degrees per quantisation step: a value of 127 gives 127 * 360 / 254 = 180 degrees, and 254
    /// wraps round to a full turn.
    /// </summary>
    static float m_angleKoeficient = 360f/254f;

    public override bool Validate()
    {
        bool val = base.Validate();

        val &= this.ValidateHumanIndex(m_desc.HumanIndex) || (this.CheckForServer() && this.ValidatePlayerId(m_desc.From));       
        
        return val;
    }   
    
    public override void Execute() 
    {
        base.Execute();

        MultiPlayerManager m = SingletonGameObject<MultiPlayerManager>.Instance;

        if (m.IsServer() && m_desc.From != m.Connection.ServerId)
        {
            m_desc.HumanIndex = (byte)m.GetCurSession().GetHumanIndexById(m_desc.From);
            m.SendCmd(CmdDesc, CmdSendMode.ToAllExcludeOwner);
            return;
        }

        CharacterHuman human = m.GetCurSession().Humans[m_desc.HumanIndex];
        Quaternion q = Quaternion.AngleAxis(m_desc.RotationBytesY * m_angleKoeficient, Vector3.down);
        Vector3 dir = q * Vector3.right;

        human.SetTargetDir(dir.normalized, true);
    }   

    public static float AngleKoeficient { get { return m_angleKoeficient; } }
}
