using System.IO;
using System.Text;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    /// <summary>
    /// The game's host description: the network core's one plus the arena the host plays.
    /// </summary>
    public class IGHostInfo : HostInfo
    {
        public int ArenaType { get; set; }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(ArenaType);
        }

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);
            ArenaType = reader.ReadInt32();
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            base.ToString(sb);
            sb.Append("Arena type = ").Append(ArenaType).AppendLine();
            return sb;
        }
    }
}
