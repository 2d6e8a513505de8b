/*
 * Carries one weapon unique id, a uint, after the base command's data.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdWeaponMoveToBrokenListDesc : CmdDesc
    {
        public uint WeaponUID { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(WeaponUID);
        }

        /// <summary>
        /// ReadUInt32 matches the uint WriteTo writes. Both must change together.
        /// </summary>
        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            WeaponUID = reader.ReadUInt32();
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("WeaponUID = ").Append(WeaponUID).AppendLine();
            return sb;
        }
    }
}
