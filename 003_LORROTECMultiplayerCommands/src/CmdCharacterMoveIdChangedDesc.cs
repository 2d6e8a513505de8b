/*
 * Carries a character index and a signed byte move id after the base fields. Both go through
 * WriteTo and ReadFrom in the same order.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdCharacterMoveIdChangedDesc : CmdDesc
    {
        public byte CharacterIndex { get; set; }
        /// <summary>
        /// An sbyte holds -128 to 127. ReadSByte is used so the value read back has the same signed
        /// type as the one written.
        /// </summary>
        public sbyte MoveId { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(CharacterIndex);
            writer.Write(MoveId);
        }

        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            CharacterIndex = reader.ReadByte();
            MoveId = reader.ReadSByte();
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("CharacterIndex = ").Append(CharacterIndex).AppendLine();
            sb.Append("MoveId = ").Append(MoveId).AppendLine();
            return sb;
        }
    }
}
