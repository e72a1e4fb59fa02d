/*
 * Drives MainForm's controls through App to check its screen behaviour. The tests cover the action
 * buttons, the keys and view menu that hide or show parts, Send Data, Connect, the two log files
 * and the clean-up on closing. Each test builds its own App, and a Station stands in wherever a
 * message must reach a peer. Clicks and reads run inside Ui, so they happen on the form's thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace TCPHandshakeServer.Tests;

public class ScreenTests
{
    [Fact]
    public void ActionButtonsChooseTheActionsAndTheStationsShown()
    {
        using var app = new App();
        // Returns, as one string, the list items, the action text and whether each host box is
        // visible after the click.
        string Click(string button) => app.Ui(() =>
        {
            app.Find<Button>(button).PerformClick();
            return string.Join(",", app.Find<ListBox>("lbActions").Items.Cast<object>()) + " " + app.Find<TextBox>("txtAction").Text + " "
                + app.Find<TextBox>("txtGATSHost").Visible + " " + app.Find<TextBox>("txtETESTHost").Visible;
        });

        // The expectations form a chain, since each result depends on the clicks before it. From
        // the start, Flash lists BOTH and FLASH. Both then leaves only FLASH, and Flash keeps it.
        // ETest adds ETEST, and a final Flash makes ETEST the action and hides the GATS host.
        Assert.Equal("BOTH,FLASH BOTH True True", Click("btnFlash"));
        Assert.Equal("FLASH FLASH True False", Click("btnBoth"));
        Assert.Equal("FLASH FLASH True False", Click("btnFlash"));
        Assert.Equal("FLASH,ETEST FLASH True False", Click("btnETest"));
        Assert.Equal("ETEST ETEST False True", Click("btnFlash"));
    }

    [Fact]
    public void KeysAndTheViewMenuShowAndHideTheParts()
    {
        using var app = new App();
        foreach (var (key, part, item) in new[] { (Keys.F7, "gbStatus", "tsmStatus"), (Keys.F8, "tblButtons", "tsmButtons"),
            (Keys.F9, "gbSendData", "tsmSendData"), (Keys.F10, "dgvLogs", "tsmDebugView") })
        {
            var menuItem = (ToolStripMenuItem)app.Form.ContextMenuStrip.Items[item];
            // OnKeyUp is protected, so reflection calls it as if the key had been released on the
            // form.
            app.Ui(() => typeof(Control).GetMethod("OnKeyUp", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.Invoke(app.Form, [new KeyEventArgs(key)]));
            // Each function key hides its part and unchecks its menu item; clicking the item shows
            // the part again.
            Assert.False(app.Ui(() => app.Find<Control>(part).Visible || menuItem.Checked), part);
            app.Ui(() => menuItem.PerformClick());
            Assert.True(app.Ui(() => app.Find<Control>(part).Visible && menuItem.Checked), part);
        }

        // A bad message puts lines in the grid, so the Clear item has something to remove.
        App.Send("BOGUS", "");
        App.WaitFor(() => app.Grid.Contains("=> ERROR: Invalid Message Type BOGUS"), "the message's last line in the grid");
        app.Ui(() => app.Find<DataGridView>("dgvLogs").ContextMenuStrip.Items["tsmClear"].PerformClick());
        Assert.Empty(app.Grid);
    }

    [Fact]
    public void SendDataDeliversOneMessageAndABadPortIsAnError()
    {
        using var gats = new Station("FlashPort");
        using var app = new App();
        // Fills host, port, type and data, then clicks Send, all in one UI call.
        void Send(string port) => app.Ui(() =>
        {
            app.Find<TextBox>("txtSendHost").Text = "127.0.0.1";
            app.Find<TextBox>("txtSendPort").Text = port;
            app.Find<TextBox>("txtMsgType").Text = "hello";
            app.Find<TextBox>("txtSendData").Text = "some data";
            app.Find<Button>("btnSendData").PerformClick();
        });

        Send(App.Port("FlashPort").ToString());
        // The station receives the type in upper case: hello arrives as HELLO.
        Assert.Equal("HELLO some data", gats.Next());
        app.WaitLog("=> SENT to (GATS)");
        // An empty port fails to parse and logs a FormatException. Port 5219 has no listener and
        // logs a SocketException. The state stays READY through both.
        Send("");
        app.WaitLog("System.FormatException");
        Send("5219");
        app.WaitLog("SocketException: System.Net.Sockets.SocketException");
        Assert.Equal("READY", app.State);
    }

    [Fact]
    public void ConnectListensOnTheHeadersPort()
    {
        using var gats = new Station("FlashPort");
        using var app = new App();
        void Connect(string port) => app.Ui(() =>
        {
            app.Find<TextBox>("txtPort").Text = port;
            app.Find<Button>("btnConnect").PerformClick();
        });

        // A port typed into the box moves the listener there, and a BOGUS sent to 5211 shows it
        // receives.
        Connect("5211");
        App.Send("BOGUS", "", port: 5211);
        app.WaitLog("RECEIVED (BOGUS");
        // The station already holds FlashPort, so starting a listener there fails and is logged.
        Connect(App.Port("FlashPort").ToString());
        app.WaitLog("ERROR in Starting the Server");
    }

    [Fact]
    public void LinesAreWrittenToTheLogFileAndErrorsAlsoToTheErrorFile()
    {
        using var app = new App();
        App.Send("BOGUS", "");
        // The error line goes to both files, while the RECEIVED line goes only to the main log.
        App.WaitFor(() => app.ErrorLog.Contains("=> ERROR: Invalid Message Type BOGUS"), "the line in the error file");
        Assert.Contains("=> ERROR: Invalid Message Type BOGUS", app.Log);
        Assert.DoesNotContain("RECEIVED (BOGUS", app.ErrorLog);
    }

    [Fact]
    public void ClosingStopsTheListenerAndKeepsTheNewestLogFiles()
    {
        var old = new[] { "STATE_SERVER_20200101.txt", "STATE_SERVER_20200102.txt", "STATE_SERVER_ERROR_20200101.txt", "STATE_SERVER_ERROR_20200102.txt" };
        for (var i = 0; i < old.Length; i++)
        {
            File.WriteAllText(old[i], "old\n");
            // i % 2 makes the first file of each pair one day older than the second.
            File.SetLastWriteTime(old[i], new DateTime(2020, 1, 1 + i % 2));
        }

        // Not in a using block: the log is read after Dispose to find the stop line.
        var app = new App();
        App.Send("BOGUS", "");
        app.WaitLog("Invalid Message Type BOGUS");
        app.Dispose();

        Assert.Contains("Listener stopped!", app.Log);
        // Starting a listener on ServerPort succeeds only if the closed program released that
        // port.
        var listener = new TcpListener(IPAddress.Loopback, App.Port("ServerPort"));
        listener.Start();
        listener.Stop();
        // Of each pair, the older file is removed and the newer one kept.
        Assert.Equal([false, true, false, true], old.Select(File.Exists));
        Assert.True(File.Exists(App.ErrorFile));
    }
}
