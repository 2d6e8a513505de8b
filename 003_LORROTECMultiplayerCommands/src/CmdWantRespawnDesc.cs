/*
 * Carries one RespawnData after the base command's data. Nothing here assigns RespawnData before
 * ReadFrom, so a sender sets it before calling WriteTo or ToString.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdWantRespawnDesc : CmdDesc
    {
        public RespawnData RespawnData { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            RespawnData.WriteTo(writer);
        }

        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            // Reads into a fresh RespawnData and assigns it only after the read returns, so a
            // failed read keeps the previous value.
            RespawnData respawnData = new RespawnData();
            respawnData.ReadFrom(reader);
            RespawnData = respawnData;
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.AppendLine("RespawnData:");
            RespawnData.ToString(sb);
            return sb;
        }
    }
}
