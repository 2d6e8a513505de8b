/*
 * Carries one respawn point index byte, from 0 to 255, after the base command's data.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdRespawnDesc : CmdDesc
    {
        public byte RespawnPointIndex { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(RespawnPointIndex);
        }

        /// <summary>
        /// ReadByte matches the single byte WriteTo writes. The index can never exceed 255 on the
        /// wire.
        /// </summary>
        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            RespawnPointIndex = reader.ReadByte();
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("RespawnPointIndex = ").Append(RespawnPointIndex).AppendLine();
            return sb;
        }
    }
}
