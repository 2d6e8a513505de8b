/*
 * Defines the master-server message types: each carries typed fields, writes them to a
 * BinaryWriter and reads them back in the same fixed order. CmdMasterServerDesc bridges the
 * framework's DataWriter/DataReader entry points to virtual BinaryWriter/BinaryReader methods.
 * Every override calls the base method first and then handles its own fields, so a reader consumes
 * exactly what the matching writer produced. ToString(StringBuilder) follows the same chain and
 * appends one "Name = value" line per field. MasterServerCommands is the DescContainer that hosts
 * these messages.
 */
using System;
using System.Text;
using System.Collections.Generic;
using SM_NetworkCore;
using System.IO;
using SM_Core;

namespace SM_MasterServerCommands
{
	/// <summary>
	/// Carries one Version int after the base class's bytes, and the base adds none; the stream for
	/// this message is just 4 little-endian bytes.
	/// </summary>
	[AssemblyIndexOrder(0)]
	public class CmdConnectedToMasterServerDesc : CmdMasterServerDesc
	{
		public int Version { get; set; }
		
		public CmdConnectedToMasterServerDesc() : base() { }
		
		public override void WriteTo(BinaryWriter writer)
		{
			base.WriteTo(writer);
			writer.Write(this.Version);
		}
		
		public override void ReadFrom(BinaryReader reader)
		{
			base.ReadFrom(reader);
			this.Version = reader.ReadInt32();
		}
		
		public override StringBuilder ToString(StringBuilder sb)
		{
			base.ToString(sb);
			
			sb.Append("Version = ").
				AppendLine(this.Version.ToString());
			
			return sb;
		}
	}
	
	/// <summary>
	/// Same shape as the Version message, with a single int field that the constructor sets to 0.
	/// </summary>
	public class CmdConnectToMasterServerDesc : CmdMasterServerDesc
	{
		public int SomeData { get; set; }
		
		public CmdConnectToMasterServerDesc() : base()
		{
			this.SomeData = 0;
		}
		
		public override void WriteTo(BinaryWriter writer)
		{
			base.WriteTo(writer);
			writer.Write(this.SomeData);
		}
		
		public override void ReadFrom(BinaryReader reader)
		{
			base.ReadFrom(reader);
			this.SomeData = reader.ReadInt32();
		}
		
		public override StringBuilder ToString(StringBuilder sb)
		{
			base.ToString(sb);
			
			sb.Append("SomeData = ").
				AppendLine(this.SomeData.ToString());
			
			return sb;
		}
	}
	
	/// <summary>
	/// The stream layout is MpuID, GameType, HostCount, MpuToken (length-prefixed), then Hosts as a
	/// count plus one IpAddres blob each, then PingTime as a count plus one int each.
	/// </summary>
	public class CmdFindGameByPingDesc : CmdMasterServerDesc
	{
		public int MpuID { get; set; }
		public string MpuToken { get; set; }
		public int GameType { get; set; }
		public int HostCount { get; set; }
		public List<IpAddres> Hosts { get; set; }
		public List<int> PingTime { get; set; }
		
		public CmdFindGameByPingDesc() : base()
		{
			this.MpuID = -1;
			this.GameType = -1;
			this.HostCount = 0;
			this.Hosts = new List<IpAddres>();
			this.PingTime = new List<int>();
			// BinaryWriter.Write(string) throws on null, so the token starts empty rather than
			// null and an unset instance still serializes.
			this.MpuToken = string.Empty;
		}
		
		public override void WriteTo(BinaryWriter writer)
		{
			base.WriteTo(writer);
			writer.Write(this.MpuID);
			writer.Write(this.GameType);
			// HostCount is an independent int on the wire, separate from the list counts written
			// below; ReadFrom restores it as is and does not derive it from Hosts.
			writer.Write(this.HostCount);
			writer.Write(this.MpuToken);
			
			// With two hosts and two ping times this writes int 2, two IpAddres blobs, int 2, then
			// two 4-byte ints.
			writer.Write(this.Hosts.Count);
			foreach (IpAddres ipa in this.Hosts)
				ipa.WriteTo(writer);
			
			writer.Write(this.PingTime.Count);
			foreach (int i in this.PingTime)
				writer.Write(i);
		}
		
