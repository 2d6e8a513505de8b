/*
 * Carries a trap index and a character index, one byte each, after the base command's data.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdTrapUnbindDesc : CmdDesc
    {
        public byte TrapIndex { get; set; }
        /// <summary>
        /// The layout is the same two bytes as CmdTrapBindDesc, so the payload alone does not tell
        /// the two commands apart.
        /// </summary>
        public byte CharacterIndex { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(TrapIndex);
            writer.Write(CharacterIndex);
        }

        /// <summary>
        /// Reads TrapIndex then CharacterIndex, matching WriteTo.
        /// </summary>
        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            TrapIndex = reader.ReadByte();
            CharacterIndex = reader.ReadByte();
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("TrapIndex = ").Append(TrapIndex).AppendLine();
            sb.Append("CharacterIndex = ").Append(CharacterIndex).AppendLine();
            return sb;
        }
    }
}
