// Stand-in for ChordChannel (a joined channel of the Samsung Chord peer-to-peer SDK). All nodes of
// this process share one in-memory channel: SendData hands the bytes to the named node, which gets
// them through EventOnDataReceived(fromNode, payloadType, data). As with the SDK, the events come
// later on the main loop: deliveries wait in a queue that ChordDispatcher empties each frame (what
// a handler sends in turn arrives on the next frame).
using System;
using System.Collections.Generic;

public class ChordChannel
{
    private static readonly object sm_lock = new object();
    private static readonly Dictionary<string, ChordChannel> sm_joined = new Dictionary<string, ChordChannel>();
    private static readonly Queue<Action> sm_deliveries = new Queue<Action>();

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
        lock (sm_lock)
        {
            sm_joined[nodeName] = channel;
        }
        return channel;
    }

    internal void Leave()
    {
        List<ChordChannel> others;
        lock (sm_lock)
        {
            if (!sm_joined.Remove(NodeName))
            {
                return;
            }
            others = new List<ChordChannel>(sm_joined.Values);
        }
        string name = NodeName;
        foreach (ChordChannel other in others)
        {
            ChordChannel target = other;
            Enqueue(() => target.RaiseNodeLeft(name));
        }
    }

    /// <summary>
    /// The other nodes of the channel (this node not included).
    /// </summary>
    public List<string> GetJoinedNodeList()
    {
        lock (sm_lock)
        {
            var names = new List<string>();
            foreach (string name in sm_joined.Keys)
            {
                if (name != NodeName)
                {
                    names.Add(name);
                }
            }
            return names;
        }
    }

    /// <summary>
    /// False when this node left the channel or the target node is not in it.
    /// </summary>
    public bool SendData(string toNode, string payloadType, byte[] data)
    {
        ChordChannel target;
        lock (sm_lock)
        {
            if (!sm_joined.ContainsKey(NodeName) || toNode == null || !sm_joined.TryGetValue(toNode, out target))
            {
                return false;
            }
        }

        byte[] copy = data != null ? (byte[])data.Clone() : new byte[0];
        string from = NodeName;
        Enqueue(() => target.RaiseDataReceived(from, payloadType, copy));
        return true;
    }

    private static void Enqueue(Action delivery)
    {
        lock (sm_lock)
        {
            sm_deliveries.Enqueue(delivery);
        }
    }

    /// <summary>
    /// Runs the deliveries queued before this call.
    /// </summary>
    internal static void DeliverPending()
    {
        int count;
        lock (sm_lock)
        {
            count = sm_deliveries.Count;
        }

        for (int i = 0; i < count; i++)
        {
            Action next;
            lock (sm_lock)
            {
                if (sm_deliveries.Count == 0)
                {
                    return;
                }
                next = sm_deliveries.Dequeue();
            }
            next();
        }
    }

    private void RaiseDataReceived(string fromNode, string payloadType, byte[] data)
    {
        bool joined;
        lock (sm_lock)
        {
            joined = sm_joined.ContainsKey(NodeName);
        }
        if (joined && EventOnDataReceived != null)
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
