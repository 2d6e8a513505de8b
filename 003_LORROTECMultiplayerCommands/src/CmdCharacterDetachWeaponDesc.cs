/*
 * Carries a human index, a weapon UID and a NoFreeHand flag after the base command fields.
 * ReadFrom restores them in write order, and ToString logs each value on its own line.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdCharacterDetachWeaponDesc : CmdDesc
    {
        public byte HumanIndex { get; set; }
        public uint WeaponUID { get; set; }
        public bool NoFreeHand { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(HumanIndex);
            writer.Write(WeaponUID);
            writer.Write(NoFreeHand);
        }

        /// <summary>
        /// Order and types must stay in step with WriteTo. A new field has to go in the same
        /// position in both methods.
        /// </summary>
        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            HumanIndex = reader.ReadByte();
            WeaponUID = reader.ReadUInt32();
            NoFreeHand = reader.ReadBoolean();
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("HumanIndex = ").Append(HumanIndex).AppendLine();
            sb.Append("WeaponUID = ").Append(WeaponUID).AppendLine();
            sb.Append("NoFreeHand = ").Append(NoFreeHand).AppendLine();
            return sb;
        }
    }
}
