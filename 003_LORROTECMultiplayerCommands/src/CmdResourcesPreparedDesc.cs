/*
 * Carries the id of the player the prepared resources are for, after the base command's data.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdResourcesPreparedDesc : CmdDesc
    {
        public int ForPlayerID { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(ForPlayerID);
        }

        /// <summary>
        /// Reads the base data, then the int, matching WriteTo's order. Any change must be made on
        /// both sides.
        /// </summary>
        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            ForPlayerID = reader.GetInt();
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("ForPlayerID = ").Append(ForPlayerID).AppendLine();
            return sb;
        }
    }
}
