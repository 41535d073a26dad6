/*
 * Drives a second helper executable with the connection and throttling inherited from
 * PuppetMaster, sending fall state instead of sprite data. The constructor only swaps the
 * executable path, so Open, Close and KillProcess behave as in the base class.
 */
using System;
using System.Text;
using System.Net.Sockets;
using UnityEngine;

public class WaterFaller : PuppetMaster
{
    public WaterFaller()
    {
        AppExePath = "SexyMW_Data\\WaterFaller.exe";
    }
    public void Fall(bool falling, Vector3 position)
    {
        try
        {
            if(_connection == null)
            {
                var connection = _server.Accept();
                if(connection != null)
                {
                    _connection = connection;
                }
            }else {
                // Sends truncated x, truncated y and the fall flag, for example "12,4,True".
                string text = $"{(int)position.x},{(int)position.y},{falling}\n";
                var elapsed = DateTime.Now - _previousSent;
                if (text != _previousText || elapsed > TimeSpan.FromSeconds(0.5))
                {
                    var bytes = Encoding.ASCII.GetBytes(text);
                    _connection.Write(bytes, bytes.Length);
                    _previousText = text;
                    _previousSent = DateTime.Now;
                }
            }
        }catch(Exception)
        {
        }
    }
}
