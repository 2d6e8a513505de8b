/*
 * Carries an int player index and an sbyte award index after the base fields. Both are read back
 * in the same order and logged one per line.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdCrowdAwardDesc : CmdDesc
    {
        public int PlayerIndex { get; set; }
        public sbyte AwardIndex { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(PlayerIndex);
            writer.Write(AwardIndex);
        }

        /// <summary>
        /// GetInt and then ReadSByte must mirror the int and then the sbyte that WriteTo writes.
        /// </summary>
        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            PlayerIndex = reader.GetInt();
            AwardIndex = reader.ReadSByte();
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("PlayerIndex = ").Append(PlayerIndex).AppendLine();
            sb.Append("AwardIndex = ").Append(AwardIndex).AppendLine();
            return sb;
        }
    }
}
