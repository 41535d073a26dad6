/*
 * Listens for TCP connections on the loopback address only, at the port given to the constructor.
 * Activate must run before Accept, which polls without blocking and wraps each connection in a
 * TcpipConnection.
 */
using System.Net;
using System.Net.Sockets;

public class TcpipServer
{
	int port;
	Socket acceptSocket;

	public TcpipServer(int port)
	{
		this.port = port;
		acceptSocket = null;
	}
	public void Activate(int listenSize)
	{
		Deactivate();
		
		acceptSocket = new Socket(
			AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
		
		acceptSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);

		IPEndPoint localEP = new IPEndPoint(IPAddress.Parse("127.0.0.1"), port);
		acceptSocket.Bind(localEP);
		
		acceptSocket.Listen(listenSize);
	}
	public void Deactivate()
	{
		if (acceptSocket == null)
			return;
		acceptSocket.Close();
		acceptSocket = null;
	}
	public TcpipConnection Accept()
	{
		try
		{
			// A non-blocking accept throws when no connection is pending, and that exception
			// yields null instead of a wait.
			acceptSocket.Blocking = false;
			Socket sock = acceptSocket.Accept();
			sock.Blocking = true;
			acceptSocket.Blocking = true;
			return new TcpipConnection(sock);
		}
		catch (SocketException)
		{
		}
		return null;
	}
}
