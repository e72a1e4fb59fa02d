/*
 * Plays GATS and ETEST against the server through Station fakes to check how messages are routed
 * through a test sequence. Messages go in through App.Send, marked as coming from GATS or ETEST.
 * The asserts read what each station received, in order, so a test's sends must follow the order
 * the sequence expects. The tests cover a full BOTH run with fault printing, routes changed by the
 * action buttons, QSTATUS, aborted steps and bad input.
 */
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace TCPHandshakeServer.Tests;

public class SequenceTests
{
    [Fact]
    public void BothRunsFromPredataToEresultAndPrintsTheFaults()
    {
        using var gats = new Station("FlashPort");
        using var etest = new Station("ETestPort");
        using var app = new App();

        // PREDATA tells GATS to wait and is passed on unchanged to ETEST.
        App.Send("PREDATA", "5,HELLO");
        Assert.Equal("WAIT ", gats.Next());
        Assert.Equal("PREDATA 5,HELLO", etest.Next());
        // ETEST's RESULTSDATA is held until its STATUS PASS, then goes to GATS as ERESULT, and
        // ETEST is told to FLASH.
        App.Send("RESULTSDATA", "RESULT=F,DP=42,VIN=V1,STN=7,T=1,FLT=101", "ETEST");
        App.Send("STATUS", "PASS", "ETEST");
        Assert.Equal("ERESULT RESULT=F,DP=42,VIN=V1,STN=7,T=1,FLT=101", gats.Next());
        Assert.Equal("FLASH ", etest.Next());

        App.Send("FLASH", "");
        // The flash result reaches ETEST as TEST, with its data unchanged.
        App.Send("FRESULT", "RESULT=F,DP=42,VIN=V1,FLT=202");
        Assert.Equal("WAIT ", gats.Next());
        Assert.Equal("TEST RESULT=F,DP=42,VIN=V1,FLT=202", etest.Next());
        App.Send("RESULTSDATA", "RESULT=F,DP=42,VIN=V1,STN=7,T=2,FLT=102", "ETEST");
        // After a FAIL status ETEST is sent POST. The FLT of its next result is appended to the
        // held one, so GATS gets FLT=102,FLT=103 in one ERESULT.
        App.Send("STATUS", "FAIL", "ETEST");
        Assert.Equal("POST ", etest.Next());
        App.Send("RESULTSDATA", "RESULT=F,DP=42,VIN=V1,STN=7,T=3,FLT=103", "ETEST");
        App.Send("STATUS", "PASS", "ETEST");
        Assert.Equal("ERESULT RESULT=F,DP=42,VIN=V1,STN=7,T=2,FLT=102,FLT=103", gats.Next());

        app.WaitLog("TEST COMPLETED!");
        Assert.Equal("READY", app.State);
        // The printout counts three test faults (101 to 103) and one flash fault (202), and names
        // each code.
        foreach (var line in new[] { "PRINTRESULT", "VIN: V1", "STN: 7 DP# 42", "Test Status:Failed - FLTS (3)", " 101 Open circuit", " 102 Short to ground",
            " 103 Short to battery", "Flash Status:Failed - FLTS (1)", " 202 Flash checksum mismatch" })
            Assert.Contains(line, app.Log);
    }

    [Fact]
    public void TheChosenActionChangesTheRoute()
    {
        using var gats = new Station("FlashPort");
        using var etest = new Station("ETestPort");
        using var app = new App();
        // ETest, then Both, sets the route so that ETEST gets PREDATA and then TEST once PASS
        // arrives.
        app.Ui(() => { app.Find<Button>("btnETest").PerformClick(); app.Find<Button>("btnBoth").PerformClick(); });

        App.Send("PREDATA", "5,HELLO");
        App.Send("STATUS", "PASS", "ETEST");
        Assert.Equal(["PREDATA 5,HELLO", "TEST "], [etest.Next(), etest.Next()]);
        // Flash, then ETest, changes the route again: FRESULT now reaches ETEST as POST, and the
        // state shows POST until a PASS completes the test.
        app.Ui(() => { app.Find<Button>("btnFlash").PerformClick(); app.Find<Button>("btnETest").PerformClick(); });

        App.Send("FRESULT", "RESULT=P,DP=42,VIN=V1");
        Assert.Equal("POST RESULT=P,DP=42,VIN=V1", etest.Next());
        Assert.Equal("POST", app.State);
        App.Send("STATUS", "PASS", "ETEST");
        app.WaitLog("TEST COMPLETED!");
    }

