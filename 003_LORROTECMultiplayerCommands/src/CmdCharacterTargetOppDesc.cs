/*
 * Pairs a byte character index with an int target character id. Both are written after the base
 * command fields and read back in that order.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdCharacterTargetOppDesc : CmdDesc
    {
        public byte CharacterIndex { get; set; }
        public int TargetCharacterId { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(CharacterIndex);
            writer.Write(TargetCharacterId);
        }

        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            CharacterIndex = reader.ReadByte();
            // GetInt mirrors the int written for TargetCharacterId.
            TargetCharacterId = reader.GetInt();
        }

        /// <summary>
        /// Logs both fields but not the base ones, because base.ToString is not called.
        /// </summary>
        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("CharacterIndex = ").Append(CharacterIndex).AppendLine();
            sb.Append("TargetCharacterId = ").Append(TargetCharacterId).AppendLine();
            return sb;
        }
    }
}
