/*
 * A command naming a human and a booster by their indices. The two bytes are written after the
 * base command's fields and read back in the same order.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdActivateBoosterDesc : CmdDesc
    {
        public byte HumanIndex { get; set; }
        public byte BoosterIndex { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            // Base fields come first on both sides, so the two index bytes follow them.
            base.WriteTo(writer);
            writer.Write(HumanIndex);
            writer.Write(BoosterIndex);
        }

        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            HumanIndex = reader.ReadByte();
            BoosterIndex = reader.ReadByte();
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            // Only the two indices are appended here, and the base fields are left out of the
            // text.
            sb.Append("HumanIndex = ").Append(HumanIndex).AppendLine();
            sb.Append("BoosterIndex = ").Append(BoosterIndex).AppendLine();
            return sb;
        }
    }
}
