/*
 * Client-side handler that passes the host's position for one human, looked up by session index,
 * to SetHostPosition.
 */
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

public class CmdCharacterSetPosition : CmdHandler<CmdCharacterSetPositionDesc>
{
    public override bool Validate() 
    {
        return base.Validate() && this.CheckForClient() && this.ValidateHumanIndex(m_desc.HumanIndex);
    }

    public override void Execute() 
    {
        base.Execute();

        CharacterHuman human = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().Humans[m_desc.HumanIndex];
        human.SetHostPosition(m_desc.Position);        
    }  
}
