/*
 * Discovers game hosts among the nodes joined to the connection's channel. Every m_updateTimer
 * seconds, Tick drops cached hosts whose node has left the channel and sends a find-host packet to
 * each joined node. OnDataReceived is subscribed in the constructor and unsubscribed in DeInit. It
 * answers such queries from other nodes and fills the cache from their host and not-host replies.
 * PollHostInfo hands callers an array copy of the cache.
 */
using ChordPackets;
using LORROTEC.MultiplayerCommands;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ChordHostFinder
{
	/// <summary>
	/// Frame time since the last poll; Tick subtracts the period rather than zeroing it, so an
	/// overshoot carries over (2.3 seconds leaves 0.3 toward the next poll).
	/// </summary>
	private float m_currentTimer = 0.0f;
	private ChordNetworkConnection m_connection;
	/// <summary>
	/// Hosts found so far, kept unique by Guid through the CHFHost branch of OnDataReceived.
	/// </summary>
	private List< IGHostInfo > m_pollHostInfo = new List< IGHostInfo >();
	private float m_updateTimer = 2.0f;

	public ChordHostFinder( ChordNetworkConnection connection )
	{
		m_connection = connection;
		m_connection.Channel.EventOnDataReceived += OnDataReceived;
	}

	public void Tick()
	{
		m_currentTimer += Time.deltaTime;

		if ( m_currentTimer >= m_updateTimer )
		{
			m_currentTimer -= m_updateTimer;

			List<string> joinedList = m_connection.Channel.GetJoinedNodeList();

			// remove disconnected
			for ( int i = 0; i < m_pollHostInfo.Count; )
			{
                // The index only advances when the entry is kept; after RemoveAt the next entry
                // has shifted into slot i, so it is checked without incrementing.
                if (joinedList.Any(c => c == m_pollHostInfo[i].Guid))
				{
					i++;
				}
				else
				{
					m_pollHostInfo.RemoveAt(i);
				}
			}

			// re ask
			foreach (string joinedNodeData in m_connection.Channel.GetJoinedNodeList())
			{
                m_connection.Channel.SendData(joinedNodeData, "ChordPacket", ChordPacket.GetPacket<FindHostPacket>().GetBytes());
			}
		}
	}

	public void DeInit()
	{
		m_connection.Channel.EventOnDataReceived -= OnDataReceived;
	}

	public LORROTEC.MultiplayerCommands.IGHostInfo[] PollHostInfo()
	{
		return m_pollHostInfo.ToArray();
	}

	private void OnDataReceived( string nodeName, string payLoadType, byte[] data)
	{
        if (payLoadType == "ChordPacket")
		{
			ChordPacket.Type type = ChordPacket.GetDataType(data);
			
			switch (type)
			{
			case ChordPacket.Type.CHFFindHost:
				// The reply packet is obtained from GetPacket, not read from the incoming data,
				// and its HostInfo fields are filled only when this node is the server.
				HostPacket hostPacket = ChordPacket.GetPacket<HostPacket>();
				
				if (m_connection.IsServer())
				{
					hostPacket.HostInfo.GameType = (int)SM_NetworkCore.GameType.Host;
					hostPacket.HostInfo.HostName = m_connection.HostName;
					hostPacket.HostInfo.Guid = ChordManager.GetName();
					hostPacket.HostInfo.PlayersLimit = SingletonGameObject<MultiPlayerManager>.Instance.GetPlayersLimit();
                    hostPacket.HostInfo.ArenaType = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().ArenaType;
					hostPacket.HostInfo.PlayersCount = m_connection.ConnectedPlayers;
                    m_connection.Channel.SendData(nodeName, "ChordPacket", hostPacket.GetBytes());
				}
				else
				{
					// A non-server replies with a not-host packet so the asking node removes it
					// from its cache (see CHFNotHost).
					NotHostPacket notHost = ChordPacket.GetPacket<NotHostPacket>();
                    m_connection.Channel.SendData(nodeName, "ChordPacket", notHost.GetBytes());
				}

				break;
			case ChordPacket.Type.CHFHost:
				HostPacket hostP = ChordPacket.ReadPacket<HostPacket>(data);

				// A server fills Guid from ChordManager.GetName(), so a reply's Guid is expected
				// to match the sending node; a mismatch is only logged and the packet is still
				// cached.
				if (hostP.HostInfo.Guid != nodeName)
				{
					Debug.LogError("!!ERROR!! Is it possible?");
				}

				// add only new unique hosts
				if (m_pollHostInfo.All(c => c.Guid != hostP.HostInfo.Guid))
				{
					m_pollHostInfo.Add(hostP.HostInfo);
				}

				break;
			case ChordPacket.Type.CHFNotHost:
				// Looks up by sending node name, matching the Guid that servers put in their host
				// replies.
				int indexForRemove = m_pollHostInfo.FindIndex(c => c.Guid == nodeName);

				if (indexForRemove != -1)
				{
					m_pollHostInfo.RemoveAt(indexForRemove);
				}

				break;
			default:
				break;
			}
		}
	}
}
