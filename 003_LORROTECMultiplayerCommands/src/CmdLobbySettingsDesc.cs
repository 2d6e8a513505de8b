/*
 * Carries one int ArenaType after the base command fields, read back with GetInt to match the int
 * written.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdLobbySettingsDesc : CmdDesc
    {
        public int ArenaType { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(ArenaType);
        }

        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            ArenaType = reader.GetInt();
        }

        /// <summary>
        /// Prints ArenaType alone; base fields are left out.
        /// </summary>
        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("ArenaType = ").Append(ArenaType).AppendLine();
            return sb;
        }
    }
}
