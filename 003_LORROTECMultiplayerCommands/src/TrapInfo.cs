/*
 * Sends one trap's index, type, activity, state, remaining time, position and owner as a
 * fixed-size record. ReadFrom reads the fields back in exactly the order WriteTo writes them, so a
 * change to one must be made to the other as well.
 */
using System.IO;
using System.Text;
using SM_Core;
using UnityEngine;

namespace LORROTEC.MultiplayerCommands
{
    /// <summary>
    /// A trap's state, handed to a player who joins a running game.
    /// </summary>
    public class TrapInfo : IBinaryData
    {
        public byte TrapIndex { get; set; }
        public byte TrapType { get; set; }
        public bool IsActive { get; set; }
        public byte State { get; set; }
        public float RemainingTime { get; set; }
        public Vector3 Position { get; set; }
        public byte CharacterOwnerIndex { get; set; }

        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(TrapIndex);
            writer.Write(TrapType);
            writer.Write(IsActive);
            writer.Write(State);
            writer.Write(RemainingTime);
            // The position goes through the WriteVector3 extension and comes back through
            // ReadVector3; the two must agree on its layout.
            writer.WriteVector3(Position);
            writer.Write(CharacterOwnerIndex);
        }

        public void ReadFrom(BinaryReader reader)
        {
            TrapIndex = reader.ReadByte();
            TrapType = reader.ReadByte();
            IsActive = reader.ReadBoolean();
            State = reader.ReadByte();
            RemainingTime = reader.ReadSingle();
            Position = reader.ReadVector3();
            CharacterOwnerIndex = reader.ReadByte();
        }

        public StringBuilder ToString(StringBuilder sb)
        {
            // The position is not included in this text.
            sb.Append("Trap ").Append(TrapIndex).Append(" type ").Append(TrapType).Append(IsActive ? " active" : " inactive")
                .Append(", state ").Append(State).Append(", remaining ").Append(RemainingTime)
                .Append(", owner ").Append(CharacterOwnerIndex).AppendLine();
            return sb;
        }
    }
}
