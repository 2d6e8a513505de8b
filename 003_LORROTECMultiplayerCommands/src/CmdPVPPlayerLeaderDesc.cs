/*
 * Carries an int player id and a bool leader flag after the base command fields. Both are read
 * back in that order and logged one per line.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdPVPPlayerLeaderDesc : CmdDesc
    {
        public int PlayerId { get; set; }
        public bool IsLeader { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(PlayerId);
            writer.Write(IsLeader);
        }

        /// <summary>
        /// GetInt then ReadBoolean must mirror the int then the bool that WriteTo writes.
        /// </summary>
        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            PlayerId = reader.GetInt();
            IsLeader = reader.ReadBoolean();
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("PlayerId = ").Append(PlayerId).AppendLine();
            sb.Append("IsLeader = ").Append(IsLeader).AppendLine();
            return sb;
        }
    }
}
