/*
 * Wraps a TCP socket for byte-level I/O. One constructor stores a host and port so that Open can
 * connect with a 1500 ms timeout; the other wraps a socket that is already connected. Open
 * resolves the host and tries its addresses in turn, Read gathers bytes with a poll timeout, and
 * Write sends them as given.
 */
using System;
using System.Net;
using System.Net.Sockets;

public class TcpipConnection
{
	string ipAddress;
	int port;
	Socket socket;
	public string ErrorMessage { get; private set; }
	public int ConnectTimeout { get; private set; }
	public TcpipConnection(string ipAddress, int port)
	{
		this.ErrorMessage = "no error.";
		this.ipAddress = ipAddress;
		this.port = port;
		this.ConnectTimeout = 1500;
		this.socket = null;
	}
	public TcpipConnection(Socket socket)
	{
		ErrorMessage = "connected.";
		this.socket = socket;
	}
	bool ConnectAddress(IPAddress address)
	{
		IPEndPoint ep = new IPEndPoint(address, port);
		Socket s = new Socket(ep.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
		try
		{
			IAsyncResult result = s.BeginConnect(ep, null, null);
			// Waits up to ConnectTimeout milliseconds. On timeout the socket is closed, so Open
			// can try the next address.
			if (!result.AsyncWaitHandle.WaitOne(ConnectTimeout, true))
			{
				s.Close();
				return false;
			}
		}
		catch(SocketException)
		{
			s.Close();
			return false;
		}

		if (s.Connected)
		{
			socket = s;
			ErrorMessage = "connected.";
			return true;
		}
		s.Close();
		return false;
	}
	public bool Open()
	{
		Close();

		IPAddress address;
		if(IPAddress.TryParse(ipAddress, out address))
		{
			if (ConnectAddress(address))
				return true;
		}
		else
		{
			// A host name is resolved through DNS and each address is tried in order; the first to
			// connect is kept.
			IPAddress[] adrList = Dns.GetHostEntry(ipAddress).AddressList;
			foreach(IPAddress adr in adrList)
			{
				if (ConnectAddress(adr))
					return true;
			}
		}
		ErrorMessage = "not connected.";
		return false;
	}
	public void Close()
	{
		if (socket == null)
			return;
		socket.Close();
		socket = null;
	}
	public int Read(Byte[] data, int maxSize, int timeoutMsec)
	{
		if (data == null)
			return 0;
		if (socket == null)
			return -1;
		int totalLen = 0;
		try
		{
			while (totalLen < maxSize)
			{
				// Poll takes microseconds, so a timeout of 100 ms becomes 100000. If no data
				// arrives in that time, the read ends with whatever has been gathered.
				if (socket == null || !socket.Poll(timeoutMsec * 1000, SelectMode.SelectRead))
					break;
				int receiveSize = socket.Receive(data, totalLen, maxSize - totalLen, SocketFlags.None);
				// Receiving zero bytes means the peer closed the connection: partial data is still
				// returned, otherwise -1.
				if (receiveSize == 0)
				{
					if (totalLen > 0)
						return totalLen;
					else
						return -1;
				}
				totalLen += receiveSize;
			}
		}
		catch (SocketException)
		{
		}
		return totalLen;
	}
	public int Write(Byte[] data, int size)
	{
		return socket.Send(data, size, SocketFlags.None);
	}
}
