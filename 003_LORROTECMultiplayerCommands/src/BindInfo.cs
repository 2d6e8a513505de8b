using System.IO;
using System.Text;
using SM_Core;

namespace LORROTEC.MultiplayerCommands
{
    /// <summary>
    /// A character bound to a trap, handed to a player who joins a running game.
    /// </summary>
    public class BindInfo : IBinaryData
    {
        public byte TrapIndex { get; set; }
        public byte CharacterIndex { get; set; }

        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(TrapIndex);
            writer.Write(CharacterIndex);
        }

        public void ReadFrom(BinaryReader reader)
        {
            TrapIndex = reader.ReadByte();
            CharacterIndex = reader.ReadByte();
        }

        public StringBuilder ToString(StringBuilder sb)
        {
            return sb.Append("Character ").Append(CharacterIndex).Append(" bound to trap ").Append(TrapIndex).AppendLine();
        }
    }
}
