/*
 * Carries one HumanIndex byte, from 0 to 255, after the base command's data.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdResetComboDesc : CmdDesc
    {
        public byte HumanIndex { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(HumanIndex);
        }

        /// <summary>
        /// ReadByte mirrors the single byte WriteTo writes. Widening the property needs both
        /// methods changed together.
        /// </summary>
        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            HumanIndex = reader.ReadByte();
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("HumanIndex = ").Append(HumanIndex).AppendLine();
            return sb;
        }
    }
}
