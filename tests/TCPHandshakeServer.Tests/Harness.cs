/*
 * Provides the shared test harness. Station fakes a peer listening on a configured port and queues
 * what it receives. App runs MainForm on its own STA thread and reads its screen and its log
 * files. Tests call App.Send to deliver one framed message, then wait on Station.Next, WaitLog or
 * WaitFor for the result. The assembly-wide collection runs all tests one after another, since
 * they share the configured ports and the day's log files.
 */
using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(CollectionBehavior.CollectionPerAssembly)]

namespace TCPHandshakeServer.Tests;

/// <summary>
/// A station (GATS or ETEST) stood in for by a plain listener that keeps each message as "MSGTYPE data".
/// </summary>
public sealed class Station : IDisposable
{
    private readonly TcpListener listener;
    /// <summary>
    /// Filled by the Listen thread and drained by Next and Idle, so tests can wait with a timeout.
    /// </summary>
    private readonly BlockingCollection<string> messages = new();

    public Station(string portSetting)
    {
        listener = new TcpListener(IPAddress.Loopback, App.Port(portSetting));
        listener.Start();
        // A background thread, so an accept still blocked when the tests end does not keep the
        // process alive.
        new Thread(Listen) { IsBackground = true }.Start();
    }

    public string Next()
    {
        Assert.True(messages.TryTake(out var message, 5000), "the station received no message");
        return message;
    }

    /// <summary>
    /// True when nothing arrives within 500 ms; a message that does arrive in that time is taken
    /// and dropped.
    /// </summary>
    public bool Idle() => !messages.TryTake(out _, 500);

    private void Listen()
    {
        // Stop in Dispose makes the blocked AcceptTcpClient throw a SocketException, which ends
        // this thread quietly.
        try
        {
            while (true)
            {
                using var client = listener.AcceptTcpClient();
                // Reads until the sender closes the connection, then splits the text on the %$#
                // separator.
                var parms = new StreamReader(client.GetStream(), Encoding.UTF8).ReadToEnd().Split(["%$#"], StringSplitOptions.None);
                // Field 0 is the target host:port. When it names this station, the entry is the
                // type plus the data, e.g. "WAIT " for empty data. Otherwise "to " plus the
                // address records a message meant for another target.
                messages.Add(parms[0] == $"127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}" ? parms[2] + " " + parms[3] : "to " + parms[0]);
            }
        }
        catch (SocketException)
        {
        }
    }

    public void Dispose() => listener.Stop();
}

/// <summary>
/// The program as Program starts it: a MainForm run on its own UI thread, with what it shows and logs.
/// </summary>
public sealed class App : IDisposable
{
    public static readonly string LogFile = $"STATE_SERVER_{DateTime.Now:yyyyMMdd}.txt";
    public static readonly string ErrorFile = $"STATE_SERVER_ERROR_{DateTime.Now:yyyyMMdd}.txt";
    public readonly MainForm Form;
    private readonly Thread thread;
    /// <summary>
    /// Lengths taken at construction; Log and ErrorLog cut off everything before them, so lines
    /// from earlier tests cannot match.
    /// </summary>
    private readonly long logStart = ReadShared(LogFile).Length, errorStart = ReadShared(ErrorFile).Length;

    public App()
    {
        MainForm? form = null;
        using var shown = new ManualResetEventSlim();
        // The form is created on the new thread, so that thread owns its handle and its message
        // loop; Shown signals once the window is up.
        thread = new Thread(() =>
        {
            form = new MainForm();
            form.Shown += (sender, e) => shown.Set();
            Application.Run(form);
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.IsBackground = true;
        thread.Start();
        // After the window opens, the constructor still waits until the state box reads READY.
        Assert.True(shown.Wait(30000), "the window did not open");
        Form = form!;
        WaitFor(() => State == "READY", "READY");
    }

    public static int Port(string setting) => int.Parse(ConfigurationManager.AppSettings[setting]);

    /// <summary>
    /// Invoke marshals the call to the UI thread and waits for it; the object result is cast back
    /// to T.
    /// </summary>
    public T Ui<T>(Func<T> func) => (T)Form.Invoke(func);

    public void Ui(Action action) => Form.Invoke(action);

    /// <summary>
    /// Searches nested controls as well; Single throws unless exactly one control has the name.
    /// </summary>
    public T Find<T>(string name) where T : Control => (T)Form.Controls.Find(name, true).Single();

    public string State => Ui(() => Find<TextBox>("txtState").Text);

    /// <summary>
    /// Takes column 5 of each row, skipping the empty new row; null cells become empty strings.
    /// </summary>
    public string[] Grid => Ui(() => Find<DataGridView>("dgvLogs").Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells[5].Value?.ToString() ?? "").ToArray());

    public string Log => ReadShared(LogFile).Substring((int)logStart);

    public string ErrorLog => ReadShared(ErrorFile).Substring((int)errorStart);

    private static string ReadShared(string path)
    {
        if (!File.Exists(path))
            return "";

        // ReadWrite and Delete sharing let this read while the program still has the file open for
        // writing.
        using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
        return new StreamReader(stream).ReadToEnd();
    }

    public static void Send(string msgType, string data, string from = "GATS", int? port = null)
    {
        port ??= Port("ServerPort");
        using var client = new TcpClient("127.0.0.1", port.Value);
        var bytes = Encoding.UTF8.GetBytes($"127.0.0.1:{port}%$#{from}%$#{msgType}%$#{data}");
        client.GetStream().Write(bytes, 0, bytes.Length);
    }

    public void WaitLog(string text) => WaitFor(() => Log.Contains(text), text);

    /// <summary>
    /// Polls every 50 ms and fails once waited reaches ms, which for the default 10000 is after 200
    /// sleeps.
    /// </summary>
    public static void WaitFor(Func<bool> condition, string what, int ms = 10000)
    {
        for (var waited = 0; !condition(); waited += 50)
        {
            Assert.True(waited < ms, "waited in vain for " + what);
            Thread.Sleep(50);
        }
    }

    public void Dispose()
    {
        // Close runs on the UI thread and ends Application.Run; Join then waits up to 10 s for
        // that thread.
        Ui(() => Form.Close());
        thread.Join(10000);
    }
}