		public override void ReadFrom(BinaryReader reader)
		{
			base.ReadFrom(reader);
			this.MpuID = reader.ReadInt32();
			this.GameType = reader.ReadInt32();
			this.HostCount = reader.ReadInt32();
			this.MpuToken = reader.ReadString();
			
			// Clearing before filling lets an instance be reused for several reads without keeping
			// entries from an earlier message.
			this.Hosts.Clear();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				IpAddres ip = new IpAddres();
				ip.ReadFrom(reader);
				this.Hosts.Add(ip);
			}
			
			this.PingTime.Clear();
			count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
				this.PingTime.Add(reader.ReadInt32());
		}
		
		public override StringBuilder ToString(StringBuilder sb)
		{
			base.ToString(sb);
			sb.Append("MPU ID = ").AppendLine(this.MpuID.ToString());
			sb.Append("MPU Token = ").AppendLine(this.MpuToken);
			sb.Append("Game type = ").AppendLine(this.GameType.ToString());
			sb.Append("Host count = ").AppendLine(this.HostCount.ToString());
			
			// The loop runs to HostCount and indexes both Hosts and PingTime, so both lists must
			// hold at least HostCount entries for the dump to build; entry i pairs Hosts[i] with
			// PingTime[i].
			if (this.HostCount > 0)
				for (int i = 0; i < this.HostCount; i++)
					sb.Append("Host ").Append(i.ToString()).Append(": ").Append(this.Hosts[i].ToString()).Append(" - ").AppendLine(this.PingTime[i].ToString());
			
			return sb;
		}
	}
	
	/// <summary>
	/// Same identity fields as the ping-based search, without the host and ping lists; the order is
	/// MpuID, GameType, then the token string.
	/// </summary>
	public class CmdFindGameDesc : CmdMasterServerDesc
	{
		public int MpuID { get; set; }
		public string MpuToken { get; set; }
		public int GameType { get; set; }
		
		public CmdFindGameDesc() : base()
		{
			this.MpuID = -1;
			this.GameType = -1;
			this.MpuToken = string.Empty;
		}
		
		public override void WriteTo(BinaryWriter writer)
		{
			base.WriteTo(writer);
			writer.Write(this.MpuID);
			writer.Write(this.GameType);
			writer.Write(this.MpuToken);
		}
		
		public override void ReadFrom(BinaryReader reader)
		{
			base.ReadFrom(reader);
			this.MpuID = reader.ReadInt32();
			this.GameType = reader.ReadInt32();
			this.MpuToken = reader.ReadString();
		}
		
		public override StringBuilder ToString(StringBuilder sb)
		{
			base.ToString(sb);
			sb.Append("MPU ID = ").AppendLine(this.MpuID.ToString());
			sb.Append("MPU Token = ").AppendLine(this.MpuToken);
			sb.Append("Game type = ").AppendLine(this.GameType.ToString());
			
			return sb;
		}
	}
	
	public class CmdGameFoundDesc : CmdMasterServerDesc
	{
		public bool GameFound { get; set; }
		public HostInfo HostInfo { get; set; }
		
		public CmdGameFoundDesc() : base()
		{
			this.GameFound = false;
		}
		
		/// <summary>
		/// Only the boolean goes out when GameFound is false; when it is true, HostInfo must be
		/// non-null because its fields follow the flag.
		/// </summary>
		public override void WriteTo(BinaryWriter writer)
		{
			base.WriteTo(writer);
			writer.Write(this.GameFound);
			if (this.GameFound)
				this.HostInfo.WriteTo(writer);
			else
				this.HostInfo = null;
		}
		
		public override void ReadFrom(BinaryReader reader)
		{
			base.ReadFrom(reader);
			this.GameFound = reader.ReadBoolean();
			if (this.GameFound)
			{
				// The HostInfo instance comes from the HostInfo.GetHostInfo factory rather than a
				// constructor, and it fills itself from the stream right after.
				this.HostInfo = SM_NetworkCore.HostInfo.GetHostInfo<HostInfo>();
				this.HostInfo.ReadFrom(reader);
			}
			else
				this.HostInfo = null;
		}
		
		public override StringBuilder ToString(StringBuilder sb)
		{
			base.ToString(sb);
			sb.Append("Game found = ").AppendLine(this.GameFound.ToString());
			if (this.GameFound)
				this.HostInfo.ToString(sb);
			
			return sb;
		}
	}
	
	public class CmdGameListDesc : CmdMasterServerDesc
	{
		/// <summary>
		/// One game entry: a host id, that host's HostInfo and a list of player ints.
		/// </summary>
		public class GameInfo : IBinaryData
		{
			#region IBinaryData implementation
			
			/// <summary>
			/// The host fields are written one by one here, while ReadFrom hands the stream to
			/// HostInfo.ReadFrom, so this order must stay in step with what that method reads.
			/// </summary>
			public void WriteTo(BinaryWriter writer)
			{
				writer.Write(this.HostId);
				writer.Write(this.HostInfo.HostName);
				writer.Write(this.HostInfo.Guid);
				writer.Write(this.HostInfo.PlayersCount);
				writer.Write(this.HostInfo.PlayersLimit);
				writer.Write(this.HostInfo.IpAddres);
				writer.Write(this.HostInfo.Port);
				writer.Write(this.HostInfo.GameType);
				writer.Write(this.Players.Count);
				foreach (int player in this.Players)
					writer.Write(player);
			}
			
			public void ReadFrom(BinaryReader reader)
			{
				this.HostId = reader.ReadInt32();
				
				// The static HostInfoType is set to typeof(HostInfo) only around the factory call
				// and then put back, so other code that reads it later sees its earlier value
				// again.
				Type oldType = SM_NetworkCore.HostInfo.HostInfoType;
				SM_NetworkCore.HostInfo.HostInfoType = typeof(HostInfo);
				HostInfo hi = SM_NetworkCore.HostInfo.GetHostInfo<HostInfo>();
				hi.ReadFrom(reader);
				this.HostInfo = hi;
				SM_NetworkCore.HostInfo.HostInfoType = oldType;
				
				// Reads a player count, then that many 4-byte ints; zero leaves the list empty.
				this.Players.Clear();
				int count = reader.ReadInt32();
				for (int i = 0; i < count; i++)
					this.Players.Add(reader.ReadInt32());
			}
			
			public StringBuilder ToString(StringBuilder sb)
			{
				sb.AppendLine("Game info:");
				sb.Append("Host ID = ").AppendLine(this.HostId.ToString());
				sb.Append("Players count = ").AppendLine(this.Players.Count.ToString());
				
				this.HostInfo.ToString(sb);
				return sb;
			}
			
			#endregion
			
			public int HostId { get; set; }
			public HostInfo HostInfo { get; set; }
			public List<int> Players { get; set; }
			
			public GameInfo() : base()
			{
				this.Players = new List<int>();
			}
		}
		
		/// <summary>
		/// The game list goes on the wire first, then the seven connection and query strings in
		/// declared order; each defaults to empty so Write(string) never sees null.
		/// </summary>
		public List<GameInfo> GameInfos { get; set; }
		public string DBHost { get; set; }
		public string DBPort { get; set; }
		public string DBName { get; set; }
		public string DBUser { get; set; }
		public string DBPass { get; set; }
		public string Query { get; set; }
		public string QueryIDParam { get; set; }
		
		public CmdGameListDesc() : base()
		{
			this.GameInfos = new List<GameInfo>();
			this.DBHost = string.Empty;
			this.DBPort = string.Empty;
			this.DBName = string.Empty;
			this.DBUser = string.Empty;
			this.DBPass = string.Empty;
			this.Query = string.Empty;
			this.QueryIDParam = string.Empty;
		}
		
		/// <summary>
		/// A read needs the same order: count, GameInfo blobs, DBHost, DBPort, DBName, DBUser,
		/// DBPass, Query, QueryIDParam.
		/// </summary>
		public override void WriteTo(BinaryWriter writer)
		{
			base.WriteTo(writer);
			writer.Write(this.GameInfos.Count);
			foreach (GameInfo gi in this.GameInfos)
				gi.WriteTo(writer);
			writer.Write(this.DBHost);
			writer.Write(this.DBPort);
			writer.Write(this.DBName);
			writer.Write(this.DBUser);
			writer.Write(this.DBPass);
			writer.Write(this.Query);
			writer.Write(this.QueryIDParam);
		}
		
		public override void ReadFrom(BinaryReader reader)
		{
			base.ReadFrom(reader);
			int count = reader.ReadInt32();
			this.GameInfos.Clear();
			for (int i = 0; i < count; i++)
			{
				GameInfo gi = new GameInfo();
				gi.ReadFrom(reader);
				this.GameInfos.Add(gi);
			}
			this.DBHost = reader.ReadString();
			this.DBPort = reader.ReadString();
			this.DBName = reader.ReadString();
			this.DBUser = reader.ReadString();
			this.DBPass = reader.ReadString();
			this.Query = reader.ReadString();
			this.QueryIDParam = reader.ReadString();
		}
		
		public override StringBuilder ToString(StringBuilder sb)
		{
			base.ToString(sb);
			
			sb.Append("Game infos count = ").AppendLine(this.GameInfos.Count.ToString());
			if (this.GameInfos.Count > 0)
				for (int i = 0; i < this.GameInfos.Count; i++)
				{
					sb.Append("Game ").Append(i).AppendLine(":");
					this.GameInfos[i].ToString(sb);
				}
			
			// DBPass travels in the stream but is not included in this text dump.
			sb.Append("DBHost = ").AppendLine(this.DBHost);
			sb.Append("DBPort = ").AppendLine(this.DBPort);
			sb.Append("DBName = ").AppendLine(this.DBName);
			sb.Append("DBUser = ").AppendLine(this.DBUser);
			sb.Append("Query = ").AppendLine(this.Query);
			sb.Append("QueryIDParam = ").AppendLine(this.QueryIDParam);
			
			return sb;
		}
	}
	
	/// <summary>
	/// Written as a count followed by each HostInfo's own serialization; ReadFrom creates each
	/// entry through the GetHostInfo factory.
	/// </summary>
	public class CmdHostListDesc : CmdMasterServerDesc
	{
		public List<HostInfo> HostList { get; set; }
		
		public CmdHostListDesc() : base()
		{
			this.HostList = new List<HostInfo>();
		}
		
		public override void WriteTo(BinaryWriter writer)
		{
			base.WriteTo(writer);
			writer.Write(this.HostList.Count);
			foreach (HostInfo info in this.HostList)
				info.WriteTo(writer);
		}
		
		public override void ReadFrom(BinaryReader reader)
		{
			base.ReadFrom(reader);
			this.HostList.Clear();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				HostInfo info = HostInfo.GetHostInfo<HostInfo>();
				info.ReadFrom(reader);
				this.HostList.Add(info);
			}
		}
		
		public override StringBuilder ToString(StringBuilder sb)
		{
			base.ToString(sb);
			sb.Append("Host count = ").AppendLine(this.HostList.Count.ToString());
			if (this.HostList.Count > 0)
				for (int i = 0; i < this.HostList.Count; i++)
				{
					sb.Append("Host ").AppendLine(i.ToString());
					this.HostList[i].ToString(sb);
				}
			
			return sb;
		}
	}
	
	/// <summary>
	/// HostsCount is written as the list length, but WriteTo then emits every entry in HostsInfo;
	/// the two must be equal or the reader, which reads HostsCount entries, will fall out of step.
	/// </summary>
	public class CmdHostsFoundDesc : CmdMasterServerDesc
	{
		public int HostsCount { get; set; }
		public List<IpAddres> HostsInfo { get; set; }
		
		public CmdHostsFoundDesc() : base()
		{
			this.HostsInfo = new List<IpAddres>();
		}
		
		public override void WriteTo(BinaryWriter writer)
		{
			base.WriteTo(writer);
			writer.Write(this.HostsCount);
			// When HostsCount is 0 or negative no addresses are written, and ReadFrom likewise
			// reads none.
			if (this.HostsCount > 0)
				foreach (IpAddres ipaddress in this.HostsInfo)
					ipaddress.WriteTo(writer);
		}
		
		public override void ReadFrom(BinaryReader reader)
		{
			base.ReadFrom(reader);
			this.HostsInfo.Clear();
			
			this.HostsCount = reader.ReadInt32();
			if (this.HostsCount > 0)
				for (int i = 0; i < this.HostsCount; i++)
				{
					IpAddres addres = new IpAddres();
					addres.ReadFrom(reader);
					this.HostsInfo.Add(addres);
				}
		}
		
		public override StringBuilder ToString(StringBuilder sb)
		{
			base.ToString(sb);
			sb.Append("Host count = ").AppendLine(this.HostsCount.ToString());
			if (this.HostsCount > 0)
				for (int i = 0; i < this.HostsCount; i++)
					sb.Append("Host address ").Append(i).Append(": ").AppendLine(this.HostsInfo[i].ToString());
			
			return sb;
		}
	}
	
	/// <summary>
	/// The base message adds no bytes of its own; ClientInfo is not serialized and is only printed
	/// when set.
	/// </summary>
	public class CmdMasterServerDesc : CmdDesc
	{
		public ClientInfo ClientInfo { get; set; }
		
		public CmdMasterServerDesc() : base() { }
		
		/// <summary>
		/// The DataWriter/DataReader overrides cast to the Binary types and dispatch to the virtual
		/// overloads below, so a derived class only overrides the BinaryWriter/BinaryReader pair.
		/// </summary>
		public override void WriteTo(DataWriter writer) { WriteTo((BinaryWriter)writer); }
		public override void ReadFrom(DataReader reader) { ReadFrom((BinaryReader)reader); }
		public virtual void WriteTo(BinaryWriter writer) { }
		public virtual void ReadFrom(BinaryReader reader) { }
		
		/// <summary>
		/// Decodes through CmdDesc.Unpack and narrows with "as", so data that decodes to a
		/// non-master-server message yields null rather than an exception.
		/// </summary>
		new public static CmdMasterServerDesc Unpack(byte[] data)
		{
			CmdDesc desc = CmdDesc.Unpack(data);
			return (desc as CmdMasterServerDesc);
		}
		
		/// <summary>
		/// With ClientInfo null nothing is appended, and derived dumps start directly with their
		/// own fields.
		/// </summary>
		public override StringBuilder ToString(StringBuilder sb)
		{
			if (this.ClientInfo != null)
				sb.Append("FromID = ").AppendLine(this.ClientInfo.ID.ToString());
			
			return sb;
		}
	}
	
	public class CmdRegisterHostAnswerDesc : CmdMasterServerDesc
	{
		/// <summary>
		/// Stored as one byte on the wire: Success is 0, AlredyHost 1, AlredyPlayer 2.
		/// </summary>
		public enum RegisterHostResult : byte
		{
			Success,
			AlredyHost,
			AlredyPlayer
		}
		
		public RegisterHostResult RegisterHostAnswer { get; set; }
		public string HTTPServerUrl { get; set; }
		
		public CmdRegisterHostAnswerDesc() : base()
		{
			this.HTTPServerUrl = string.Empty;
		}
		
		public override void WriteTo(BinaryWriter writer)
		{
			base.WriteTo(writer);
			writer.Write((byte)this.RegisterHostAnswer);
			writer.Write(this.HTTPServerUrl);
		}
		
		public override void ReadFrom(BinaryReader reader)
		{
			base.ReadFrom(reader);
			// The byte is cast back without a range check, so a value such as 7 yields an enum
			// value with no named member instead of failing.
			this.RegisterHostAnswer = (RegisterHostResult)reader.ReadByte();
			this.HTTPServerUrl = reader.ReadString();
		}
		
		public override StringBuilder ToString(StringBuilder sb)
		{
			base.ToString(sb);
			sb.Append("Result = ").AppendLine(this.RegisterHostAnswer.ToString());
			sb.Append("HTTP server URL = ").AppendLine(this.HTTPServerUrl);
			return sb;
		}
	}
	
	/// <summary>
	/// HostInfo must be assigned before WriteTo or ToString, since both call into it directly.
	/// </summary>
	public class CmdRegisterHostDesc : CmdMasterServerDesc
	{
		public HostInfo HostInfo { get; set; }
		
		public CmdRegisterHostDesc() : base() { }
		
		public override void WriteTo(BinaryWriter writer)
		{
			base.WriteTo(writer);
			this.HostInfo.WriteTo(writer);
		}
		
		public override void ReadFrom(BinaryReader reader)
		{
			base.ReadFrom(reader);
			HostInfo info = SM_NetworkCore.HostInfo.GetHostInfo<HostInfo>();
			info.ReadFrom(reader);
			this.HostInfo = info;
		}
		
		public override StringBuilder ToString(StringBuilder sb)
		{
			base.ToString(sb);
			this.HostInfo.ToString(sb);
			
			return sb;
		}
	}
	
	/// <summary>
	/// Sends no fields beyond the base, which writes nothing, so the message body is empty.
	/// </summary>
	public class CmdRequestGameListDesc : CmdMasterServerDesc
	{
		public CmdRequestGameListDesc() : base() { }
	}
	
	public class CmdRequestHostListDesc : CmdMasterServerDesc
	{
		public int GameType { get; set; }
		
		public CmdRequestHostListDesc() : base() { }
		
		public override void WriteTo(BinaryWriter writer)
		{
			base.WriteTo(writer);
			writer.Write(this.GameType);
		}
		
		public override void ReadFrom(BinaryReader reader)
		{
			base.ReadFrom(reader);
			this.GameType = reader.ReadInt32();
		}
		
		public override StringBuilder ToString(StringBuilder sb)
		{
			base.ToString(sb);
			sb.Append("Game type = ").AppendLine(this.GameType.ToString());
			
			return sb;
		}
	}
	
	/// <summary>
	/// Like the game-list request, this has no payload of its own and relies on the base methods.
	/// </summary>
	public class CmdUnregisterHostDesc : CmdMasterServerDesc
	{
		public CmdUnregisterHostDesc() : base() { }
	}
	
	/// <summary>
	/// Two ints, count then limit, both 0 by default.
	/// </summary>
	public class CmdUpdateHostDesc : CmdMasterServerDesc
	{
		public int PlayersCount { get; set; }
		public int PlayersLimit { get; set; }
		
		public CmdUpdateHostDesc() : base()
		{
			this.PlayersCount = 0;
			this.PlayersLimit = 0;
		}
		
		public override void WriteTo(BinaryWriter writer)
		{
			base.WriteTo(writer);
			writer.Write(this.PlayersCount);
			writer.Write(this.PlayersLimit);
		}
		
		public override void ReadFrom(BinaryReader reader)
		{
			base.ReadFrom(reader);
			this.PlayersCount = reader.ReadInt32();
			this.PlayersLimit = reader.ReadInt32();
		}
		
		public override StringBuilder ToString(StringBuilder sb)
		{
			base.ToString(sb);
			sb.Append("Players count = ").AppendLine(this.PlayersCount.ToString());
			sb.Append("Players limit = ").AppendLine(this.PlayersLimit.ToString());
			
			return sb;
		}
	}
	
	/// <summary>
	/// Exposes the log layer names as constants and hands 50000 to the DescContainer base
	/// constructor.
	/// </summary>
	public class MasterServerCommands : DescContainer
	{
		public const string LogLayer = "MS";
		public const string LogLayerConnection = "MS.Connection";
		
		public MasterServerCommands() : base(50000) { }
	}
}
