/*
 * Carries one int PlayerWhomId after the base command fields and reads it back with GetInt.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdMoveDownCompleteDesc : CmdDesc
    {
        public int PlayerWhomId { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(PlayerWhomId);
        }

        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            PlayerWhomId = reader.GetInt();
        }

        /// <summary>
        /// Logs only PlayerWhomId; base.ToString is not called.
        /// </summary>
        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("PlayerWhomId = ").Append(PlayerWhomId).AppendLine();
            return sb;
        }
    }
}
