using System;
using System.Collections.Generic;
using System.Net.Sockets;

/// <summary>
/// A connected TCP socket that carries whole packets: each one goes out as its length (4 bytes,
/// little endian) and its bytes. Receive never blocks: it takes what has arrived and hands back
/// the packets that are complete.
/// </summary>
public class FramedSocket
{
    private const int MaxPacket = 1 << 24;

    private readonly Socket m_socket;
    private byte[] m_buffer = new byte[4096];
    private int m_count;
    private readonly byte[] m_chunk = new byte[4096];

    public FramedSocket(Socket socket)
    {
        m_socket = socket;
        m_socket.NoDelay = true;
    }

    public bool IsOpen { get; private set; } = true;

    /// <summary>
    /// Returns false and closes the socket when the other side is gone.
    /// </summary>
    public bool Send(byte[] packet)
    {
        if (!IsOpen)
        {
            return false;
        }
        byte[] frame = new byte[packet.Length + 4];
        BitConverter.GetBytes(packet.Length).CopyTo(frame, 0);
        packet.CopyTo(frame, 4);
        try
        {
            int sent = 0;
            while (sent < frame.Length)
            {
                sent += m_socket.Send(frame, sent, frame.Length - sent, SocketFlags.None);
            }
            return true;
        }
        catch (SocketException)
        {
            Close();
            return false;
        }
        catch (ObjectDisposedException)
        {
            IsOpen = false;
            return false;
        }
    }

    /// <summary>
    /// Adds the complete packets that have arrived to packets. Returns false once the other side
    /// has closed the connection (the packets before that are still handed back).
    /// </summary>
    public bool Receive(List<byte[]> packets)
    {
        if (!IsOpen)
        {
            return false;
        }
        try
        {
            while (m_socket.Poll(0, SelectMode.SelectRead))
            {
                int read = m_socket.Receive(m_chunk, 0, m_chunk.Length, SocketFlags.None);
                if (read == 0)
                {
                    Close();
                    break;
                }
                Append(read);
            }
        }
        catch (SocketException)
        {
            Close();
        }
        catch (ObjectDisposedException)
        {
            IsOpen = false;
        }

        int start = 0;
        while (m_count - start >= 4)
        {
            int length = BitConverter.ToInt32(m_buffer, start);
            if (length < 0 || length > MaxPacket)
            {
                Close();
                m_count = 0;
                return false;
            }
            if (m_count - start - 4 < length)
            {
                break;
            }
            byte[] packet = new byte[length];
            Buffer.BlockCopy(m_buffer, start + 4, packet, 0, length);
            packets.Add(packet);
            start += 4 + length;
        }
        if (start > 0)
        {
            Buffer.BlockCopy(m_buffer, start, m_buffer, 0, m_count - start);
            m_count -= start;
        }
        return IsOpen;
    }

    public void Close()
    {
        if (!IsOpen)
        {
            return;
        }
        IsOpen = false;
        try
        {
            m_socket.Shutdown(SocketShutdown.Both);
        }
        catch (SocketException)
        {
        }
        catch (ObjectDisposedException)
        {
        }
        m_socket.Close();
    }

    private void Append(int read)
    {
        if (m_count + read > m_buffer.Length)
        {
            Array.Resize(ref m_buffer, Math.Max(m_buffer.Length * 2, m_count + read));
        }
        Buffer.BlockCopy(m_chunk, 0, m_buffer, m_count, read);
        m_count += read;
    }
}
