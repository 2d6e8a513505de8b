/*
 * Serialises a potion's type, position, rotation and spun flag in a fixed order through
 * BinaryWriter and its Vector3 helpers, and reads them back in the same order.
 */
using System.IO;
using System.Text;
using SM_Core;
using UnityEngine;

namespace LORROTEC.MultiplayerCommands
{
    /// <summary>
    /// A potion lying on the arena, handed to a player who joins a running game.
    /// </summary>
    public class PotionInfo : IBinaryData
    {
        public byte PotionType { get; set; }
        public Vector3 Position { get; set; }
        public Vector3 Rotation { get; set; }
        public bool IsSpun { get; set; }

        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(PotionType);
            // WriteVector3 and ReadVector3 must stay paired, since ReadFrom expects exactly the
            // bytes this helper writes, position before rotation.
            writer.WriteVector3(Position);
            writer.WriteVector3(Rotation);
            writer.Write(IsSpun);
        }

        /// <summary>
        /// Reads the type byte, the two vectors and the bool in WriteTo's order. Swapping Position
        /// and Rotation on one side would silently exchange them.
        /// </summary>
        public void ReadFrom(BinaryReader reader)
        {
            PotionType = reader.ReadByte();
            Position = reader.ReadVector3();
            Rotation = reader.ReadVector3();
            IsSpun = reader.ReadBoolean();
        }

        public StringBuilder ToString(StringBuilder sb)
        {
            // Prints only the type and the spun flag. Position and rotation are left out.
            return sb.Append("Potion ").Append(PotionType).Append(IsSpun ? " spun" : string.Empty).AppendLine();
        }
    }
}
