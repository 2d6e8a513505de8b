/*
 * Sends only the base command's data, and its text adds no fields.
 */
using System.Text;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdWantBuyInAppDesc : CmdDesc
    {
        public override StringBuilder ToString(StringBuilder sb)
        {
            return sb;
        }
    }
}
