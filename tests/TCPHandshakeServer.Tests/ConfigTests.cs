/*
 * Checks that the context menu's Edit Config dialog writes changed values into the test host's
 * exe.config and that the program then starts a listener on the new port. The click is queued with
 * BeginInvoke, and the test thread polls for the dialog while it is open. Each value box is found
 * by matching its Top to the label carrying the key. The original file is restored afterwards.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace TCPHandshakeServer.Tests;

public class ConfigTests
{
    [Fact]
    public void EditUserConfigSavesAndAppliesTheSettings()
    {
        const string config = "TCPHandshakeServer.Tests.exe.config";
        var original = File.ReadAllText(config);
        try
        {
            using var gats = new Station("FlashPort");
            using var app = new App();
            var menu = app.Form.ContextMenuStrip.Items["editUserConfigToolStripMenuItem"];
            // BeginInvoke queues the click and returns at once, so the test thread is free to poll
            // for the dialog while the click's handler is still running.
            app.Ui(() => app.Form.BeginInvoke(() => menu.PerformClick()));
            Form? dialog = null;
            App.WaitFor(() => (dialog = app.Ui(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Edit Config"))) != null, "the dialog");

            dialog!.Invoke(() =>
            {
                var boxes = dialog.Controls.OfType<TextBox>().ToList();
                foreach (var (key, value) in new[] { ("ServerPort", "5210"), ("IsStateServer", "false") })
                {
                    // The boxes carry no key, so each one is paired with the label on the same row
                    // by equal Top; Single throws if no box or several boxes match.
                    var box = boxes.Single(b => b.Top == dialog.Controls.OfType<Label>().Single(l => l.Text == key).Top);
                    box.Focus();
                    box.Text = value;
                    // Moving focus to another box takes it off the edited one, so any handler that
                    // runs when focus leaves that box sees the new value.
                    boxes.First(b => b != box).Focus();
                }
                dialog.Close();
            });

            Assert.Contains("key=\"ServerPort\" value=\"5210\"", File.ReadAllText(config));
            Assert.Contains("key=\"IsStateServer\" value=\"false\"", File.ReadAllText(config));
            // Two starts appear in this run's log: one at startup and one after the port change.
            App.WaitFor(() => Regex.Matches(app.Log, "Listener started").Count == 2, "the listener on the new port");
            App.Send("QSTATUS", "", port: 5210);
            app.WaitLog("RECEIVED (QSTATUS");
            // With IsStateServer set to false, the QSTATUS is logged but no message reaches the
            // FlashPort station within Idle's half second.
            Assert.True(gats.Idle());
        }
        finally
        {
            // Restores the config even when an assert fails, so later tests read the original
            // ports.
            File.WriteAllText(config, original);
        }
    }
}
