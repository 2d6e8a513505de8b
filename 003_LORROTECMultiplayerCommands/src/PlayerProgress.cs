/*
 * Writes and reads a player's id, leader flag, score, wins and stars as a fixed 14-byte
 * BinaryWriter record. The record holds three 4-byte ints, a 1-byte bool and a 1-byte star count,
 * read back in the order written.
 */
using System.IO;
using System.Text;
using SM_Core;

namespace LORROTEC.MultiplayerCommands
{
    /// <summary>
    /// A PvP player's standing, handed to a player who joins a running game.
    /// </summary>
    public class PlayerProgress : IBinaryData
    {
        public int Id { get; set; }
        public bool IsLeader { get; set; }
        public int Scores { get; set; }
        public int Wins { get; set; }
        public byte Stars { get; set; }

        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(Id);
            writer.Write(IsLeader);
            writer.Write(Scores);
            writer.Write(Wins);
            writer.Write(Stars);
        }

        /// <summary>
        /// Reads the fields in WriteTo's order. Stars is a byte, so it ranges from 0 to 255.
        /// </summary>
        public void ReadFrom(BinaryReader reader)
        {
            Id = reader.ReadInt32();
            IsLeader = reader.ReadBoolean();
            Scores = reader.ReadInt32();
            Wins = reader.ReadInt32();
            Stars = reader.ReadByte();
        }

        public StringBuilder ToString(StringBuilder sb)
        {
            // The leader note appears only when IsLeader is true. Otherwise the id is followed
            // directly by the colon.
            sb.Append("Player ").Append(Id).Append(IsLeader ? " (leader)" : string.Empty)
                .Append(": score ").Append(Scores).Append(", wins ").Append(Wins).Append(", stars ").Append(Stars).AppendLine();
            return sb;
        }
    }
}
