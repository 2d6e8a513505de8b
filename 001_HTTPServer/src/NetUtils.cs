using System.Net;
using System.Net.Sockets;

/// <summary>
/// Finds a TCP port nothing listens on.
/// </summary>
public static class NetUtils
{
    /// <summary>
    /// The first free port in [from; to], or -1 when all are taken.
    /// </summary>
    public static int GetFreePort(int from, int to)
    {
        for (int port = from; port <= to; ++port)
        {
            if (IsFree(port))
            {
                return port;
            }
        }
        return -1;
    }

    /// <summary>
    /// A port the system gives out as free now.
    /// </summary>
    public static int GetFreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Any, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static bool IsFree(int port)
    {
        try
        {
            TcpListener listener = new TcpListener(IPAddress.Any, port);
            listener.Start();
            listener.Stop();
            return true;
        }
        catch (SocketException)
        {
            return false;
        }
    }
}
