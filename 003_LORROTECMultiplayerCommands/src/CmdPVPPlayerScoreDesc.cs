/*
 * Carries an int player id and an int score after the base command fields. Both are read back in
 * write order and logged.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdPVPPlayerScoreDesc : CmdDesc
    {
        public int PlayerId { get; set; }
        public int Score { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(PlayerId);
            writer.Write(Score);
        }

        /// <summary>
        /// Both ints use GetInt, and PlayerId comes first, just as it is written.
        /// </summary>
        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            PlayerId = reader.GetInt();
            Score = reader.GetInt();
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("PlayerId = ").Append(PlayerId).AppendLine();
            sb.Append("Score = ").Append(Score).AppendLine();
            return sb;
        }
    }
}
