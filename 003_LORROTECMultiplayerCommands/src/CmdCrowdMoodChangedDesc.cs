/*
 * Carries one int, NewGloryPoints, after the base command fields and reads it back with GetInt.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdCrowdMoodChangedDesc : CmdDesc
    {
        public int NewGloryPoints { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(NewGloryPoints);
        }

        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            NewGloryPoints = reader.GetInt();
        }

        /// <summary>
        /// Logs only NewGloryPoints; base fields do not appear.
        /// </summary>
        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("NewGloryPoints = ").Append(NewGloryPoints).AppendLine();
            return sb;
        }
    }
}
