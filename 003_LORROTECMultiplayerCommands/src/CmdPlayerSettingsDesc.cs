/*
 * Wraps a PlayerInfo so a player's settings travel after the base command's data, written and read
 * in that order.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdPlayerSettingsDesc : CmdDesc
    {
        public PlayerInfo PlayerInfo { get; set; }

        /// <summary>
        /// Gives PlayerInfo a value up front, so WriteTo and ToString have one to use before any
        /// read.
        /// </summary>
        public CmdPlayerSettingsDesc()
        {
            PlayerInfo = new PlayerInfo();
        }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            PlayerInfo.WriteTo(writer);
        }

        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            // A new PlayerInfo replaces the old one before reading, so values never merge into the
            // previous instance. A read that fails midway leaves the new one partly filled.
            PlayerInfo = new PlayerInfo();
            PlayerInfo.ReadFrom(reader);
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.AppendLine("PlayerInfo:");
            PlayerInfo.ToString(sb);
            return sb;
        }
    }
}
