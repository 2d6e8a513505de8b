/*
 * Times a TCP connect to port 80 of an IPv4 address without blocking the caller. The constructor
 * starts ConnectAsync, and PingCompleted sets isDone and time in milliseconds whether the connect
 * succeeded or failed. A false return from ConnectAsync means it finished synchronously and raises
 * no Completed event, so PingCompleted is called directly. If setup throws, isDone stays false.
 */
using System;
using System.Net;
using System.Net.Sockets;

public sealed class Ping
{
	private Socket m_socket;

	private DateTime m_startTime;

	public string ip { get; private set; }

	public bool isDone { get; private set; }

	public int time { get; private set; }

	public Ping(string address)
	{
		this.ip = address;
		this.m_startTime = DateTime.Now;
		try
		{
			this.m_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			SocketAsyncEventArgs socketAsyncEventArgs = new SocketAsyncEventArgs();
			socketAsyncEventArgs.RemoteEndPoint = new IPEndPoint(IPAddress.Parse(this.ip), 80);
			socketAsyncEventArgs.Completed += new EventHandler<SocketAsyncEventArgs>(this.PingCompleted);
			if (!this.m_socket.ConnectAsync(socketAsyncEventArgs))
			{
				this.PingCompleted(null, socketAsyncEventArgs);
			}
		}
		catch
		{
		}
	}

	~Ping()
	{
		this.DestroyPing();
	}

	public void DestroyPing()
	{
		try
		{
			if (this.m_socket != null)
			{
				this.m_socket.Close();
			}
		}
		catch
		{
		}
	}

	private void PingCompleted(object sender, SocketAsyncEventArgs e)
	{
		this.isDone = true;
		this.DestroyPing();
		this.time = (int)(DateTime.Now - this.m_startTime).TotalMilliseconds;
	}
}
