/*
 * Carries a cause string after the base command fields and reads it back with ReadString.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdDisconnectDesc : CmdDesc
    {
        public string Cause { get; set; }

        /// <summary>
        /// Starts as an empty string, so WriteTo and ToString have a non-null value before anything
        /// is read.
        /// </summary>
        public CmdDisconnectDesc()
        {
            Cause = string.Empty;
        }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(Cause);
        }

        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            Cause = reader.ReadString();
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("Cause = ").Append(Cause).AppendLine();
            return sb;
        }
    }
}
