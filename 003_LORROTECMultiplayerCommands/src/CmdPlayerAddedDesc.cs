using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    /// <summary>
    /// The host tells the clients that a player joined. The host makes it by hand, with its key,
    /// so it can change the player for one recipient without touching the registered instance.
    /// </summary>
    public class CmdPlayerAddedDesc : CmdDesc
    {
        public CmdKey Key { get; private set; }
        public PlayerInfo Player { get; set; }

        public CmdPlayerAddedDesc()
        {
            Key = CmdKey.PlayerAdded;
            Player = new PlayerInfo();
        }

        public CmdPlayerAddedDesc(CmdKey key)
        {
            Key = key;
            Player = new PlayerInfo();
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
