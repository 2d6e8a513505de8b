/*
 * A command with no payload of its own; ToString adds nothing.
 */
using System.Text;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdEndBuyInAppDesc : CmdDesc
    {
        public override StringBuilder ToString(StringBuilder sb)
        {
            return sb;
        }
    }
}
