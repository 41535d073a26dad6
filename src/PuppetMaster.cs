/*
 * Launches a helper executable and streams the player's sprite state to it over TCP. Open starts
 * the server on port 21059 before launching the helper, so the listener exists when the helper
 * connects. Send picks up that connection on an early call and writes on later calls. Close kills
 * the helper and tears down the connection and the server.
 */
using System;
using System.Text;
using System.IO;
using System.Net.Sockets;
using System.Diagnostics;
using UnityEngine;

public class PuppetMaster
{
    protected string AppExePath = "SexyMW_Data\\HeroPuppet.exe";
    private Process _process;
    protected TcpipServer _server;
    protected TcpipConnection _connection;
    protected string _previousText;
    protected DateTime _previousSent;

    public PuppetMaster()
    {
        _previousSent = DateTime.MinValue;
        _previousText = "";
    }

    public void Open()
    {
        ActivateServer();
        RunPuppetProcess();
    }

    public void Close()
    {
        KillProcess();
        _connection?.Close();
        _connection = null;
        _server?.Deactivate();
        _server = null;
    }

    private void RunPuppetProcess()
    {
        var info = new ProcessStartInfo
        {
            FileName = Path.Combine(Directory.GetCurrentDirectory(), AppExePath),
            CreateNoWindow = true,
            UseShellExecute = false
        };
        try
        {
            // If the start fails, _process is left unassigned, and IsPuppetActive reports a null
            // process as inactive.
            _process = Process.Start(info);
        }
        catch (Exception)
        {
        }
    }

    public void KillProcess()
    {
        _connection?.Close();
        _connection = null;
        // A helper that has already exited is only released, as Kill would throw on it.
        if (IsPuppetActive)
        {
            _process.Kill();
        }
        _process?.Dispose();
        _process = null;
    }

    public bool IsPuppetActive
    {
        get
        {
            if (_process == null)
            {
                return false;
            }

            // A helper that exited on its own is released here, so reading this property can clear
            // _process.
            if (_process.HasExited)
            {
                _process.Dispose();
                _process = null;
                return false;
            }

            return true;
        }
    }

    public void ActivateServer()
    {
        _server = new TcpipServer(21059);
        _server.Activate(1);
    }

    public void Send(Vector3 position, SpriteRenderer renderer)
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
                // Fields are separated by commas and the line ends in a newline; a cast to int
                // truncates toward zero, so position (3.7, -1.2) is sent as "3,-1,<sprite>,False".
                string text = $"{(int)position.x},{(int)position.y},{renderer.sprite.name},{renderer.flipX}\n";
                var elapsed = DateTime.Now - _previousSent;
                // An unchanged message is repeated only after more than half a second, so an idle
                // player still refreshes the helper.
                if (text != _previousText || elapsed > TimeSpan.FromSeconds(0.5))
                {
                    var bytes = Encoding.ASCII.GetBytes(text);
                    _connection.Write(bytes, bytes.Length);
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
