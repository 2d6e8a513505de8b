/*
 * Field-less ping descriptor; its packed form holds only its type id.
 */
using System.Text;

namespace SM_NetworkCore
{
    public class CmdPingDesc : CmdDesc
    {
        public override StringBuilder ToString(StringBuilder sb)
        {
            return sb;
        }
    }
}
