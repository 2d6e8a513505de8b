/*
 * Carries an int player id and an int win count after the base command fields. Both are read back
 * in write order and logged.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdPVPPlayerWinsDesc : CmdDesc
    {
        public int PlayerId { get; set; }
        public int Wins { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(PlayerId);
            writer.Write(Wins);
        }

        /// <summary>
        /// PlayerId is read before Wins, matching WriteTo; swapping them would exchange the two
        /// values.
        /// </summary>
        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            PlayerId = reader.GetInt();
            Wins = reader.GetInt();
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("PlayerId = ").Append(PlayerId).AppendLine();
            sb.Append("Wins = ").Append(Wins).AppendLine();
            return sb;
        }
    }
}
