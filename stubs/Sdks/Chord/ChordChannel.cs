// Stand-in for ChordChannel (a joined channel of the Samsung Chord peer-to-peer SDK). The nodes of
// every process on this machine share one channel, the loopback standing for the Wlan interface:
// each joined node has a UDP socket on 127.0.0.1 and a file named after the node in the channel's
// folder (its process and port inside). SendData hands the bytes to the named node, which gets them
// through EventOnDataReceived(fromNode, payloadType, data). As with the SDK, the events come later
// on the main loop: ChordDispatcher reads each frame what arrived before that frame (what a handler
// sends in turn arrives on the next frame).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

public class ChordChannel
{
    private const byte DataKind = 0;
    private const byte LeftKind = 1;

    private static readonly string sm_folder = Path.Combine(Path.GetTempPath(), "chord-channel");
    private static readonly List<ChordChannel> sm_local = new List<ChordChannel>();

    private Socket m_socket;

    public event Action<string, string, byte[]> EventOnDataReceived;
    public event Action<string> EventOnNodeLeft;

    public string NodeName { get; private set; }

    private ChordChannel(string nodeName)
    {
        NodeName = nodeName;
    }

    internal static ChordChannel Join(string nodeName)
    {
        ChordDispatcher.Ensure();
        var channel = new ChordChannel(nodeName);
        channel.m_socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        channel.m_socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
        channel.m_socket.Blocking = false;
        Directory.CreateDirectory(sm_folder);
        int port = ((IPEndPoint)channel.m_socket.LocalEndPoint).Port;
        File.WriteAllText(Path.Combine(sm_folder, nodeName), Process.GetCurrentProcess().Id + " " + port);
        lock (sm_local)
        {
            sm_local.Add(channel);
        }
        return channel;
    }

    internal void Leave()
    {
        if (m_socket == null)
        {
            return;
        }
        File.Delete(Path.Combine(sm_folder, NodeName));
        foreach (string other in GetJoinedNodeList())
        {
            Send(other, LeftKind, string.Empty, new byte[0]);
        }
        lock (sm_local)
        {
            sm_local.Remove(this);
        }
        m_socket.Close();
        m_socket = null;
    }

    /// <summary>
    /// The other nodes of the channel (this node not included). A node whose process is gone is
    /// dropped from the folder.
    /// </summary>
    public List<string> GetJoinedNodeList()
    {
        var names = new List<string>();
        if (!Directory.Exists(sm_folder))
        {
            return names;
        }
        foreach (string path in Directory.GetFiles(sm_folder))
        {
            string name = Path.GetFileName(path);
            if (name != NodeName && FindPort(name) > 0)
            {
                names.Add(name);
            }
        }
        return names;
    }

    /// <summary>
    /// False when this node left the channel or the target node is not in it.
    /// </summary>
    public bool SendData(string toNode, string payloadType, byte[] data)
    {
        return Send(toNode, DataKind, payloadType, data ?? new byte[0]);
    }

    private bool Send(string toNode, byte kind, string payloadType, byte[] data)
    {
        int port = toNode != null && m_socket != null ? FindPort(toNode) : 0;
        if (port == 0)
        {
            return false;
        }

        var stream = new MemoryStream();
        var writer = new BinaryWriter(stream);
        writer.Write(kind);
        writer.Write(NodeName);
        writer.Write(payloadType ?? string.Empty);
        writer.Write(data.Length);
        writer.Write(data);
        m_socket.SendTo(stream.ToArray(), new IPEndPoint(IPAddress.Loopback, port));
        return true;
    }

    /// <summary>
    /// The node's port, or 0 when it is not in the channel.
    /// </summary>
    private static int FindPort(string nodeName)
    {
        string path = Path.Combine(sm_folder, nodeName);
        string[] entry;
        try
        {
            entry = File.ReadAllText(path).Split(' ');
        }
        catch (IOException)
        {
            return 0;
        }
        int processId;
        int port;
        if (entry.Length != 2 || !int.TryParse(entry[0], out processId) || !int.TryParse(entry[1], out port))
        {
            return 0;
        }
        try
        {
            if (!Process.GetProcessById(processId).HasExited)
            {
                return port;
            }
        }
        catch (ArgumentException)
        {
        }
        File.Delete(path);
        return 0;
    }

    /// <summary>
    /// Reads what arrived for the nodes of this process, then hands it on.
    /// </summary>
    internal static void DeliverPending()
    {
        var deliveries = new List<Action>();
        ChordChannel[] local;
        lock (sm_local)
        {
            local = sm_local.ToArray();
        }
        var buffer = new byte[65536];
        foreach (ChordChannel channel in local)
        {
            while (channel.m_socket != null && channel.m_socket.Available > 0)
            {
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                int length;
                try
                {
                    length = channel.m_socket.ReceiveFrom(buffer, ref from);
                }
                catch (SocketException)
                {
                    break;
                }
                var reader = new BinaryReader(new MemoryStream(buffer, 0, length));
                byte kind = reader.ReadByte();
                string fromNode = reader.ReadString();
                string payloadType = reader.ReadString();
                byte[] data = reader.ReadBytes(reader.ReadInt32());
                ChordChannel target = channel;
                if (kind == LeftKind)
                {
                    deliveries.Add(() => target.RaiseNodeLeft(fromNode));
                }
                else
                {
                    deliveries.Add(() => target.RaiseDataReceived(fromNode, payloadType, data));
                }
            }
        }
        foreach (Action delivery in deliveries)
        {
            delivery();
        }
    }

    private void RaiseDataReceived(string fromNode, string payloadType, byte[] data)
    {
        if (m_socket != null && EventOnDataReceived != null)
        {
            EventOnDataReceived(fromNode, payloadType, data);
        }
    }

    private void RaiseNodeLeft(string nodeName)
    {
        if (EventOnNodeLeft != null)
        {
            EventOnNodeLeft(nodeName);
        }
    }
}
