/*
 * Carries one character index byte, from 0 to 255, after the base command's data.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdTrapFreeDesc : CmdDesc
    {
        public byte CharacterIndex { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(CharacterIndex);
        }

        /// <summary>
        /// ReadByte mirrors the single byte WriteTo writes. Both methods must change together.
        /// </summary>
        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            CharacterIndex = reader.ReadByte();
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("CharacterIndex = ").Append(CharacterIndex).AppendLine();
            return sb;
        }
    }
}
