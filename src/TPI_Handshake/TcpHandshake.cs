/*
 * Sends and receives one text message per TCP connection, with fields joined by a delimiter. Start
 * binds a listener and runs Listen on a background thread, which reads each connection to its end,
 * splits the text and raises ReceivedMsg. SendMsg opens a new connection for each message, and
 * Close stops the listener, ending that loop.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TPI_Handshake;

/// <summary>
/// The TCP handshake between the stations: one message a connection, in UTF-8,
/// "receiver host:receiver port%$#sender app name%$#MSGTYPE%$#data", the sender closing the connection when done.
/// </summary>
public class TcpHandshake
{
    /// <summary>
    /// Joining uses only the first entry; Split takes the whole array.
    /// </summary>
    private static readonly string[] DELIM = { "%$#" };

    private TcpListener? listener;
    private string appName = "";

    public delegate void EventDelegate(string source, string destination, string msgType, string data);
    public event EventDelegate? ReceivedMsg;

    public TcpHandshake(string path)
    {
    }

    public void Start(string host, int port, string appName)
    {
        // SendMsg writes this as the sender field, so it is empty until Start runs.
        this.appName = appName;
        listener = new TcpListener(IPAddress.Parse(host), port);
        listener.Start();
        new Thread(() => Listen(listener)) { IsBackground = true }.Start();
    }

    public void SendMsg(string dest, int port, string msgType, string message)
    {
        // Disposing the client closes the connection, which lets the receiver's ReadToEnd return.
        using var client = new TcpClient(dest, port);
        var data = Encoding.UTF8.GetBytes(string.Join(DELIM[0], $"{dest}:{port}", appName, msgType, message));
        client.GetStream().Write(data, 0, data.Length);
    }

    public void Close()
    {
        listener?.Stop();
    }

    private void Listen(TcpListener tcpListener)
    {
        try
        {
            while (true)
            {
                using var client = tcpListener.AcceptTcpClient();
                var message = "";
                try
                {
                    message = new StreamReader(client.GetStream(), Encoding.UTF8).ReadToEnd();
                }
                catch (IOException)
                {
                    // The sender broke the connection: no message
                }

                if (message.Length == 0)
                    continue;

                // A limit of four keeps delimiters inside the data; padding makes indices 0 to 3
                // exist, e.g. "a" becomes "a","","","".
                var parms = message.Split(DELIM, 4, StringSplitOptions.None).Concat(["", "", ""]).ToArray();
                // The sender's app name is passed as source and the "host:port" field as
                // destination.
                ReceivedMsg?.Invoke(parms[1], parms[0], parms[2], parms[3]);
            }
        }
        catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException || ex is InvalidOperationException)
        {
            // The listener was stopped by Close
        }
    }
}
