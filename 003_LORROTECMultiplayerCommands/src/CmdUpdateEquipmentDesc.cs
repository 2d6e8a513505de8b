/*
 * Carries a player index and a weapon set id, both ints, after the base command's data.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdUpdateEquipmentDesc : CmdDesc
    {
        public int PlayerIndex { get; set; }
        public int WeaponSetID { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(PlayerIndex);
            writer.Write(WeaponSetID);
        }

        /// <summary>
        /// Reads PlayerIndex before WeaponSetID, as WriteTo writes them. Because both are ints, a
        /// swap on one side would go unnoticed on the wire.
        /// </summary>
        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            PlayerIndex = reader.GetInt();
            WeaponSetID = reader.GetInt();
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("PlayerIndex = ").Append(PlayerIndex).AppendLine();
            sb.Append("WeaponSetID = ").Append(WeaponSetID).AppendLine();
            return sb;
        }
    }
}
