/*
 * Carries a connected flag and an MpuID, written after the base command's data and read back in
 * the same order.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdPlayerConnectedDesc : CmdDesc
    {
        public bool Connected { get; set; }
        public int MpuID { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(Connected);
            writer.Write(MpuID);
        }

        /// <summary>
        /// Reads in the order WriteTo writes: base data, then the flag, then the id. Reordering
        /// either side alone shifts every later field.
        /// </summary>
        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            Connected = reader.ReadBoolean();
            MpuID = reader.GetInt();
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("Connected = ").Append(Connected).AppendLine();
            sb.Append("MpuID = ").Append(MpuID).AppendLine();
            return sb;
        }
    }
}
