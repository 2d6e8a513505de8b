/*
 * Carries a human index and an action process index, one byte each, after the base command's data.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdSyncComboProcessDesc : CmdDesc
    {
        public byte HumanIndex { get; set; }
        public byte ActionProcessIndex { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(HumanIndex);
            writer.Write(ActionProcessIndex);
        }

        /// <summary>
        /// The two bytes are read in WriteTo's order, HumanIndex first. Swapping them on one side
        /// alone would exchange the values silently, since both are bytes in the range 0 to 255.
        /// </summary>
        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            HumanIndex = reader.ReadByte();
            ActionProcessIndex = reader.ReadByte();
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("HumanIndex = ").Append(HumanIndex).AppendLine();
            sb.Append("ActionProcessIndex = ").Append(ActionProcessIndex).AppendLine();
            return sb;
        }
    }
}
