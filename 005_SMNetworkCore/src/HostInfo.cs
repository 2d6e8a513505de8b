/*
 * Describes a game host as a record of name, guid, player counts, address, port and game type,
 * written and read in the same order. GetHostInfo lets a game swap in its own subclass through
 * HostInfoType. The virtual members let that subclass add its own fields.
 */
using System;
using System.IO;
using System.Text;
using SM_Core;

namespace SM_NetworkCore
{
    /// <summary>
    /// A game host as the master server and the finders know it. GetHostInfo makes an instance of
    /// HostInfoType, so a game can hand its own derived description to the readers.
    /// </summary>
    public class HostInfo : IBinaryData
    {
        public static Type HostInfoType = typeof(HostInfo);

        public string HostName { get; set; }
        public string Guid { get; set; }
        public int PlayersCount { get; set; }
        public int PlayersLimit { get; set; }
        public IpAddres IpAddres { get; set; }
        public int Port { get; set; }
        public int GameType { get; set; }

        public HostInfo()
        {
            HostName = string.Empty;
            Guid = string.Empty;
            IpAddres = new IpAddres();
        }

        public static T GetHostInfo<T>() where T : HostInfo
        {
            // HostInfoType is used when it is T or derives from T; otherwise T itself is created.
            // Example: with HostInfoType set to a subclass MyHost, GetHostInfo<HostInfo>() returns
            // a MyHost, while asking for a sibling subclass of HostInfo returns that sibling.
            return (T)Activator.CreateInstance(typeof(T).IsAssignableFrom(HostInfoType) ? HostInfoType : typeof(T));
        }

        public virtual void WriteTo(BinaryWriter writer)
        {
            writer.Write(HostName);
            writer.Write(Guid);
            writer.Write(PlayersCount);
            writer.Write(PlayersLimit);
            // Goes through the IBinaryData extension, which calls IpAddres.WriteTo.
            writer.Write(IpAddres);
            writer.Write(Port);
            writer.Write(GameType);
        }

        public virtual void ReadFrom(BinaryReader reader)
        {
            HostName = reader.ReadString();
            Guid = reader.ReadString();
            PlayersCount = reader.ReadInt32();
            PlayersLimit = reader.ReadInt32();
            // Reads into the instance the constructor made instead of creating a new one.
            IpAddres.ReadFrom(reader);
            Port = reader.ReadInt32();
            GameType = reader.ReadInt32();
        }

        public virtual StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("Host name = ").AppendLine(HostName);
            sb.Append("Guid = ").AppendLine(Guid);
            sb.Append("Players = ").Append(PlayersCount).Append('/').Append(PlayersLimit).AppendLine();
            sb.Append("Address = ").Append(IpAddres).Append(':').Append(Port).AppendLine();
            sb.Append("Game type = ").Append(GameType).AppendLine();
            return sb;
        }
    }
}