    [Fact]
    public void QstatusAnswersWithTheCurrentAction()
    {
        using var gats = new Station("FlashPort");
        using var app = new App();

        App.Send("QSTATUS", "");
        // With no button pressed, the action is BOTH.
        Assert.Equal("STATUS BOTH", gats.Next());
    }

    [Fact]
    public void AStationThatDoesNotAnswerInTimeAbortsTheStep()
    {
        using var gats = new Station("FlashPort");
        using var etest = new Station("ETestPort");
        using var app = new App();

        App.Send("PREDATA", "5,HELLO");
        Assert.Equal("WAIT ", gats.Next());
        // A TESTING status ends the step: GATS gets RESULT=A,TIMEOUT and ETEST gets a POST.
        App.Send("STATUS", "TESTING", "ETEST");
        Assert.Equal("ERESULT RESULT=A,TIMEOUT", gats.Next());
        Assert.Equal(["PREDATA 5,HELLO", "POST "], [etest.Next(), etest.Next()]);
        app.WaitLog("TEST ABORTED!");
        App.WaitFor(() => app.State == "READY", "READY");

        App.Send("FRESULT", "RESULT=P,DP=42,VIN=V1");
        // FAIL after TEST ends the same way, and BUSY below does too.
        App.Send("STATUS", "FAIL", "ETEST");
        Assert.Equal(["TEST RESULT=P,DP=42,VIN=V1", "POST "], [etest.Next(), etest.Next()]);
        Assert.Equal(["WAIT ", "ERESULT RESULT=A,TIMEOUT"], [gats.Next(), gats.Next()]);
        App.WaitFor(() => app.State == "READY", "READY");
        // No further message follows the aborted step at either station.
        Assert.True(gats.Idle() && etest.Idle());

        App.Send("FRESULT", "RESULT=P,DP=42,VIN=V1");
        App.Send("STATUS", "BUSY", "ETEST");
        Assert.Equal(["TEST RESULT=P,DP=42,VIN=V1", "POST "], [etest.Next(), etest.Next()]);
        Assert.Equal(["WAIT ", "ERESULT RESULT=A,TIMEOUT"], [gats.Next(), gats.Next()]);
        App.WaitFor(() => app.State == "READY", "READY");

        App.Send("FLASH", "");
        // An unexpected message while FLASH waits leads to a POST for ETEST and a logged timeout,
        // with nothing more sent to GATS.
        App.Send("BOGUS", "");
        Assert.Equal("POST ", etest.Next());
        app.WaitLog("Timeout in processing FLASH");
        Assert.True(gats.Idle());
    }

    [Fact]
    public void BadMessagesAndADownStationAreLoggedAndTheSequenceGoesOn()
    {
        using var etest = new Station("ETestPort");
        using var app = new App();

        App.Send("BOGUS", "");
        app.WaitLog("Invalid Message Type BOGUS");
        // ProcessData is private, so reflection calls it with the station and raw text, reaching
        // the format check directly.
        typeof(MainForm).GetMethod("ProcessData", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(app.Form, ["GATS", "PREDATA%$#5,HELLO"]);
        app.WaitLog("Invalid data format: PREDATA%$#5,HELLO");

        // With no station on FlashPort, the send to GATS fails and the sequence aborts; 9,HELLO is
        // reported as incomplete build data.
        App.Send("PREDATA", "9,HELLO");
        Assert.Equal("PREDATA 9,HELLO", etest.Next());
        app.WaitLog("Build data is incomplete!");
        app.WaitLog("ERROR in SendData to (GATS)");
        app.WaitLog("TEST ABORTED!");
    }
}
