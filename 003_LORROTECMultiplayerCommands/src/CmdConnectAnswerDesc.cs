/*
 * Answers a connection request with a result code, a client id and a list of PlayerInfo entries,
 * in that order after the base fields. ToString logs the code, the id, the count and then each
 * player.
 */
using System.Collections.Generic;
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdConnectAnswerDesc : CmdDesc
    {
        /// <summary>
        /// Byte-backed and numbered from 0 in declaration order, so CanNotConnect_SessionFull
        /// travels as 2.
        /// </summary>
        public enum CanConnectResult : byte
        {
            CanConnectOK,
            CanOnlyReconnect,
            CanNotConnect_SessionFull,
            CanNotConnect_WrongClientVersion
        }

        public CanConnectResult CanConnect { get; set; }
        public int ClientId { get; set; }
        public List<PlayerInfo> Players { get; set; }

        public CmdConnectAnswerDesc()
        {
            Players = new List<PlayerInfo>();
        }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write((byte)CanConnect);
            writer.Write(ClientId);
            writer.WriteList(Players);
        }

        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            // The cast has no range check: an unlisted byte such as 7 yields an enum value with no
            // name.
            CanConnect = (CanConnectResult)reader.ReadByte();
            ClientId = reader.GetInt();
            // Reads into the list made by the constructor instead of assigning a new one.
            reader.ReadList(Players);
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("CanConnect = ").Append(CanConnect).AppendLine();
            sb.Append("ClientId = ").Append(ClientId).AppendLine();
            sb.Append("Players count = ").Append(Players.Count).AppendLine();
            foreach (var item in Players)
            {
                item.ToString(sb);
            }
            return sb;
        }
    }
}
