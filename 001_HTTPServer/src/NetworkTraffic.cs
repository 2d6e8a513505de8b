/*
 * Each PacketSended or PacketReceived call adds the bytes to a per-type sum, a packet count, a
 * running total and a one-second accumulator. Tick turns the accumulator into a bytes-per-second
 * figure once at least a second has gathered, then starts it again. The bandwidth figures
 * therefore change only when Tick is called, and keep their last value in between. The Get…Info
 * methods only format what these counters hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Counts the commands and bytes a connection sends and receives, by command type, and the
/// bandwidth of the last second.
/// </summary>
public class NetworkTraffic
{
    private readonly Dictionary<Type, int> m_sendedBytes = new Dictionary<Type, int>();
    private readonly Dictionary<Type, int> m_receivedBytes = new Dictionary<Type, int>();
    private int m_sendedPackets;
    private int m_receivedPackets;
    private int m_totalSended;
    private int m_totalReceived;
    private int m_secondIn;
    private int m_secondOut;
    private float m_secondTime;
    private int m_bandwidthIn;
    private int m_bandwidthOut;

    public void PacketSended(Type cmdType, int bytes)
    {
        Add(m_sendedBytes, cmdType, bytes);
        m_sendedPackets++;
        m_totalSended += bytes;
        m_secondOut += bytes;
    }

    public void PacketReceived(Type cmdType, int bytes)
    {
        Add(m_receivedBytes, cmdType, bytes);
        m_receivedPackets++;
        m_totalReceived += bytes;
        m_secondIn += bytes;
    }

    public void Tick(float deltaTime)
    {
        m_secondTime += deltaTime;
        if (m_secondTime >= 1f)
        {
            // Dividing by the time actually gathered, not by one, keeps a long last frame from
            // inflating the rate: 3000 bytes over 1.5 s gives 2000 B/s.
            m_bandwidthIn = (int)(m_secondIn / m_secondTime);
            m_bandwidthOut = (int)(m_secondOut / m_secondTime);
            // All three accumulators restart together, so any time past the second is dropped
            // rather than carried into the next window.
            m_secondIn = 0;
            m_secondOut = 0;
            m_secondTime = 0f;
        }
    }

    public string GetSendedInfo()
    {
        return Info(m_sendedPackets, m_totalSended, m_sendedBytes);
    }

    public string GetRecievedInfo()
    {
        return Info(m_receivedPackets, m_totalReceived, m_receivedBytes);
    }

    public string GetBandwidthInInfo()
    {
        return m_bandwidthIn + " B/s";
    }

    public string GetBandwidthOutInfo()
    {
        return m_bandwidthOut + " B/s";
    }

    private static void Add(Dictionary<Type, int> bytesByType, Type cmdType, int bytes)
    {
        int sum;
        // For a type not seen yet, TryGetValue leaves sum at 0, so the first call stores just the
        // given bytes.
        bytesByType.TryGetValue(cmdType, out sum);
        bytesByType[cmdType] = sum + bytes;
    }

    /// <summary>
    /// Packets and bytes in total, then the type that took the most bytes.
    /// </summary>
    private static string Info(int packets, int bytes, Dictionary<Type, int> bytesByType)
    {
        string info = packets + " pk, " + bytes + " B";
        if (bytesByType.Count > 0)
        {
            // First() is safe because of the Count check above. When two types have the same byte
            // count, the winner is whichever the dictionary enumerates first.
            KeyValuePair<Type, int> top = bytesByType.OrderByDescending(kv => kv.Value).First();
            info += ", top " + top.Key.Name + " " + top.Value + " B";
        }
        return info;
    }
}
