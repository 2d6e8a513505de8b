/*
 * Carries a client version and a PlayerInfo. WriteTo sends the base fields, then Version, then the
 * player's own serialized data, and ReadFrom reads them in that order into a fresh PlayerInfo.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdCanConnectDesc : CmdDesc
    {
        /// <summary>
        /// Declared with new, so it hides the inherited Version. Code that holds a CmdDesc
        /// reference reaches the base member, not this one.
        /// </summary>
        public new int Version { get; set; }
        public PlayerInfo PlayerInfo { get; set; }

        public CmdCanConnectDesc()
        {
            PlayerInfo = new PlayerInfo();
        }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(Version);
            PlayerInfo.WriteTo(writer);
        }

        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            Version = reader.GetInt();
            PlayerInfo = new PlayerInfo();
            PlayerInfo.ReadFrom(reader);
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("Version = ").Append(Version).AppendLine();
            sb.AppendLine("PlayerInfo:");
            PlayerInfo.ToString(sb);
            return sb;
        }
    }
}
