using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    /// <summary>
    /// The host tells the clients that a player joined. The host makes it by hand (the key names
    /// the command), so it can change the player for one recipient without touching the
    /// registered instance.
    /// </summary>
    public class CmdPlayerAddedDesc : CmdDesc
    {
        public PlayerInfo Player { get; set; }

        public CmdPlayerAddedDesc()
        {
            Player = new PlayerInfo();
        }

        public CmdPlayerAddedDesc(CmdKey key)
            : this()
        {
        }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            Player.WriteTo(writer);
        }

        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            Player = new PlayerInfo();
            Player.ReadFrom(reader);
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.AppendLine("Player:");
            Player.ToString(sb);
            return sb;
        }
    }
}
