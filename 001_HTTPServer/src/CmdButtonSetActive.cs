/*
 * Handles a button activation in two roles. On the server, a command from another player is
 * stamped with that sender's human index and relayed to everyone but the sender. Otherwise the
 * button is activated for the indexed character.
 */
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

public class CmdButtonSetActive : CmdHandler<CmdButtonSetActiveDesc>
{
    public override bool Validate()
    {
        bool isValid = base.Validate();

        // Accepts either a valid human index or, on the server, a known sender id, because the
        // server fills in the index itself.
        isValid &= this.ValidateHumanIndex(m_desc.CharacterIndex) || (this.CheckForServer() && this.ValidatePlayerId(m_desc.From));
        isValid &= this.ValidateButtonIndex(m_desc.ButtonIndex);

        return isValid;
    }

    public override void Execute()
    {
        base.Execute();

        MultiPlayerManager m = SingletonGameObject<MultiPlayerManager>.Instance;

        if (m.IsServer() && m_desc.From != m.Connection.ServerId)
        {
            m_desc.CharacterIndex = (byte)m.GetCurSession().GetHumanIndexById(m_desc.From);
            SingletonGameObject<MultiPlayerManager>.Instance.SendCmd(CmdDesc, CmdSendMode.ToAllExcludeOwner);
        }
        else {
            Character c = SingletonManual<CharacterManager>.Instance.GetCharacters()[m_desc.CharacterIndex];
            Button b = SingletonManual<ButtonManager>.Instance.GetButtons()[m_desc.ButtonIndex];

            b.SetActive(c as CharacterHuman, true);
        }
    }
}
