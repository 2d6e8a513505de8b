/*
 * Carries a character index and a button index as byte values after the base command data. Both
 * are read back in the same order and logged one per line.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdButtonSetActiveDesc : CmdDesc
    {
        public byte CharacterIndex { get; set; }
        public byte ButtonIndex { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(CharacterIndex);
            writer.Write(ButtonIndex);
        }

        /// <summary>
        /// Base fields are read first because WriteTo wrote them first. Any reordering here puts
        /// the reads out of step with the data.
        /// </summary>
        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            CharacterIndex = reader.ReadByte();
            ButtonIndex = reader.ReadByte();
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("CharacterIndex = ").Append(CharacterIndex).AppendLine();
            sb.Append("ButtonIndex = ").Append(ButtonIndex).AppendLine();
            return sb;
        }
    }
}
