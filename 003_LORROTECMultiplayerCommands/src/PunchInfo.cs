using System.Collections.Generic;
using System.IO;
using System.Text;
using SM_Core;

namespace LORROTEC.MultiplayerCommands
{
    /// <summary>
    /// A punch as the network carries it: the values of the game's punch, with the characters,
    /// the weapon and the trap it names given by index (characters, traps) or by unique id
    /// (weapon); -1 means none. Type and parts hold the byte values of the game's PunchType and
    /// CharacterPart.
    /// </summary>
    public class PunchInfo : IBinaryData
    {
        public float DamageDone { get; set; }
        public float StunningPower { get; set; }
        public float StunningTime { get; set; }
        public float PenetrationPower { get; set; }
        public float BleedingPower { get; set; }
        public float TrapTime { get; set; }
        public byte Type { get; set; }
        public bool Valid { get; set; }
        public int EnemyIndex { get; set; }
        public List<int> EnemiesIndices { get; private set; }
        public long WeaponUID { get; set; }
        public int WeaponEffectId { get; set; }
        public int TrapIndex { get; set; }
        public bool BeBlocked { get; set; }
        public byte PartHide { get; set; }
        public byte PartCutoff { get; set; }
        public byte PartPrecut { get; set; }
        public bool NeedPlayAnimation { get; set; }

        public PunchInfo()
        {
            TrapTime = -1f;
            EnemyIndex = -1;
            EnemiesIndices = new List<int>();
            WeaponUID = -1;
            WeaponEffectId = -1;
            TrapIndex = -1;
            NeedPlayAnimation = true;
        }

        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(DamageDone);
            writer.Write(StunningPower);
            writer.Write(StunningTime);
            writer.Write(PenetrationPower);
            writer.Write(BleedingPower);
            writer.Write(TrapTime);
            writer.Write(Type);
            writer.Write(Valid);
            writer.Write(EnemyIndex);
            writer.Write(EnemiesIndices.Count);
            foreach (int index in EnemiesIndices)
            {
                writer.Write(index);
            }
            writer.Write(WeaponUID);
            writer.Write(WeaponEffectId);
            writer.Write(TrapIndex);
            writer.Write(BeBlocked);
            writer.Write(PartHide);
            writer.Write(PartCutoff);
            writer.Write(PartPrecut);
            writer.Write(NeedPlayAnimation);
        }

        public void ReadFrom(BinaryReader reader)
        {
            DamageDone = reader.ReadSingle();
            StunningPower = reader.ReadSingle();
            StunningTime = reader.ReadSingle();
            PenetrationPower = reader.ReadSingle();
            BleedingPower = reader.ReadSingle();
            TrapTime = reader.ReadSingle();
            Type = reader.ReadByte();
            Valid = reader.ReadBoolean();
            EnemyIndex = reader.ReadInt32();
            EnemiesIndices.Clear();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                EnemiesIndices.Add(reader.ReadInt32());
            }
            WeaponUID = reader.ReadInt64();
            WeaponEffectId = reader.ReadInt32();
            TrapIndex = reader.ReadInt32();
            BeBlocked = reader.ReadBoolean();
            PartHide = reader.ReadByte();
            PartCutoff = reader.ReadByte();
            PartPrecut = reader.ReadByte();
            NeedPlayAnimation = reader.ReadBoolean();
        }

        public StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("Punch type ").Append(Type).Append(Valid ? " valid" : " invalid")
                .Append(", damage ").Append(DamageDone).Append(", stun ").Append(StunningPower).Append('/').Append(StunningTime)
                .Append(", penetration ").Append(PenetrationPower).Append(", bleeding ").Append(BleedingPower)
                .Append(", enemy ").Append(EnemyIndex).Append(", weapon ").Append(WeaponUID)
                .Append(", trap ").Append(TrapIndex).Append(BeBlocked ? ", blocked" : string.Empty).AppendLine();
            return sb;
        }
    }
}
