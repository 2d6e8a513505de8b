using System.IO;
using System.Text;
using SM_Core;

namespace LORROTEC.MultiplayerCommands
{
    /// <summary>
    /// A character caught by a trap and who set it off, handed to a player who joins a running game.
    /// </summary>
    public class TrapVictimInfo : IBinaryData
    {
        public byte TrapIndex { get; set; }
        public byte CharacterIndex { get; set; }
        public byte InitiatorIndex { get; set; }

        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(TrapIndex);
            writer.Write(CharacterIndex);
            writer.Write(InitiatorIndex);
        }

        public void ReadFrom(BinaryReader reader)
        {
            TrapIndex = reader.ReadByte();
            CharacterIndex = reader.ReadByte();
            InitiatorIndex = reader.ReadByte();
        }

        public StringBuilder ToString(StringBuilder sb)
        {
            return sb.Append("Character ").Append(CharacterIndex).Append(" caught by trap ").Append(TrapIndex)
                .Append(", set off by ").Append(InitiatorIndex).AppendLine();
        }
    }
}
