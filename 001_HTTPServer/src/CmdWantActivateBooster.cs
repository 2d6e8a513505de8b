/*
 * Server handler for a client's request to use a booster. The requesting human is found by sender
 * id. Only if its controller activates the booster does the server broadcast a CmdActivateBooster,
 * so that clients force-activate it.
 */
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

public class CmdWantActivateBooster : CmdHandler<CmdWantActivateBoosterDesc>
{
    public override bool Validate()
    {
        return base.Validate() && this.CheckForServer() && this.ValidateBoosterIndex(m_desc.HumanIndex, m_desc.BoosterIndex);
    }

    public override void Execute()
    {
        base.Execute();

        MultiPlayerSessionBase curSession = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession();
        CharacterHuman character = curSession.GetHumanById(m_desc.From);

        BoosterController controller = SingletonManual<BoosterManager>.Instance.GetBoosterController(character);
        if (controller.ActivateBooster(m_desc.BoosterIndex))
        { 
            if (character.IsPlayer())
            {
                SingletonManual<PotionManager>.Instance.OnPickUp();
            }

            var netCmd = CmdDesc.Get<CmdActivateBoosterDesc>();
            netCmd.BoosterIndex = m_desc.BoosterIndex;
            // Converts the character back to its session index, because the broadcast command
            // carries an index.
            netCmd.HumanIndex = (byte)curSession.GetHumanIndex(character);
            SingletonGameObject<MultiPlayerManager>.Instance.SendCmd(netCmd, CmdSendMode.ToAll);
        }
    }   
}
