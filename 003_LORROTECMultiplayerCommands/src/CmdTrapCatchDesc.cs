/*
 * Carries a trap index, the caught character's index and the initiating character's index, one
 * byte each, after the base command's data.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdTrapCatchDesc : CmdDesc
    {
        public byte TrapIndex { get; set; }
        public byte CharacterIndex { get; set; }
        public byte CharacterInitiatorIndex { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(TrapIndex);
            writer.Write(CharacterIndex);
            writer.Write(CharacterInitiatorIndex);
        }

        /// <summary>
        /// The three bytes are read in WriteTo's order: trap, character, initiator. All share the
        /// byte type, so a reordering on one side alone would give wrong indexes rather than a
        /// failure.
        /// </summary>
        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            TrapIndex = reader.ReadByte();
            CharacterIndex = reader.ReadByte();
            CharacterInitiatorIndex = reader.ReadByte();
        }

        /// <summary>
        /// Prints one line per index and returns the same builder.
        /// </summary>
        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("TrapIndex = ").Append(TrapIndex).AppendLine();
            sb.Append("CharacterIndex = ").Append(CharacterIndex).AppendLine();
            sb.Append("CharacterInitiatorIndex = ").Append(CharacterInitiatorIndex).AppendLine();
            return sb;
        }
    }
}
