/*
 * Declares the concrete connection packets, each fixing its type code through the base
 * constructor. Only HostPacket and AllowConnectPacket add fields. The others are just the
 * four-byte type header, so the type alone carries their meaning.
 */
using LORROTEC.MultiplayerCommands;
using SM_Core;

namespace ChordPackets
{
#region Chord Find/Host packets
    public class FindHostPacket : ChordPacket
    {
        public FindHostPacket() : base(Type.CHFFindHost)
        {

        }
    }

    public class HostPacket : ChordPacket
    {
        /// <summary>
        /// Starts with a host info object from HostInfo.GetHostInfo, which ReadData passes to
        /// ReadIBinaryData and then replaces with the result cast to IGHostInfo.
        /// </summary>
        public IGHostInfo HostInfo = SM_NetworkCore.HostInfo.GetHostInfo<IGHostInfo>();

        public HostPacket() : base(Type.CHFHost)
        {

        }

        protected override void Pack(System.IO.BinaryWriter dataWriter)
        {
            base.Pack(dataWriter);
            dataWriter.Write(HostInfo);
        }

        protected override void ReadData(System.IO.BinaryReader reader)
        {
            base.ReadData(reader);
            HostInfo = reader.ReadIBinaryData(HostInfo) as IGHostInfo;
        }
    }

    public class NotHostPacket : ChordPacket
    {
        public NotHostPacket() :
            base(Type.CHFNotHost)
        {

        }
    }
#endregion

#region Connect packets
    public class ConnectPacket : ChordPacket
    {
        public ConnectPacket() : base(Type.CNCConnect)
        {

        }
    }

    public class AllowConnectPacket : ChordPacket
    {
        public int ServerId { get; set; }

        public int YouId { get; set; }

        public AllowConnectPacket() :
            base(Type.CNCAllowConnect)
        {

        }

        /// <summary>
        /// The field order must match ReadData. With ServerId 1 and YouId 2 the packet is 12 bytes:
        /// type 101, then 1, then 2.
        /// </summary>
        protected override void Pack(System.IO.BinaryWriter dataWriter)
        {
            base.Pack(dataWriter);
            dataWriter.Write(ServerId);
            dataWriter.Write(YouId);
        }

        protected override void ReadData(System.IO.BinaryReader reader)
        {
            base.ReadData(reader);
            ServerId = reader.ReadInt32();
            YouId = reader.ReadInt32();
        }
    }

    public class DenyConnectPacket : ChordPacket
    {
        public DenyConnectPacket() : base(Type.CNCDenyConnect)
        {

        }
    }

    public class DisconnectPacket : ChordPacket
    {
        public DisconnectPacket() : base(Type.CNCDisconnect)
        {

        }
    }
#endregion
}
