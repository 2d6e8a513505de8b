/*
 * Packs a punch's damage figures, flags, body parts, enemy list and target references into one
 * BinaryWriter record and restores it field by field. The record is 43 bytes plus one per
 * EnemyIndexes entry. It holds six 4-byte floats (24), seven single-byte values and bools (7), the
 * one-byte count and its entries, EnemyIndex (1), TrapIndex (2), WeaponUID (4) and WeaponEffectId
 * (4). With two enemies the record is 45 bytes.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using SM_Core;

namespace LORROTEC.MultiplayerCommands
{
    /// <summary>
    /// A punch as the network carries it (the game's PunchInfoExtensions fill and read it):
    /// characters by their index in the character list (0xFF: none), the trap by its index
    /// (0xFFFF: none), the weapon by its unique id (0xFFFFFFFF: none). PunchType and the parts
    /// hold the byte values of the game's PunchType and CharacterPart.
    /// </summary>
    public class PunchInfo : IBinaryData
    {
        public float DamageDone { get; set; }
        public float StunningPower { get; set; }
        public float StunningTime { get; set; }
        public float PenetrationPower { get; set; }
        public float BleedingPower { get; set; }
        public float TrapTime { get; set; }
        public byte PunchType { get; set; }
        public bool Valid { get; set; }
        public bool BeBlocked { get; set; }
        public byte PartHide { get; set; }
        public byte PartCutoff { get; set; }
        public byte PartPrecut { get; set; }
        public bool NeedPlayAnimation { get; set; }
        /// <summary>
        /// The private setter keeps one list object for the instance's life, and ReadFrom refills
        /// that same list in place.
        /// </summary>
        public List<byte> EnemyIndexes { get; private set; }
        public byte EnemyIndex { get; set; }
        public ushort TrapIndex { get; set; }
        public uint WeaponUID { get; set; }
        public int WeaponEffectId { get; set; }

        /// <summary>
        /// TrapTime and WeaponEffectId start at -1 and NeedPlayAnimation at true. The three
        /// reference fields start at their none values, so an unfilled punch points at nothing.
        /// </summary>
        public PunchInfo()
        {
            TrapTime = -1f;
            NeedPlayAnimation = true;
            EnemyIndexes = new List<byte>();
            EnemyIndex = 0xFF;
            TrapIndex = 0xFFFF;
            WeaponUID = 0xFFFFFFFF;
            WeaponEffectId = -1;
        }

        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(DamageDone);
            writer.Write(StunningPower);
            writer.Write(StunningTime);
            writer.Write(PenetrationPower);
            writer.Write(BleedingPower);
            writer.Write(TrapTime);
            writer.Write(PunchType);
            writer.Write(Valid);
            writer.Write(BeBlocked);
            writer.Write(PartHide);
            writer.Write(PartCutoff);
            writer.Write(PartPrecut);
            writer.Write(NeedPlayAnimation);
            // The count travels as one byte, so the list holds at most 255 entries. At 256 the
            // cast writes 0 while 256 bytes still follow, and the reader would take them as the
            // later fields.
            writer.Write((byte)EnemyIndexes.Count);
            foreach (byte index in EnemyIndexes)
            {
                writer.Write(index);
            }
            writer.Write(EnemyIndex);
            writer.Write(TrapIndex);
            writer.Write(WeaponUID);
            writer.Write(WeaponEffectId);
        }

        public void ReadFrom(BinaryReader reader)
        {
            DamageDone = reader.ReadSingle();
            StunningPower = reader.ReadSingle();
            StunningTime = reader.ReadSingle();
            PenetrationPower = reader.ReadSingle();
            BleedingPower = reader.ReadSingle();
            TrapTime = reader.ReadSingle();
            PunchType = reader.ReadByte();
            Valid = reader.ReadBoolean();
            BeBlocked = reader.ReadBoolean();
            PartHide = reader.ReadByte();
            PartCutoff = reader.ReadByte();
            PartPrecut = reader.ReadByte();
            NeedPlayAnimation = reader.ReadBoolean();
            // Clearing first makes a reused instance hold only the entries just read. Without it,
            // the new ones would be appended to the old.
            EnemyIndexes.Clear();
            // The count byte is read before the entries. For a count of 2, the next two bytes
            // become enemy indexes and the third becomes EnemyIndex.
            int count = reader.ReadByte();
            for (int i = 0; i < count; ++i)
            {
                EnemyIndexes.Add(reader.ReadByte());
            }
            EnemyIndex = reader.ReadByte();
            // Reads TrapIndex as 2 bytes and WeaponUID as 4, matching the ushort and uint WriteTo
            // writes.
            TrapIndex = reader.ReadUInt16();
            WeaponUID = reader.ReadUInt32();
            WeaponEffectId = reader.ReadInt32();
        }

        public StringBuilder ToString(StringBuilder sb)
        {
            // Leaves out EnemyIndexes, the three parts, TrapTime, NeedPlayAnimation and
            // WeaponEffectId. A missing enemy, weapon or trap prints as 255, 4294967295 or 65535.
            sb.Append("Punch type ").Append(PunchType).Append(Valid ? " valid" : " invalid")
                .Append(", damage ").Append(DamageDone).Append(", stun ").Append(StunningPower).Append('/').Append(StunningTime)
                .Append(", penetration ").Append(PenetrationPower).Append(", bleeding ").Append(BleedingPower)
                .Append(", enemy ").Append(EnemyIndex).Append(", weapon ").Append(WeaponUID)
                .Append(", trap ").Append(TrapIndex).Append(BeBlocked ? ", blocked" : string.Empty).AppendLine();
            return sb;
        }
    }
}
