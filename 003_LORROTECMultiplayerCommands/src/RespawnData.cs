/*
 * Carries one player's respawn loadout as a flat binary record. For a player joining a running
 * game it also carries the host character's punch, rotation, target and active actions. WriteTo
 * and ReadFrom must keep the same field order: fixed ints, a byte and a float, then a flag that
 * controls an optional punch-and-rotation block, then the target and a count-prefixed list of
 * action bytes. Because this is a struct, a copy holds the same m_activeActions list object, since
 * only the reference is copied.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using SM_Core;
using UnityEngine;
using Quaternion = UnityEngine.Quaternion;

namespace LORROTEC.MultiplayerCommands
{
    /// <summary>
    /// What a player respawns with: equipment, boosters, skills, health, the point, and for a
    /// player joining a running game the state the host's character is in. A value type: the
    /// lobby hands out copies that are written back with SetRespawnData.
    /// </summary>
    public struct RespawnData : IBinaryData
    {
        public int m_playerId;
        public byte m_respawnPointIndex;
        public int m_armorSetID;
        public int m_firstWeaponID;
        public int m_secondWeaponID;
        public int m_firstBoosterID;
        public int m_firstBoosterCount;
        public int m_secondBoosterID;
        public int m_secondBoosterCount;
        public int m_thirdBoosterID;
        public int m_thirdBoosterCount;
        public int m_skillHealth;
        public int m_skillStamina;
        public int m_skillAttack;
        public int m_skillDefence;
        public float m_currentHealth;
        public bool m_needApplyLastRecievedPunch;
        public PunchInfo m_lastRecievedPunch;
        public Quaternion m_rotation;
        public int m_targetCharacterId;
        public List<byte> m_activeActions;

        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(m_playerId);
            writer.Write(m_respawnPointIndex);
            writer.Write(m_armorSetID);
            writer.Write(m_firstWeaponID);
            writer.Write(m_secondWeaponID);
            writer.Write(m_firstBoosterID);
            writer.Write(m_firstBoosterCount);
            writer.Write(m_secondBoosterID);
            writer.Write(m_secondBoosterCount);
            writer.Write(m_thirdBoosterID);
            writer.Write(m_thirdBoosterCount);
            writer.Write(m_skillHealth);
            writer.Write(m_skillStamina);
            writer.Write(m_skillAttack);
            writer.Write(m_skillDefence);
            writer.Write(m_currentHealth);
            // The flag sent is true only when the need-flag is set and a punch exists, so a true
            // m_needApplyLastRecievedPunch with a null punch arrives as false.
            bool withPunch = m_needApplyLastRecievedPunch && m_lastRecievedPunch != null;
            writer.Write(withPunch);
            if (withPunch)
            {
                m_lastRecievedPunch.WriteTo(writer);
                // The rotation travels only inside this block; when there is no punch, the reader
                // leaves m_rotation as it was.
                writer.WriteQuaternion(m_rotation);
            }
            writer.Write(m_targetCharacterId);
            // A null list is sent as count 0, so the reader cannot tell it from an empty one.
            // Example: actions {4, 7, 9} are written as an int32 3 followed by three bytes.
            int actions = m_activeActions != null ? m_activeActions.Count : 0;
            writer.Write(actions);
            for (int i = 0; i < actions; ++i)
            {
                writer.Write(m_activeActions[i]);
            }
        }

        public void ReadFrom(BinaryReader reader)
        {
            m_playerId = reader.ReadInt32();
            m_respawnPointIndex = reader.ReadByte();
            m_armorSetID = reader.ReadInt32();
            m_firstWeaponID = reader.ReadInt32();
            m_secondWeaponID = reader.ReadInt32();
            m_firstBoosterID = reader.ReadInt32();
            m_firstBoosterCount = reader.ReadInt32();
            m_secondBoosterID = reader.ReadInt32();
            m_secondBoosterCount = reader.ReadInt32();
            m_thirdBoosterID = reader.ReadInt32();
            m_thirdBoosterCount = reader.ReadInt32();
            m_skillHealth = reader.ReadInt32();
            m_skillStamina = reader.ReadInt32();
            m_skillAttack = reader.ReadInt32();
            m_skillDefence = reader.ReadInt32();
            m_currentHealth = reader.ReadSingle();
            m_needApplyLastRecievedPunch = reader.ReadBoolean();
            // Cleared first so that a reused instance does not keep a punch from an earlier read
            // when the new record has none.
            m_lastRecievedPunch = null;
            if (m_needApplyLastRecievedPunch)
            {
                m_lastRecievedPunch = new PunchInfo();
                m_lastRecievedPunch.ReadFrom(reader);
                m_rotation = reader.ReadQuaternion();
            }
            m_targetCharacterId = reader.ReadInt32();
            int actions = reader.ReadInt32();
            // A list is always built, even for a count of 0, so after ReadFrom m_activeActions is
            // never null.
            m_activeActions = new List<byte>(actions);
            for (int i = 0; i < actions; ++i)
            {
                m_activeActions.Add(reader.ReadByte());
            }
        }

        public StringBuilder ToString(StringBuilder sb)
        {
            // The punch, the rotation and the active actions are left out of this text.
            sb.Append("Respawn of ").Append(m_playerId).Append(" at point ").Append(m_respawnPointIndex)
                .Append(": armor ").Append(m_armorSetID).Append(", weapons ").Append(m_firstWeaponID).Append('/').Append(m_secondWeaponID)
                .Append(", boosters ").Append(m_firstBoosterID).Append('x').Append(m_firstBoosterCount)
                .Append(' ').Append(m_secondBoosterID).Append('x').Append(m_secondBoosterCount)
                .Append(' ').Append(m_thirdBoosterID).Append('x').Append(m_thirdBoosterCount)
                .Append(", skills ").Append(m_skillHealth).Append('/').Append(m_skillStamina).Append('/').Append(m_skillAttack).Append('/').Append(m_skillDefence)
                .Append(", health ").Append(m_currentHealth).Append(", target ").Append(m_targetCharacterId).AppendLine();
            // Returns the same builder so that calls can be chained.
            return sb;
        }
    }
}
