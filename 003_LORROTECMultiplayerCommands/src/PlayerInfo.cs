/*
 * Holds one player's ids, token, name, levels, platform, version and connection and game states.
 * WriteTo and ReadFrom walk the same ten fields in the same order through BinaryWriter and
 * BinaryReader, and the three enums travel as single bytes. Clone gives an independent copy, and
 * ToString prints a one-line summary.
 */
using System.IO;
using System.Text;
using SM_Core;

namespace LORROTEC.MultiplayerCommands
{
    /// <summary>
    /// A player of a realtime session as the lobby and the commands carry it.
    /// </summary>
    public class PlayerInfo : IBinaryData
    {
        /// <summary>
        /// Goes out as its byte value. Inserting a member shifts every later value, so peers with
        /// the other order would read a different state.
        /// </summary>
        public enum State : byte
        {
            Online,
            ConnectingToHost,
            ConnectingToLevel,
            Connected,
            AssetsLoaded,
            Playing
        }

        /// <summary>
        /// Travels as one byte, so member positions are part of the wire format.
        /// </summary>
        public enum GameState : byte
        {
            Normal,
            PreparingStart,
            InGame,
            Playing,
            WaitForDie,
            Dead,
            LiveInBank,
            Left
        }

        /// <summary>
        /// Travels as one byte as well. Appending keeps existing values, while inserting renumbers
        /// the members that follow.
        /// </summary>
        public enum PlatformType : byte
        {
            Android,
            PC,
            Oculus,
            Quest,
            GearVR,
            Pico,
            ps3,
            ps4,
            ps4_1,
            ps4_2,
            ps4_3,
            ps4_4
        }

        public int Id { get; set; }
        public int MpuId { get; set; }
        public string Token { get; set; }
        public string Name { get; set; }
        public byte FamePoints { get; set; }
        public byte AOFLevel { get; set; }
        public PlatformType Platform { get; set; }
        public int Version { get; set; }
        public State CurrentState { get; set; }
        public GameState CurrentGameSate { get; set; }

        /// <summary>
        /// Id and MpuId start at -1, and the strings at empty rather than null. A fresh instance
        /// can therefore be written without special handling.
        /// </summary>
        public PlayerInfo()
        {
            Id = -1;
            MpuId = -1;
            Token = string.Empty;
            Name = string.Empty;
        }

        /// <summary>
        /// MemberwiseClone copies each field. All fields are value types or immutable strings, so
        /// changing the copy never touches the original.
        /// </summary>
        public PlayerInfo Clone()
        {
            return (PlayerInfo)MemberwiseClone();
        }

        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(Id);
            writer.Write(MpuId);
            // BinaryWriter.Write(string) rejects null, so a null Token or Name goes out as an
            // empty string and reads back as empty, not null.
            writer.Write(Token ?? string.Empty);
            writer.Write(Name ?? string.Empty);
            writer.Write(FamePoints);
            writer.Write(AOFLevel);
            writer.Write((byte)Platform);
            writer.Write(Version);
            writer.Write((byte)CurrentState);
            writer.Write((byte)CurrentGameSate);
        }

        /// <summary>
        /// Reads in WriteTo's order. ReadString yields the length-prefixed strings that
        /// Write(string) produced.
        /// </summary>
        public void ReadFrom(BinaryReader reader)
        {
            Id = reader.ReadInt32();
            MpuId = reader.ReadInt32();
            Token = reader.ReadString();
            Name = reader.ReadString();
            FamePoints = reader.ReadByte();
            AOFLevel = reader.ReadByte();
            // The cast accepts any byte. A value past the last member, such as 12 for
            // PlatformType, still loads and prints as the number.
            Platform = (PlatformType)reader.ReadByte();
            Version = reader.ReadInt32();
            CurrentState = (State)reader.ReadByte();
            CurrentGameSate = (GameState)reader.ReadByte();
        }

        public StringBuilder ToString(StringBuilder sb)
        {
            // The line leaves out Token, FamePoints and AOFLevel.
            sb.Append("Player ").Append(Id).Append(" '").Append(Name).Append("' MPU ").Append(MpuId)
                .Append(", ").Append(Platform).Append(", v").Append(Version)
                .Append(", ").Append(CurrentState).Append('/').Append(CurrentGameSate).AppendLine();
            return sb;
        }
    }
}
