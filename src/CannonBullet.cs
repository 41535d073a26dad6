/*
 * Streams a position and a flag as text lines over a connection accepted from the inherited
 * _server. Each line is sent only when its text changes or when half a second has passed since the
 * last send.
 */
using System;
using System.Text;
using UnityEngine;

public class CannonBullet : PuppetMaster
{
	public CannonBullet()
	{
		AppExePath = @"SexyMW_Data\CannonBullet.exe";
	}
	public void Send(Vector3 position, bool active)
	{
		try
		{
			// Until a client connects, each call only polls for a connection and sends nothing.
			if (_connection == null)
			{
				var connection = _server.Accept();
				if (connection != null)
				{
					_connection = connection;
				}
			}
			else
			{
				// Coordinates are truncated, so (3.7, -1.2) with true becomes "3,-1,True\n".
				var text = string.Format("{0},{1},{2}\n", (int)position.x, (int)position.y, active);
				var elapsed = DateTime.Now - _previousSent;
				// Resending unchanged text every 0.5 seconds keeps the receiver updated even when
				// nothing moves.
				if (text != _previousText || elapsed > TimeSpan.FromSeconds(0.5))
				{
					byte[] sendData = Encoding.ASCII.GetBytes(text);
					_connection.Write(sendData, sendData.Length);
					_previousText = text;
					_previousSent = DateTime.Now;
				}
			}
		}
		catch (Exception)
		{
		}
	}
}
