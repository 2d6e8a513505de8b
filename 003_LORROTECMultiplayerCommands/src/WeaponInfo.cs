/*
 * Sends one arena weapon's source, unique id, item id, attachment flag, holder, position, rotation
 * and handfight flag as a fixed-order record, which ReadFrom reads back field for field.
 */
using System.IO;
using System.Text;
using SM_Core;
using UnityEngine;
using Quaternion = UnityEngine.Quaternion;

namespace LORROTEC.MultiplayerCommands
{
    /// <summary>
    /// A weapon on the arena, handed to a player who joins a running game: attached to a player,
    /// or lying at a position.
    /// </summary>
    public class WeaponInfo : IBinaryData
    {
        public byte m_sourceType;
        public uint m_uniqueID;
        /// <summary>
        /// The defaults of -1 for the item and player ids stay until ReadFrom overwrites them;
        /// WriteTo sends whatever values are held.
        /// </summary>
        public int m_id = -1;
        public bool m_isAttached;
        public int m_playerID = -1;
        public Vector3 m_pos;
        public Quaternion m_rot;
        public bool m_isHandfight;

        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(m_sourceType);
            writer.Write(m_uniqueID);
            writer.Write(m_id);
            writer.Write(m_isAttached);
            writer.Write(m_playerID);
            // Position and rotation are written even when the weapon is attached, so the record
            // has the same size either way.
            writer.WriteVector3(m_pos);
            writer.WriteQuaternion(m_rot);
            writer.Write(m_isHandfight);
        }

        public void ReadFrom(BinaryReader reader)
        {
            m_sourceType = reader.ReadByte();
            m_uniqueID = reader.ReadUInt32();
            m_id = reader.ReadInt32();
            m_isAttached = reader.ReadBoolean();
            m_playerID = reader.ReadInt32();
            m_pos = reader.ReadVector3();
            m_rot = reader.ReadQuaternion();
            m_isHandfight = reader.ReadBoolean();
        }

        public StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("Weapon ").Append(m_uniqueID).Append(" item ").Append(m_id).Append(" source ").Append(m_sourceType);
            // The holder is printed only for an attached weapon; position and rotation are never
            // printed.
            if (m_isAttached)
            {
                sb.Append(" held by ").Append(m_playerID);
            }
            return sb.AppendLine(m_isHandfight ? " (handfight)" : string.Empty);
        }
    }
}
