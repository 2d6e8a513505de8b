/*
 * Carries an int player id and an int star count after the base command fields. Both are read back
 * in write order and logged.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdPVPPlayerStarsDesc : CmdDesc
    {
        public int PlayerId { get; set; }
        public int Stars { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(PlayerId);
            writer.Write(Stars);
        }

        /// <summary>
        /// PlayerId is read before Stars, matching WriteTo; swapping them would exchange the two
        /// values.
        /// </summary>
        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            PlayerId = reader.GetInt();
            Stars = reader.GetInt();
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("PlayerId = ").Append(PlayerId).AppendLine();
            sb.Append("Stars = ").Append(Stars).AppendLine();
            return sb;
        }
    }
}
