/*
 * Checks that a new MainForm shows READY, accepts a TCP connection on ServerPort and shows
 * Listener started in its grid.
 */
using System.Net.Sockets;
using Xunit;

namespace TCPHandshakeServer.Tests;

public class StartTests
{
    [Fact]
    public void TheWindowOpensReadyAndListens()
    {
        using var app = new App();
        using (new TcpClient("127.0.0.1", App.Port("ServerPort")))
        {
        }

        Assert.Equal("READY", app.State);
        Assert.Contains("Listener started", app.Grid);
    }
}
