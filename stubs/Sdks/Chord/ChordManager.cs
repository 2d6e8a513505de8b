// Stand-in for ChordManager (the Samsung Chord peer-to-peer SDK). Nodes of the processes on this
// machine carry their data through a loopback channel (see ChordChannel), the loopback standing for
// the Wlan interface. Each successful start makes a new local node with its own name; the last one
// started is the current node (Channel, GetName, StopChord). To run several nodes in one process
// (a host and its clients), a test selects the current node with TestOnlySelectNode.
using System;
using System.Collections.Generic;
using System.Threading;

public static class ChordManager
{
    public enum InterfaceType
    {
        Wlan
    }

    public enum StartErrorType
    {
        NoErrors
    }

    public static event Action<InterfaceType> EventOnDisconnected;
    public static event Action EventServiceDisconnected;
    public static event Action EventOnNetworkDisconnected;

    private static int sm_nodeCounter;
    private static ChordChannel sm_current;

    public static ChordChannel Channel
    {
        get { return sm_current; }
    }

    public static bool IsServiceStarted()
    {
        return true;
    }

    public static List<InterfaceType> GetAvailableInterfaceTypes()
    {
        return new List<InterfaceType> { InterfaceType.Wlan };
    }

    public static StartErrorType StartChordWithAnySuitableConnectionType()
    {
        int number = Interlocked.Increment(ref sm_nodeCounter);
        string name = "node-" + System.Diagnostics.Process.GetCurrentProcess().Id + "-" + number;
        sm_current = ChordChannel.Join(name);
        return StartErrorType.NoErrors;
    }

    public static void StopChord()
    {
        if (sm_current == null)
        {
            return;
        }

        ChordChannel leaving = sm_current;
        sm_current = null;
        leaving.Leave();
    }

    public static string GetName()
    {
        return sm_current != null ? sm_current.NodeName : string.Empty;
    }

    /// <summary>
    /// TEST HOOK, called only by tests: makes the node of this channel (from an earlier start) the
    /// current one again, so several nodes can take turns in one process.
    /// </summary>
    public static void TestOnlySelectNode(ChordChannel channel)
    {
        sm_current = channel;
    }
}
