/*
 * Carries one byte trap index after the base command fields and reads it back with ReadByte.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdFootholdIncreaseStateDesc : CmdDesc
    {
        public byte TrapIndex { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(TrapIndex);
        }

        /// <summary>
        /// Base fields come first, mirroring WriteTo, so the next byte is TrapIndex.
        /// </summary>
        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            TrapIndex = reader.ReadByte();
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("TrapIndex = ").Append(TrapIndex).AppendLine();
            return sb;
        }
    }
}
