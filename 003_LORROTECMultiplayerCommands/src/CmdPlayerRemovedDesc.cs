/*
 * Carries one player id after the base command's data.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdPlayerRemovedDesc : CmdDesc
    {
        public int PlayerId { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(PlayerId);
        }

        /// <summary>
        /// Reads the base data first and then the int, mirroring WriteTo. Both sides must change
        /// together or peers disagree on the layout.
        /// </summary>
        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            PlayerId = reader.GetInt();
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("PlayerId = ").Append(PlayerId).AppendLine();
            return sb;
        }
    }
}
