/*
 * Hosts a TcpHandshake server and runs a text-keyed state machine (READY, PREDATA/PREDP, FLASH,
 * TEST, POST, QSTATUS) that relays messages between the ETEST and GATS peers named in appSettings.
 * Incoming messages arrive through ReceiveData, are rebuilt into a "%$#"-delimited string and
 * passed to ProcessData. ProcessData runs on the UI thread, changes currentState, answers through
 * SendData and re-arms a one-shot timer; when that timer expires, OnTimedEvent treats it as a
 * timeout for the current state. LogMessage shows each event in a capped grid and appends it to
 * in-memory buffers, which a background loop flushes to dated files every LogInterval
 * milliseconds. StartServer must run before SendData or SetTimer do anything useful, because it
 * creates the handshake object and the timer they use.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using TPI_Handshake;

namespace TCPHandshakeServer;

public partial class MainForm : Form
{
    /// <summary>
    /// Static settings are read once, when the type is first used, so their keys must exist:
    /// int.Parse on a missing key's null value throws during type initialization. LoadConfigFile
    /// later overwrites the non-readonly ones, but LOG_INTERVAL keeps its start-up value.
    /// </summary>
    private static string DATETIME_FORMAT = GetSetting("DateTimeFormat");
    private static string FILE_FORMAT = GetSetting("FileFormat");
    private static readonly int LOG_INTERVAL = int.Parse(GetSetting("LogInterval"));
    private static readonly string NEW_LINE = Environment.NewLine;

    /// <summary>
    /// Parsed when the form is constructed; IPAddress.Parse throws on malformed text, so a bad
    /// address in the config prevents the form from being created at all.
    /// </summary>
    private IPAddress serverAddress = IPAddress.Parse(GetSetting("HostAddress"));
    private IPAddress GATSAddress = IPAddress.Parse(GetSetting("GatsAddress"));
    private IPAddress ETestAddress = IPAddress.Parse(GetSetting("ETestAddress"));

    private static string serverApp = GetSetting("ServerApp");
    private static string eTestApp = GetSetting("ETestApp");
    private static string flashApp = GetSetting("FlashApp");

    /// <summary>
    /// GetHostNameFromPort tells peers apart only by these numbers, checking the server, ETest and
    /// flash ports in that order, so if two settings share a value the earlier one wins.
    /// </summary>
    private int serverPort = int.Parse(GetSetting("ServerPort"));
    private int flashPort = int.Parse(GetSetting("FlashPort"));
    private int eTestPort = int.Parse(GetSetting("ETestPort"));

    /// <summary>
    /// bWriteToFile gates only the main log buffer; ERROR lines are always buffered for the error
    /// file. maxRetries is readonly and so is not refreshed by LoadConfigFile.
    /// </summary>
    private bool bWriteToFile = bool.Parse(GetSetting("WriteToFile"));
    private int maxLogFiles = int.Parse(GetSetting("MaxLogFiles"));
    private readonly int maxRetries = int.Parse(GetSetting("MaxRetries"));

    /// <summary>
    /// Data source of lbActions; AddAction appends upper-cased names, and item 0 is what
    /// UpdateActionList copies into txtAction as the current action.
    /// </summary>
    private List<string> actionsList = [];

    /// <summary>
    /// Each lock guards one StringBuilder, because LogMessage appends on the UI thread while
    /// ProcessLogFile flushes from a background task.
    /// </summary>
    private readonly object lockFile = new();
    private readonly object lockErrorFile = new();

    /// <summary>
    /// DELIM splits the four fields made by BuildMessage; PRINT_DELIM separates the result blocks
    /// gathered in printResult for FormatPrintResult.
    /// </summary>
    private readonly string[] DELIM = { "%$#" };
    private readonly string[] PRINT_DELIM = { "^^^" };

    /// <summary>
    /// Also acts as a selection flag: UpdateActionList compares a button's BackColor with this
    /// value to decide whether the button is currently selected.
    /// </summary>
    private Color BUTTON_COLOR = Color.FromName(GetSetting("ButtonColor"));

    /// <summary>
    /// These delegates let LogMessage, SetCurrentState and ProcessData re-invoke themselves on the
    /// UI thread when called from a socket or timer thread.
    /// </summary>
    private delegate void LogMessageCallback(string source, string destination, string msgType, string state, string data);
    private delegate void SetCurrentStateCallback(string state);
    private delegate void delProcessData(string clientName, string inData);

    /// <summary>
    /// Assigned in MainForm_Load; ProcessData passes it to Invoke when called off the UI thread, so
    /// it has to be set before StartServer begins receiving messages.
    /// </summary>
    private delProcessData _tsProcessData;
    /// <summary>
    /// Kept in step with txtState by SetCurrentState and InitializeData; ProcessData and
    /// OnTimedEvent branch on this string.
    /// </summary>
    private string currentState = "";
    private TcpHandshake? TPIHandshakeServer;
    private bool _stopTask = false;

    /// <summary>
    /// winresResult collects RESULTSDATA received in TEST and is replaced by an empty list in the
    /// STATUS default branch. combinedTests is the merged result sent as ERESULT from POST,
    /// lastResult the latest or merged result, and printResult the PRINT_DELIM-joined blocks for
    /// the printed ticket.
    /// </summary>
    private List<string>? winresResult;
    private string combinedTests = "";
    private string lastResult = "";
    private string printResult = "";

    private readonly StringBuilder logBuffer = new();
    private readonly StringBuilder logErrorBuffer = new();
    /// <summary>
    /// Maps a numeric fault code to its description, filled by BuildFaultList and read by
    /// GetFaultDescription.
    /// </summary>
    private readonly Dictionary<int, string> faultDict = new();

    private TcpListener? TCPListener;
    /// <summary>
    /// A System.Timers.Timer raises Elapsed on a thread-pool thread, so OnTimedEvent runs off the
    /// UI thread; LogMessage and SetCurrentState marshal themselves, while SendData calls the
    /// handshake object directly.
    /// </summary>
    private System.Timers.Timer? timeoutTimer;

    /// <summary>
    /// Events are wired after InitializeComponent because the controls must exist first.
    /// BuildFaultList's relative path is resolved against the process's current directory, not the
    /// executable's folder.
    /// </summary>
    public MainForm()
    {
        InitializeComponent();
        SubscribeEvents();
        BuildFaultList("Mmt.txt");
    }

    /// <summary>
    /// The three action buttons share UpdateActionList and the four view menu items share ShowHide,
    /// so each handler works out which control raised it from sender.
    /// </summary>
    private void SubscribeEvents()
    {
        Load += new EventHandler(this.MainForm_Load);
        KeyUp += new KeyEventHandler(this.MainForm_KeyUp);
        Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
        btnBoth.Click += new EventHandler(UpdateActionList);
        btnETest.Click += new EventHandler(UpdateActionList);
        btnFlash.Click += new EventHandler(UpdateActionList);
        btnSendData.Click += new EventHandler(BtnSendData_Click);
        btnConnect.Click += new EventHandler(BtnConnect_Click);
        tsmClear.Click += new EventHandler(ClearGridView);
        tsmButtons.Click += new EventHandler(ShowHide);
        tsmDebugView.Click += new EventHandler(ShowHide);
        tsmSendData.Click += new EventHandler(ShowHide);
        tsmStatus.Click += new EventHandler(ShowHide);
    }

    /// <summary>
    /// Arms the shared one-shot timer with the millisecond value of the named setting, falling back
    /// to 3000 when the key is missing or not numeric. Stopping first makes the countdown start
    /// over from the new interval. Calls made before StartServer has created the timer return
    /// without doing anything.
    /// </summary>
    private void SetTimer(string timeoutName)
    {
        try
        {
            if (timeoutTimer == null)
                return;

            if (!double.TryParse(GetSetting(timeoutName), out var timeoutMs))
                timeoutMs = 3000;

            timeoutTimer.Stop();
            timeoutTimer.Interval = timeoutMs;
            timeoutTimer.AutoReset = false;
            timeoutTimer.Start();
        }
        catch (Exception ex)
        {
            LogMessage(serverApp, "*****", "ERROR", currentState, $"ERROR in SetTimer for {timeoutName} - " + ex.Message);
        }
    }

    /// <summary>
    /// Handles an expired step timeout. FLASH sends only POST to ETEST. PREDP, PREDATA and TEST
    /// send "RESULT=A,TIMEOUT" as ERESULT to GATS and POST to ETEST. POST and RESULTSDATA send only
    /// that ERESULT. READY ignores the event, and any other state, such as QSTATUS, is logged and
    /// reset to READY.
    /// </summary>
    private void OnTimedEvent(Object source, ElapsedEventArgs e)
    {
        try
        {
            var gatsHost = GATSAddress.ToString();
            var etestHost = ETestAddress.ToString();

            switch (currentState)
            {
                case "FLASH":
                    LogMessage(serverApp, "*****", "ERROR", currentState, "Timeout in processing FLASH - Need to restart " + flashApp + " to resume");
                    // The state is switched before sending so that SendData's log line, which
                    // reads currentState, records the POST message under POST.
                    SetCurrentState("POST");
                    SendData(etestHost, eTestPort, "POST", "");
                    LogMessage(serverApp, "*****", "READY", currentState, "TEST ABORTED!" + NEW_LINE + "================================================================" + NEW_LINE);
                    SetCurrentState("READY");
                    break;

                case "PREDP":
                case "PREDATA":
                case "TEST":
                    LogMessage(serverApp, "*****", "ERROR", currentState, "Timeout waiting for WINRES " + currentState + " to finish");
                    SetCurrentState("POST");
                    SendData(gatsHost, flashPort, "ERESULT", "RESULT=A,TIMEOUT");
                    SendData(etestHost, eTestPort, "POST", "");
                    LogMessage(serverApp, "*****", "READY", currentState, "TEST ABORTED!" + NEW_LINE + "================================================================" + NEW_LINE);
                    SetCurrentState("READY");
                    break;

                case "POST":
                    LogMessage(serverApp, "*****", "ERROR", currentState, "Timeout waiting for WINRES " + currentState + " to finish");
                    SendData(gatsHost, flashPort, "ERESULT", "RESULT=A,TIMEOUT");
                    LogMessage(serverApp, "*****", "READY", currentState, "TEST ABORTED!" + NEW_LINE + "================================================================" + NEW_LINE);
                    SetCurrentState("READY");
                    break;

                case "RESULTSDATA":
                    LogMessage(serverApp, "*****", "ERROR", currentState, "Timeout waiting for WINRES " + currentState + " to finish");
                    SendData(gatsHost, flashPort, "ERESULT", "RESULT=A,TIMEOUT");
                    LogMessage(serverApp, "*****", "READY", currentState, "TEST ABORTED!" + NEW_LINE + "================================================================" + NEW_LINE);
                    SetCurrentState("READY");
                    break;

                case "READY":
                    break;
                default:
                    LogMessage(serverApp, "*****", "ERROR", currentState, "Invalid timeout for this current state " + currentState);
                    SetCurrentState("READY");
                    break;
            }
        }
        catch (Exception ex)
        {
            LogMessage(serverApp, "*****", "ERROR", currentState, $"ERROR in processing timer event for ({currentState}) - " + ex.Message);
        }
        finally
        {
            // Whatever the branch, the timer is left stopped; no further Elapsed occurs until
            // SetTimer or an explicit Start in ProcessData re-arms it.
            timeoutTimer?.Stop();
        }
    }

    /// <summary>
    /// DoubleBuffered is a protected Control property, so it is set through reflection to reduce
    /// flicker as rows are added; if the lookup finds nothing, the grid simply stays
    /// single-buffered.
    /// </summary>
    private void InitializeDataGridView()
    {
        try
        {
            this.dgvLogs.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            this.dgvLogs.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.EnableResizing;
            this.dgvLogs.RowHeadersVisible = false;

            var pi = this.dgvLogs.GetType().GetProperty("DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic);
            if (pi == null)
            {
                return;
            }

            pi.SetValue(this.dgvLogs, true, null);
        }
        catch (Exception ex)
        {
            LogMessage(serverApp, "*****", "ERROR", currentState, "ERROR in Initializing Data Grid View - " + ex.Message);
        }
    }

    /// <summary>
    /// Fills the header and status fields from the current settings and resets the action list to
    /// BOTH. When startupState is true, panel visibility comes from the Show* and DebugView
    /// settings, compared with the exact lowercase text "true", so "True" hides the panel.
    /// LoadConfigFile passes false so the user's current layout survives a reload.
    /// </summary>
    private void InitializeData(bool startupState = true)
    {
        try
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            FileVersionInfo? fileVersionInfo = FileVersionInfo.GetVersionInfo(asm.Location);
            string? version = fileVersionInfo.ProductVersion;

            this.Text = "TCP Handshake Server - Version " + version;

            btnBoth.BackColor = BUTTON_COLOR;
            // On a reload, LoadConfigFile has just replaced actionsList with a new empty list, so
            // the list starts again with BOTH as its only entry.
            AddAction(btnBoth.Text);
            lbActions.DataSource = actionsList;
            txtState.Text = "READY";
            currentState = txtState.Text;
            txtHost.Text = serverAddress.ToString();
            txtPort.Text = serverPort.ToString();
            txtAction.Text = btnBoth.Text.ToUpper();
            txtETESTHost.Text = $"{ETestAddress}:{eTestPort}";
            txtGATSHost.Text = $"{GATSAddress}:{flashPort}";

            if (startupState)
            {
                gbStatus.Visible = (GetSetting("ShowStatus") == "true");
                gbSendData.Visible = (GetSetting("ShowSendData") == "true");
                tblButtons.Visible = (GetSetting("ShowButtons") == "true");
                dgvLogs.Visible = (GetSetting("DebugView") == "true");
            }

            UpdateContextMenu();
        }
        catch (Exception ex)
        {
            LogMessage(serverApp, "*****", "ERROR", currentState, "ERROR in Initializing Data - " + ex.Message);
        }
    }

    /// <summary>
    /// Reads lines of the form "code,description"; lines without a comma are skipped and fields
    /// after the second are ignored. A non-numeric code (int.Parse) or a repeated code
    /// (Dictionary.Add) throws, which ends reading at that line while keeping the entries already
    /// added.
    /// </summary>
    private void BuildFaultList(string path)
    {
        try
        {
            using var sr = new StreamReader(path);
            string? line;
            while ((line = sr.ReadLine()) != null)
            {
                var item = line.Split(',');
                if (item.Length > 1)
                    faultDict.Add(int.Parse(item[0].Trim()), item[1].Trim());
            }
        }
        catch (Exception ex)
        {
            LogMessage(serverApp, txtSendHost.Text, "ERROR", currentState, "Error in BuildFaultList: " + ex);
        }
    }

    /// <summary>
    /// The order matters: the grid and fields are set up and _tsProcessData is created before
    /// StartServer, because messages can arrive as soon as the server is listening.
    /// </summary>
    private void MainForm_Load(object? sender, EventArgs e)
    {
        InitializeDataGridView();
        InitializeData(true);
        _tsProcessData = new delProcessData(ProcessData);
        StartServer();
    }

    /// <summary>
    /// Runs forever on a background task: every LOG_INTERVAL ms it flushes the buffers. An
    /// exception ends the loop for good after it is logged. Every StartServer call starts another
    /// such loop, and the two locks keep the loops from writing the same buffer at once.
    /// </summary>
    private void ProcessLogFile()
    {
        try
        {
            while (true)
            {
                Thread.Sleep(LOG_INTERVAL);
                WriteToFile();
            }
        }
        catch (Exception ex)
        {
            LogMessage(serverApp, "*****", "ERROR", currentState, $"Error in writing to log files - {ex}");
        }
    }

    /// <summary>
    /// KeyPreview is set on the form, so these keys work whichever control has focus. F7 to F10
    /// toggle the four panels, and F12 opens the view menu at half of the form's Right and Bottom
    /// values.
    /// </summary>
    private void MainForm_KeyUp(object? sender, KeyEventArgs e)
    {
        switch (e.KeyCode)
        {
            case Keys.F7:
                gbStatus.Visible = !gbStatus.Visible;
                break;

            case Keys.F8:
                tblButtons.Visible = !tblButtons.Visible;
                break;

            case Keys.F9:
                gbSendData.Visible = !gbSendData.Visible;
                break;

            case Keys.F10:
                dgvLogs.Visible = !dgvLogs.Visible;
                break;

            case Keys.F12:
                cmsView.Show(this.Right / 2, this.Bottom / 2);
                break;
        }

        // Rows are dropped when the grid is hidden, matching LogMessage, which adds no rows while
        // the grid is invisible.
        if (!dgvLogs.Visible)
            dgvLogs.Rows.Clear();

        UpdateContextMenu();
    }

    /// <summary>
    /// Old logs are pruned first, then the listener is closed. The stop message is logged before
    /// the final WriteToFile so that it reaches the file.
    /// </summary>
    private void MainForm_Closing(object? sender, System.ComponentModel.CancelEventArgs e)
    {
        ProcessLogFiles(GetSetting("LogFolder"), maxLogFiles);
        TPIHandshakeServer?.Close();
        LogMessage(GetHostNameFromPort(serverPort), "*****", "LOG", currentState, "Listener stopped!");
        WriteToFile();
    }

    private void EditUserConfigToolStripMenuItem_Click(object sender, EventArgs e)
    {
        EditUserConfigFile();
    }

    /// <summary>
    /// Flips the clicked item's check mark, then applies all four check marks to their panels, so
    /// the menu state always decides visibility here.
    /// </summary>
    private void ShowHide(object? sender, EventArgs e)
    {
        var tsmi = (ToolStripMenuItem)sender;
        if (tsmi != null)
            tsmi.Checked = !tsmi.Checked;

        gbStatus.Visible = tsmStatus.Checked;
        tblButtons.Visible = tsmButtons.Checked;
        gbSendData.Visible = tsmSendData.Checked;
        dgvLogs.Visible = tsmDebugView.Checked;

        if (!dgvLogs.Visible)
            dgvLogs.Rows.Clear();
    }

    /// <summary>
    /// Uses the button colour as a selection toggle: a selected button is cleared and its action
    /// removed, unless it is the only action left, so the list never becomes empty. Example: with
    /// BOTH selected, clicking ETEST gives [BOTH, ETEST] and the action stays BOTH; clicking BOTH
    /// then leaves [ETEST], and only the ETEST host fields stay visible.
    /// </summary>
    private void UpdateActionList(object? sender, EventArgs e)
    {
        var bt = (Button)sender;
        if (bt.BackColor == BUTTON_COLOR)
        {
            if (lbActions.Items.Count == 1)
                return;

            bt.BackColor = DefaultBackColor;
            RemoveAction(bt.Text);
        }
        else
        {
            bt.BackColor = BUTTON_COLOR;
            AddAction(bt.Text);
        }

        BindData();
        // Because AddAction appends, item 0 is the earliest action that is still selected.
        txtAction.Text = lbActions.Items.Count > 0 ? lbActions.Items[0].ToString() : "";

        lblETESTHost.Visible = txtAction.Text == "BOTH" || txtAction.Text == "ETEST";
        lblGATSHost.Visible = txtAction.Text == "BOTH" || txtAction.Text == "FLASH";
        txtETESTHost.Visible = txtAction.Text == "BOTH" || txtAction.Text == "ETEST";
        txtGATSHost.Visible = txtAction.Text == "BOTH" || txtAction.Text == "FLASH";
        lblFiller.Visible = txtAction.Text == "BOTH";
    }

    private void ClearGridView(object? sender, EventArgs e)
    {
        dgvLogs.Rows.Clear();
    }

    private void BtnConnect_Click(object? sender, EventArgs e)
    {
        StartServer();
    }

    /// <summary>
    /// Opens a short-lived TcpClient for each send, separate from the handshake server, writes the
    /// BuildMessage text as UTF-8 and disposes both the stream and the client. A non-numeric port
    /// makes int.Parse throw, and that falls into the general catch.
    /// </summary>
    private void BtnSendData_Click(object? sender, EventArgs e)
    {
        try
        {
            int port = int.Parse(txtSendPort.Text);
            using TcpClient client = new(txtSendHost.Text, port);
            using NetworkStream stream = client.GetStream();
            string message = BuildMessage(txtSendHost.Text + ":" + txtSendPort.Text, serverApp, txtMsgType.Text, txtSendData.Text);

            byte[] data = Encoding.UTF8.GetBytes(message);
            stream.Write(data, 0, data.Length);
            stream.Flush();

            // The grid's destination column is the configured app name for this port, or empty
            // when the port matches none of the three settings.
            string clientName = GetHostNameFromPort(port);
            LogMessage(serverApp, clientName, "LOG", currentState, "=> SENT to (" + clientName + ")");
        }
        catch (ArgumentNullException ex)
        {
            LogMessage(serverApp, txtSendHost.Text, "ERROR", currentState, "ArgumentNullException: " + ex);
        }
        catch (SocketException ex)
        {
            LogMessage(serverApp, txtSendHost.Text, "ERROR", currentState, "SocketException: " + ex);
        }
        catch (Exception exception)
        {
            LogMessage(serverApp, txtSendHost.Text, "ERROR", currentState, exception.ToString());
        }
    }

    /// <summary>
    /// This section starts a Basic TCP Listener on the specified port.  This listener is used to generate STARTTEST
    /// commands to begin tests.
    /// </summary>
    private void StartListener()
    {
        try
        {
            Task logFileTask = new(ProcessLogFile);
            logFileTask.Start();

            timeoutTimer?.Close();
            timeoutTimer = new();

            timeoutTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);

            // The listener binds to serverAddress from the config but takes its port from the
            // txtPort text box.
            int port = int.Parse(txtPort.Text);
            TCPListener = new TcpListener(serverAddress, port);
            TCPListener.Start();

            // Posts accept requests for as long as _stopTask is false; each accepted client is
            // passed to OnCallback.
            while (!_stopTask)
                TCPListener.BeginAcceptTcpClient(new AsyncCallback(OnCallback), TCPListener);
        }
        catch (Exception ex)
        {
            LogMessage(serverApp, "*****", "ERROR", currentState, "ERROR in Starting the Server - " + ex.Message);
        }

    }

    /// <summary>
    /// This section enables me to debug on the fly but still allow incoming data to be received and echo'ed to 
    /// any connected TCP Client.
    /// </summary>
    /// <param name="ar"></param>
    private void OnCallback(IAsyncResult ar)
    {
        // Echoes whatever the client has already sent back to it in upper case, then closes the
        // connection. Reading continues only while DataAvailable is true, so bytes arriving after
        // the first empty check are not read.
        TcpListener tcp = (TcpListener)ar.AsyncState;
        TcpClient client = tcp.EndAcceptTcpClient(ar);
        NetworkStream stream = client.GetStream();

        // A single read can take at most one socket receive buffer's worth of bytes; larger
        // messages take several passes through the loop.
        Byte[] bytes = new Byte[client.ReceiveBufferSize];
        int i;

        while (stream.DataAvailable && (i = stream.Read(bytes, 0, bytes.Length)) != 0)
        {
            string data = Encoding.UTF8.GetString(bytes, 0, i);
            Console.WriteLine($"Received ({data.Length}): {data}");

            data = data.ToUpper();
            byte[] msg = Encoding.UTF8.GetBytes(data);
            stream.Write(msg, 0, msg.Length);
            Console.WriteLine($"Sent ({msg.Length}): {data}");
        }

        stream.Close();
        client.Close();
    }

    /// <summary>
    /// Replaces any running handshake server with a new one rooted at the startup folder, listening
    /// on txtHost and txtPort. It then sets the state (READY by default), starts another log-flush
    /// loop and creates a fresh timeout timer. Closing the old timer keeps it from firing into the
    /// new session.
    /// </summary>
    private void StartServer(string state = "READY")
    {
        try
        {
            TPIHandshakeServer?.Close();
            TPIHandshakeServer = new TcpHandshake(Application.StartupPath);
            // int.Parse on the port text throws for non-numeric input; the catch logs it, and the
            // previous server has already been closed by then.
            TPIHandshakeServer.Start(txtHost.Text, int.Parse(txtPort.Text), serverApp);
            // ReceiveData is subscribed after Start, so any message the server raises before this
            // line has no handler.
            TPIHandshakeServer.ReceivedMsg += new TcpHandshake.EventDelegate(ReceiveData);
            LogMessage(GetHostNameFromPort(serverPort), "*****", "LOG", currentState, "Listener started");
            SetCurrentState(state);

            // Start process to write messages to file
            Task logFileTask = new(ProcessLogFile);
            logFileTask.Start();

            timeoutTimer?.Close();
            timeoutTimer = new();

            timeoutTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
        }
        catch (Exception ex)
        {
            LogMessage(serverApp, "*****", "ERROR", currentState, "ERROR in Starting the Server - " + ex.Message);
        }
    }

    /// <summary>
    /// This section handles the data received from the various TCP Handshake clients.
    /// </summary>
    /// <param name="source"></param>
    /// <param name="destination"></param>
    /// <param name="msgType"></param>
    /// <param name="data"></param>
    private void ReceiveData(string source, string destination, string msgType, string data)
    {
        try
        {
            var clientName = GetHostNameFromPort(int.Parse(destination.Split(':')[1]));
            FormatLogMessage(source, clientName, msgType, currentState, data, "RECEIVED");

            string incomingData = BuildMessage(serverApp, clientName, msgType, data);

            ProcessData(destination.Split(':')[0], incomingData);
        }
        catch (Exception ex)
        {
            LogMessage(source, destination, "ERROR", currentState, "ERROR in Receiving Message - " + ex.Message);
        }
    }

    /// <summary>
    /// This section sends data to one of the TCP Handshake clients.
    /// </summary>
    /// <param name="dest"></param>
    /// <param name="port"></param>
    /// <param name="msgType"></param>
    /// <param name="message"></param>
    private void SendData(string dest, int port, string msgType, string message)
    {
        string destination = GetHostNameFromPort(port);
        string action = message.Length > 0 ? "SENT" : "NOACTION";

        try
        {
            TPIHandshakeServer.SendMsg(dest, port, msgType, message);
            FormatLogMessage(serverApp, destination, msgType, currentState, message, action); // Log after sending
        }
        catch (Exception ex)
        {
            FormatLogMessage(serverApp, destination, msgType, currentState, ex.Message, "ERROR");
            LogMessage(serverApp, "*****", "ERROR", currentState, $"ERROR in SendData to ({destination}) - " + ex);
        }
    }

    /// <summary>
    /// This section maps the proper name of the TCP Handshake applications based on the configured port numbers. 
    /// </summary>
    /// <param name="port"></param>
    /// <returns></returns>
    private string GetHostNameFromPort(int port)
    {
        var value = "";
        if (port == serverPort)
            value = serverApp;
        else if (port == eTestPort)
            value = eTestApp;
        else if (port == flashPort)
            value = flashApp;

        return value;
    }

    /// <summary>
    /// This section formats the messages that will be displayed in the Grid view
    /// </summary>
    /// <param name="source"></param>
    /// <param name="dest"></param>
    /// <param name="msgType"></param>
    /// <param name="data"></param>
    /// <param name="action"></param>
    private void FormatLogMessage(string source, string dest, string msgType, string state, string data, string action)
    {
        action = action.ToUpper();

        if (source.Contains(':'))
            source = GetHostNameFromPort(int.Parse(source.Split(':')[1]));

        if (dest.Contains(':'))
            dest = GetHostNameFromPort(int.Parse(dest.Split(':')[1]));

        try
        {
            msgType = msgType.ToUpper();
            state = state.ToUpper();

            switch (action)
            {
                case "SENT":
                    LogMessage(source, dest, msgType, state, "=>     SENT (" + msgType + ":" + state + ") to (" + dest + ") from (" + source + "): '" + data + "'");
                    break;
                case "RECEIVED":
                    LogMessage(source, dest, msgType, state, (data.Length > 0 ? "=> RECEIVED (" + msgType + ":" + state + ")" : "=> RECEIVED (" + msgType + ":" + state + ") current state (" + state + ")")
                        + " from (" + source + "): '" + data + "'");
                    break;
                case "ERROR":
                    LogMessage(source, dest, "ERROR", state, "=> ERROR sending data to (" + dest + ") from (" + source + "): '" + data + "'");
                    break;
                case "NOACTION":
                    LogMessage(source, dest, msgType, state, "=>     SENT (" + msgType + ":" + state + ") to (" + dest + ") from (" + source + "): '" + data + "'");
                    break;
                default:
                    LogMessage(source, dest, msgType, state, "=>     SENT (" + msgType + ":" + state + ") to (" + dest + ") from (" + source + "): '" + data + "'");
                    break;
            }
        }
        catch (Exception ex)
        {
            LogMessage(serverApp, source, "ERROR", state, "Error in FormatLogMessage: " + ex);
        }
    }

    /// <summary>
    /// Re-reads the settings into the fields and refreshes the display through
    /// InitializeData(false). A parse failure stops it part-way, so fields before the failing key
    /// have new values and the rest keep their old ones. LOG_INTERVAL and maxRetries are readonly
    /// and are not re-read.
    /// </summary>
    private void LoadConfigFile()
    {
        try
        {
            serverAddress = IPAddress.Parse(GetSetting("HostAddress"));
            GATSAddress = IPAddress.Parse(GetSetting("GatsAddress"));
            ETestAddress = IPAddress.Parse(GetSetting("ETestAddress"));

            serverPort = int.Parse(GetSetting("ServerPort"));
            flashPort = int.Parse(GetSetting("FlashPort"));
            eTestPort = int.Parse(GetSetting("ETestPort"));

            bWriteToFile = bool.Parse(GetSetting("WriteToFile"));

            DATETIME_FORMAT = GetSetting("DateTimeFormat");
            FILE_FORMAT = GetSetting("FileFormat");

            serverApp = GetSetting("ServerApp");
            eTestApp = GetSetting("ETestApp");
            flashApp = GetSetting("FlashApp");

            maxLogFiles = int.Parse(GetSetting("MaxLogFiles"));

            actionsList = [];

            BUTTON_COLOR = Color.FromName(GetSetting("ButtonColor"));

            InitializeData(false);
        }
        catch (Exception ex)
        {
            LogMessage(serverApp, "*****", "ERROR", currentState, "ERROR in LoadConfigFile - " + ex.Message);
        }
    }

    /// <summary>
    /// Keeps the newest maxLogs files in each of two groups: error logs, and all other files whose
    /// names start with STATE_SERVER_. Files are sorted oldest first by last write time and the
    /// first Length - maxLogs are deleted; for example, 12 files with maxLogs 10 lose the two
    /// oldest. Only names with that prefix are considered, while WriteToFile names its files after
    /// the ServerApp setting.
    /// </summary>
    private void ProcessLogFiles(string logDirectory, int maxLogs)
    {
        try
        {
            string[] errorLogPaths = Directory.GetFiles(logDirectory, "STATE_SERVER_ERROR_*").OrderBy(File.GetLastWriteTime).ToArray();
            for (int i = 0; i < errorLogPaths.Length - maxLogs; i++)
                File.Delete(errorLogPaths[i]);

            // The broader pattern also matches the error logs, so Except takes them out before
            // this group is counted.
            string[] logPaths = Directory.GetFiles(logDirectory, "STATE_SERVER_*").Except(errorLogPaths).OrderBy(File.GetLastWriteTime).ToArray();
            for (int i = 0; i < logPaths.Length - maxLogs; i++)
                File.Delete(logPaths[i]);
        }
        catch (Exception ex)
        {
            LogMessage(serverApp, "*****", "ERROR", currentState, "ERROR in ProcessLogFiles - " + ex.Message);
        }
    }

    /// <summary>
    /// Builds a modal dialog with one label and text box per appSettings key, placed 30 pixels
    /// apart. After the dialog closes, the settings are reloaded, and the server is restarted if
    /// HostAddress or ServerPort was edited.
    /// </summary>
    private void EditUserConfigFile()
    {
        try
        {
            bool restartServer = false;
            var configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            var frmEdit = new Form() { AutoScroll = true, Width = 450, Text = "Edit Config", StartPosition = FormStartPosition.CenterScreen };
            int lblTop = 0;
            foreach (var appSetting in configFile.AppSettings.Settings.AllKeys)
            {
                Label lbl = new() { Text = appSetting, Left = 10, Top = lblTop, AutoSize = true };
                frmEdit.Controls.Add(lbl);

                TextBox txt = new()
                {
                    Text = configFile.AppSettings.Settings[appSetting].Value,
                    Width = 200,
                    Left = 200,
                    Top = lblTop
                };
                // Runs when a text box loses focus after editing. It saves that single key to the
                // exe config file and refreshes the appSettings section. Each lambda captures its
                // own foreach variable, so every box writes back its own key.
                txt.Validated += (sender, e) =>
                {
                    configFile.AppSettings.Settings[appSetting].Value = txt.Text;
                    configFile.Save(ConfigurationSaveMode.Modified);
                    ConfigurationManager.RefreshSection("appSettings");

                    // restartServer is captured by every lambda and read only after ShowDialog
                    // returns, so editing either key at any point in the dialog causes one
                    // restart.
                    restartServer = restartServer || (lbl.Text == "HostAddress" || lbl.Text == "ServerPort");
                };
                frmEdit.Controls.Add(txt);

                lblTop += 30;
            }

            frmEdit.ShowDialog();
            LoadConfigFile();

            if (restartServer)
                StartServer();
        }
        catch (Exception ex)
        {
            LogMessage(serverApp, "*****", "ERROR", currentState, "ERROR in EditUserConfigFile - " + ex.Message);
        }
    }

    /// <summary>
    /// The first comma field gives the expected length of everything after it. Example: "5,AB,CD"
    /// leaves "AB,CD", whose length is 5, so it is valid. A non-numeric first field makes int.Parse
    /// throw to ProcessData's catch. A mismatch is logged, but ProcessData still forwards the data.
    /// </summary>
    private bool ValidateBuildData(string msg)
    {
        var parms = msg.Split(',');
        int len = int.Parse(parms[0]);
        msg = string.Join(",", parms.Skip(1));

        if (msg.Length != len)
        {
            LogMessage(flashApp, serverApp, "ERROR", "PREDATA", $"Data expected: {len} - Data received: {msg.Length}");
        }

        return (msg.Length == len);
    }

    /// <summary>
    /// Returns "" for a non-numeric key; an unknown numeric key throws KeyNotFoundException, which
    /// is logged before "" is returned.
    /// </summary>
    private string GetFaultDescription(string skey)
    {
        if (!int.TryParse(skey, out var ikey))
            return "";

        try
        {
            return faultDict[ikey];
        }
        catch (Exception ex)
        {
            LogMessage(serverApp, "*****", "ERROR", currentState, $"ERROR in GetFaultDescription for key {skey} - " + ex.Message);
            return "";
        }
    }

    /// <summary>
    /// Brings the view menu's check marks back in line with the panels after the function keys or
    /// InitializeData change visibility.
    /// </summary>
    private void UpdateContextMenu()
    {
        tsmDebugView.Checked = dgvLogs.Visible;
        tsmButtons.Checked = tblButtons.Visible;
        tsmSendData.Checked = gbSendData.Visible;
        tsmStatus.Checked = gbStatus.Visible;
    }

    private static string GetSetting(string setting)
    {
        // Opens the exe configuration on every call, so values saved by the edit dialog are seen
        // at once. A missing key yields null; the null-forgiving operator only silences the
        // compiler warning.
        return ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings[setting]?.Value!;
    }

    private void AddAction(string action)
    {
        if (!actionsList.Exists(x => x == action))
            actionsList.Add(action.ToUpper());
    }

    private void RemoveAction(string action)
    {
        actionsList.Remove(action.ToUpper());
    }

    private void BindData()
    {
        // List<T> raises no change notifications, so clearing and reassigning DataSource makes the
        // ListBox read the list again.
        lbActions.DataSource = null;
        lbActions.DataSource = actionsList;
    }

    /// <summary>
    /// Writes one event to the grid and to the file buffers. When called from another thread, it
    /// re-invokes itself on the grid's thread through the blocking Invoke, and the nested call does
    /// the work. If anything throws, the error is appended straight to a LOG_ERROR file rather than
    /// logged again through this method.
    /// </summary>
    private void LogMessage(string source, string destination, string msgType, string state, string data)
    {
        try
        {
            if (dgvLogs.InvokeRequired)
            {
                var d = new LogMessageCallback(LogMessage);
                dgvLogs.Invoke(d, [source, destination, msgType, state, data]);
            }
            else
            {
                if (dgvLogs.Visible)
                {
                    dgvLogs.SuspendLayout();
                    DataGridViewRow dataGridViewRow = (DataGridViewRow)dgvLogs.RowTemplate.Clone();
                    // The grid shows at most the first 100 characters of the data; the file line
                    // keeps the full text.
                    string shortData = data.Length > 100 ? data.Substring(0, 100) : data;
                    dataGridViewRow.CreateCells(dgvLogs, DateTime.Now.ToString(DATETIME_FORMAT), source, destination, msgType.ToUpper(), state, shortData);
                    // The grid is capped at 200 rows by clearing it outright: the 201st message
                    // ends up as the only row.
                    if (!(dgvLogs.Rows.Count < 200))
                        dgvLogs.Rows.Clear();

                    dgvLogs.Rows.Add(dataGridViewRow);

                    dgvLogs.ResumeLayout();
                    dgvLogs.FirstDisplayedScrollingRowIndex = dgvLogs.RowCount - 1;
                }
                // The file line has time, source, destination, type and state left-aligned in
                // widths 25, 20, 20, 15 and 15, separated by tabs, then the full data and a
                // newline.
                string messageData = string.Format("{0,-25}\t{1,-20}\t{2,-20}\t{3,-15}\t{4,-15}\t{5}{6}",
                    DateTime.Now.ToString(DATETIME_FORMAT), source, destination, msgType, state, data, NEW_LINE);

                if (msgType == "ERROR")
                {
                    lock (lockErrorFile)
                    {
                        logErrorBuffer.Append(messageData);
                    }
                }

                if (bWriteToFile)
                {
                    lock (lockFile)
                    {
                        logBuffer.Append(messageData);
                    }
                }
            }

            Thread.Sleep(0); // Allows other threads to run and terminate before next successive call
        }
        catch (Exception ex)
        {
            var fileName = $"{GetSetting("LogFolder")}LOG_ERROR_{DateTime.Now.ToString(FILE_FORMAT)}.txt";
            File.AppendAllText(fileName, $"{DateTime.Now.ToString(DATETIME_FORMAT),-25}\tError in writing to the log file - {ex}{NEW_LINE}");
        }
    }

    /// <summary>
    /// Flushes each non-empty buffer to a file named from LogFolder, serverApp and the FILE_FORMAT
    /// date text, with "_ERROR_" in the error file's name. Each lock is held during the disk write,
    /// so LogMessage waits meanwhile. An IOException waits a second and tries again, up to
    /// maxRetries passes; text that is not written stays buffered for the next call. Other
    /// exceptions pass to the caller.
    /// </summary>
    private void WriteToFile()
    {
        var attempts = 1;
        while (attempts <= maxRetries)
        {
            try
            {
                lock (lockFile)
                {
                    if (logBuffer.Length > 0)
                    {
                        var fileName = GetSetting("LogFolder") + serverApp + "_" + DateTime.Now.ToString(FILE_FORMAT) + ".txt";
                        File.AppendAllText(fileName, logBuffer.ToString());
                        logBuffer.Clear();
                    }
                }
                lock (lockErrorFile)
                {
                    if (logErrorBuffer.Length > 0)
                    {
                        var fileName = GetSetting("LogFolder") + serverApp + "_ERROR_" + DateTime.Now.ToString(FILE_FORMAT) + ".txt";
                        File.AppendAllText(fileName, logErrorBuffer.ToString());
                        logErrorBuffer.Clear();
                    }
                }
                // Returns as soon as both buffers are empty, which is the usual outcome of a
                // successful pass.
                lock (lockFile)
                {
                    if (logBuffer.Length == 0 && logErrorBuffer.Length == 0)
                        return;
                }

                // Reached only when text was buffered between the writes above and the emptiness
                // check; on the final pass this is logged as an error.
                if (attempts >= maxRetries)
                    LogMessage(serverApp, "*****", "ERROR", currentState, "Error in WriteToFile"); // Retry limit exceeded
            }
            catch (IOException ex) when (attempts <= maxRetries)
            {
                Thread.Sleep(1000); // Wait before retrying
                LogMessage(serverApp, "*****", "LOG", currentState, $"RETRY ({attempts}) in writing to logfile - {ex}");
            }

            attempts++;
        }
    }

    private void SetCurrentState(string state)
    {
        try
        {
            // The text box is updated on the UI thread; the field is assigned in the nested call
            // and again here, with the same value both times.
            if (txtState.InvokeRequired)
            {
                var d = new SetCurrentStateCallback(SetCurrentState);
                txtState.Invoke(d, new object[] { state });
            }
            else
            {
                txtState.Text = state;
            }

            currentState = state;
        }
        catch (Exception ex)
        {
            LogMessage(serverApp, "*****", "ERROR", currentState, "ERROR in SetCurrentState - " + ex.Message);
        }
    }

    /// <summary>
    /// Joins the four fields with "%$#" and upper-cases the type: ("A","B","post","x") gives
    /// "A%$#B%$#POST%$#x". A message that itself contains "%$#" produces extra fields, and
    /// ProcessData ignores everything after field 3.
    /// </summary>
    private string BuildMessage(string appName, string dest, string msgType, string message)
    {
        return string.Join(DELIM[0], [appName, dest, msgType.ToUpper(), message]);
    }

    /// <summary>
    /// Merges two comma-separated results whose first field is "RESULT=" plus a status letter,
    /// dropping duplicate fields. If either result is empty, the other wins. If the first is P, the
    /// second wins; if the first is F or A and the second is P, the first wins. Otherwise both are
    /// combined, without the second result's field 4.
    /// </summary>
    private string MergeResults(string firstResult, string secondResult)
    {
        try
        {
            if (firstResult.Length == 0)
                return string.Join(",", secondResult.Split(',').Distinct());

            if (secondResult.Length == 0)
                return string.Join(",", firstResult.Split(',').Distinct());

            var firstStatus = firstResult.Split(',')[0];
            var secondStatus = secondResult.Split(',')[0];
            if (firstStatus == "RESULT=P" && secondStatus == "RESULT=P")
                return string.Join(",", secondResult.Split(',').Distinct());

            if (firstStatus == "RESULT=P" && (secondStatus == "RESULT=F" || secondStatus == "RESULT=A"))
                return string.Join(",", secondResult.Split(',').Distinct());

            if ((firstStatus == "RESULT=F" || firstStatus == "RESULT=A") && secondStatus == "RESULT=P")
                return string.Join(",", firstResult.Split(',').Distinct());

            // Example: "RESULT=F,a,b,c,d1,f1" and "RESULT=F,a,b,c,d2,f2" merge to
            // "RESULT=F,a,b,c,d1,f1,f2". A second result with fewer than five fields makes
            // RemoveAt throw, and "ERROR" is returned.
            var firstList = firstResult.Split(',').ToList();
            var secondList = secondResult.Split(',').ToList();
            secondList.RemoveAt(4);

            return string.Join(",", firstList.Concat(secondList).Distinct());
        }
        catch (Exception ex)
        {
            LogMessage(serverApp, "*****", "ERROR", currentState, "ERROR in MergeResults - " + ex.Message);
            return "ERROR";
        }
    }

    /// <summary>
    /// Turns printResult into ticket text: a timestamp, VIN, station and DP# line, test status and
    /// possibly a flash status. Values come from "key=value" fields 1 to 3 of the first block, and
    /// faults from field 5 onward (field 3 onward in a flash block). MaxFaultPrint caps the number
    /// of faults listed across all blocks, because one counter is shared.
    /// </summary>
    private string FormatPrintResult(string result)
    {
        if (string.IsNullOrEmpty(result))
            return "ERROR";

        var faultCount = int.Parse(GetSetting("MaxFaultPrint"));
        string[] parms = result.Split(PRINT_DELIM, StringSplitOptions.None);

        // string.Split always returns at least one element, so this rejects only inputs with more
        // than four blocks.
        if (parms.Length == 0 || parms.Length != 1 && parms.Length != 2 && parms.Length != 3 && parms.Length != 4)
        {
            LogMessage(serverApp, txtSendHost.Text, "ERROR", currentState, "ERROR in parsing result: (" + result + ")");
            return "ERROR";
        }

        try
        {
            string printResult;

            // Example: a block with seven fields whose first is "RESULT=F" prints "Failed - FLTS
            // (2)" and then fields 5 and 6, each with its description from faultDict.
            if (parms.Length == 1) // ETEST Only
            {
                var res = parms[0].Split(',');
                var dpNum = "";
                var vin = "";
                var stationNum = "";

                // With four fields or fewer, VIN, STN and DP# are printed empty instead of being
                // read.
                if (res.Length > 3)
                {
                    dpNum = res[1].Split('=')[1];
                    vin = res[2].Split('=')[1];
                    stationNum = res[3].Split('=')[1];
                }

                printResult = DateTime.Now.ToString(CultureInfo.InvariantCulture);

                printResult += NEW_LINE + "VIN: " + vin + NEW_LINE;
                printResult += "STN: " + stationNum + " DP# " + dpNum + NEW_LINE;

                string status;
                if (res[0].Contains('=') && res[0].Split('=')[1] == "F")
                {
                    status = $"Failed - FLTS ({res.Length - 5}){NEW_LINE}";
                    for (int i = 5; i < res.Length && faultCount-- > 0; i++)
                        status += " " + res[i].Split('=')[1] + " " + GetFaultDescription(res[i].Split('=')[1]) + NEW_LINE;
                }
                else
                    status = "Passed";

                printResult += "Test Status:" + status + NEW_LINE;

                // Only one result block is present, so when the flash step is part of the action
                // the ticket states that it was not tested.
                if (txtAction.Text == "BOTH" || txtAction.Text == "FLASH")
                {
                    printResult += "Flash Status: NOT TEST" + NEW_LINE;
                }
            }
            else if ((parms.Length == 3 || parms.Length == 4) && (txtAction.Text == "BOTH" || txtAction.Text == "FLASH"))
            {
                // Used when there are three or four blocks and the action includes FLASH: block 0
                // is the test result, block 1 the flash result and the last block the second test
                // result.
                var etres = parms[0].Split(',');
                var flres = parms[1].Split(',');
                var dpres = parms[parms.Length - 1].Split(',');
                var dpNum = etres[1].Split('=')[1];
                var vin = etres[2].Split('=')[1];
                var stationNum = etres[3].Split('=')[1];

                printResult = DateTime.Now.ToString(CultureInfo.InvariantCulture);

                printResult += NEW_LINE + "VIN: " + vin + NEW_LINE;
                printResult += "STN: " + stationNum + " DP# " + dpNum + NEW_LINE;

                string status;
                // The test status fails if either test block has status F, and the fault header
                // counts the faults from both blocks.
                if (etres[0].Split('=')[1] == "F" || dpres[0].Split('=')[1] == "F")
                {
                    status = $"Failed - FLTS ({etres.Length - 5 + dpres.Length - 5}){NEW_LINE}";
                    for (int i = 5; i < etres.Length && faultCount-- > 0; i++)
                        status += " " + etres[i].Split('=')[1] + " " + GetFaultDescription(etres[i].Split('=')[1]) + NEW_LINE;
                    for (int i = 5; i < dpres.Length && faultCount-- > 0; i++)
                        status += " " + dpres[i].Split('=')[1] + " " + GetFaultDescription(dpres[i].Split('=')[1]) + NEW_LINE;
                }
                else
                    status = "Passed";

                printResult += "Test Status:" + status + NEW_LINE;

                // A flash block whose first field has no "=" is printed as a plain "Failed",
                // without a fault count.
                if (flres[0].Split('=').Length < 2)
                {
                    status = "Failed" + NEW_LINE;
                }
                else if (flres[0].Split('=')[1] == "F")
                {
                    status = $"Failed - FLTS ({flres.Length - 3}){NEW_LINE}";
                    for (int i = 3; i < flres.Length && faultCount-- > 0; i++)
                        status += " " + flres[i].Split('=')[1] + " " + GetFaultDescription(flres[i].Split('=')[1]) + NEW_LINE;
                }
                else
                    status = "Passed";

                printResult += "Flash Status:" + status + NEW_LINE;
            }
            else // GATS Only
            {
                // Reached with two blocks, or with three or four blocks when the action is ETEST.
                // Block 0 is read as the flash result, and the other result comes from block 1
                // (two blocks) or block 2.
                var flres = parms[0].Split(',');
                var dpres = parms.Length == 2 ? parms[1].Split(',') : parms[2].Split(',');
                var dpNum = "";
                var vin = "";
                var stationNum = "";

                if (flres.Length > 3)
                {
                    dpNum = flres[1].Split('=')[1];
                    vin = flres[2].Split('=')[1];
                    stationNum = flres[3].Split('=')[1];
                }

                printResult = DateTime.Now.ToString(CultureInfo.InvariantCulture);

                printResult += NEW_LINE + "VIN: " + vin + NEW_LINE;
                printResult += "STN: " + stationNum + " DP# " + dpNum + NEW_LINE;

                string status;
                // && binds tighter than ||, so this fails when block 0 has status F or the other
                // block's status is F.
                if (flres[0].Contains('=') && flres[0].Split('=')[1] == "F" || dpres[0].Split('=')[1] == "F")
                {
                    status = $"Failed - FLTS ({flres.Length - 5 + dpres.Length - 5}){NEW_LINE}";
                    for (int i = 5; i < flres.Length && faultCount-- > 0; i++)
                        status += " " + flres[i].Split('=')[1] + " " + GetFaultDescription(flres[i].Split('=')[1]) + NEW_LINE;
                    for (int i = 5; i < dpres.Length && faultCount-- > 0; i++)
                        status += " " + dpres[i].Split('=')[1] + " " + GetFaultDescription(dpres[i].Split('=')[1]) + NEW_LINE;
                }
                else
                    status = "Passed";

                printResult += "Test Status:" + status + NEW_LINE;

                if (txtAction.Text == "BOTH" || txtAction.Text == "FLASH")
                {
                    printResult += "Flash Status: NOT TEST" + NEW_LINE;
                }
            }

            return printResult;
        }
        catch (Exception ex)
        {
            LogMessage(serverApp, txtSendHost.Text, "ERROR", currentState, $"Error in FormatPrintResult ({result}): {ex}");
            return "ERROR";
        }
    }

    /// <summary>
    /// The state machine for every incoming message. Calls from other threads are re-invoked on the
    /// UI thread. Each message type updates currentState, answers ETEST and GATS through SendData,
    /// and either re-arms the timeout or leaves it stopped.
    /// </summary>
    private void ProcessData(string clientName, string inData)
    {
        if (InvokeRequired)
        {
            Invoke(_tsProcessData, [clientName, inData]);
        }
        else
        {
            // bool.Parse accepts only true or false, in any letter case; any other value throws
            // out of this method, since it runs before the try.
            var isStateServer = bool.Parse(GetSetting("IsStateServer"));

            var gatsHost = GATSAddress.ToString();
            var etestHost = ETestAddress.ToString();

            // Malformed messages are logged even on a non-state server, because this check comes
            // before the IsStateServer test.
            string[] parms = inData.Split(DELIM, StringSplitOptions.None);
            if (parms.Length < 4)
            {
                LogMessage(clientName, serverApp, "ERROR", currentState, $"=> Invalid data format: {inData}");
                return;
            }

            if (!isStateServer)
                return;

            var msgType = parms[2].ToUpper();
            var incomingData = parms[3];

            // Every well-formed message stops the timeout. Each branch then re-arms it through
            // SetTimer, resumes it with Start, or leaves it stopped, as QSTATUS and STATUS in
            // READY do.
            timeoutTimer?.Stop();
            try
            {
                switch (msgType)
                {
                    // The build data is checked, but incomplete data is only logged: GATS is still
                    // told WAIT, and ETEST still receives the data.
                    case "PREDATA":
                    case "PREDP":
                        SetCurrentState(msgType);
                        if (!ValidateBuildData(incomingData))
                        {
                            LogMessage(flashApp, serverApp, "ERROR", "INCOMPLETE DATA", "Build data is incomplete!");
                        }

                        SendData(gatsHost, flashPort, "WAIT", "");
                        SendData(etestHost, eTestPort, msgType, incomingData);
                        SetTimer("PreTimeout");
                        break;

                    // Only records the state and arms FlashTimeout; it sends nothing.
                    case "FLASH":
                        SetCurrentState(msgType);
                        SetTimer("FlashTimeout");
                        break;

                    // After a flash result, GATS is told WAIT. ETEST is sent POST when the action
                    // is FLASH (or POST), and TEST otherwise. The flash result becomes the first
                    // print block.
                    case "FRESULT":
                        SendData(gatsHost, flashPort, "WAIT", "");
                        if (txtAction.Text == "FLASH" || txtAction.Text == "POST")
                        {
                            SendData(etestHost, eTestPort, "POST", incomingData);
                            SetCurrentState("POST");
                            SetTimer("PostTimeout");
                        }
                        else
                        {
                            SendData(etestHost, eTestPort, "TEST", incomingData);
                            SetCurrentState("TEST");
                            SetTimer("TestTimeout");
                        }
                        printResult += incomingData + PRINT_DELIM[0];
                        break;

                    // How a result is stored depends on the state. In POST it is merged, in TEST
                    // it is collected, in READY it is ignored, and in any other state it replaces
                    // lastResult and restarts printResult.
                    case "RESULTSDATA":
                        switch (currentState)
                        {
                            case "READY":
                                break;
                            case "POST":
                                // combinedTests merges the last result collected in TEST (or
                                // lastResult when none was collected) with the new one, while
                                // lastResult keeps merging everything that arrives in POST.
                                combinedTests = MergeResults(winresResult!.Count > 0 ? winresResult[winresResult.Count - 1] : lastResult, incomingData);
                                lastResult = MergeResults(lastResult, incomingData);
                                break;
                            case "TEST":
                                winresResult!.Add(incomingData);
                                lastResult = incomingData;
                                break;
                            default: // FLASH
                                lastResult = incomingData;
                                printResult = incomingData + PRINT_DELIM[0];
                                break;
                        }
                        SetTimer("ResultsDataTimeout"); // Wait for more RESULTSDATA or END messages
                        break;

                    // Any STATUS other than TESTING ends the current step; TESTING only restarts
                    // the timer.
                    case "STATUS":
                        if (incomingData.ToUpper() != "TESTING")
                        {
                            switch (currentState)
                            {
                                case "READY":
                                    break;

                                case "TEST":
                                    switch (incomingData.ToUpper())
                                    {
                                        // Sends TEST again with empty data, which SendData logs as
                                        // NOACTION.
                                        case "RETEST":
                                            SetCurrentState("TEST");
                                            SendData(etestHost, eTestPort, "TEST", "");
                                            SetTimer("TestTimeout");
                                            break;

                                        // Each of these outcomes ends testing, so ETEST is asked
                                        // for POST.
                                        case "RELEASE":
                                        case "PASS":
                                        case "FAIL":
                                        case "ABORT":
                                            SetCurrentState("POST");
                                            SendData(etestHost, eTestPort, "POST", "");
                                            SetTimer("PostTimeout");
                                            break;

                                        // An unexpected status is logged and the timeout resumes,
                                        // so the TEST step keeps waiting.
                                        default:
                                            LogMessage(serverApp, "*****", "ERROR", currentState, "Invalid message type (" + incomingData + ") for this state (" + currentState + ")");
                                            timeoutTimer?.Start();
                                            break;
                                    }
                                    break;

                                // Completes the cycle: combinedTests goes to GATS as ERESULT, the
                                // ticket is built from the print blocks plus lastResult, and the
                                // state returns to READY. EResultTimeout is still armed in READY,
                                // where OnTimedEvent ignores it. lastResult and winresResult are
                                // not cleared here.
                                case "POST":
                                    SendData(gatsHost, flashPort, "ERESULT", combinedTests);
                                    SetTimer("EResultTimeout");
                                    printResult += lastResult;
                                    var resultPrint = FormatPrintResult(printResult);
                                    LogMessage(serverApp, "*****", "LOG", "PRINTRESULT", resultPrint);
                                    LogMessage(serverApp, "*****", "READY", "READY", "TEST COMPLETED!" + NEW_LINE + "================================================================" + NEW_LINE);
                                    SetCurrentState("READY");
                                    combinedTests = "";
                                    printResult = "";
                                    break;

                                // Covers FLASH, PREDATA, PREDP, QSTATUS and any other state.
                                // lastResult is sent to GATS and winresResult is reset. PASS moves
                                // on to FLASH (for BOTH or FLASH) or TEST (for ETEST); any other
                                // status sends POST.
                                default: // FLASH
                                    SendData(gatsHost, flashPort, "ERESULT", lastResult);
                                    SetTimer("EResultTimeout");

                                    winresResult = [];
                                    if (incomingData.ToUpper() == "PASS")
                                    {
                                        var nextTest = "";
                                        var nextTimeout = "";
                                        switch (txtAction.Text)
                                        {
                                            case "BOTH":
                                            case "FLASH":
                                                nextTest = "FLASH";
                                                nextTimeout = "FlashTimeout";
                                                break;

                                            case "ETEST":
                                                nextTest = "TEST";
                                                nextTimeout = "TestTimeout";
                                                break;

                                            default:
                                                LogMessage(serverApp, "*****", "ERROR", currentState, "Invalid message type (" + txtAction.Text + ") for this state (" + currentState + ")");
                                                break;
                                        }

                                        // An unexpected action leaves nextTest empty, so no step
                                        // is started and the EResultTimeout set above stays in
                                        // force.
                                        if (nextTest.Length > 0)
                                        {
                                            SendData(etestHost, eTestPort, nextTest, "");
                                            SetTimer(nextTimeout);
                                            SetCurrentState(nextTest);
                                        }
                                    }
                                    else
                                    {
                                        // No new timeout is armed here, so the EResultTimeout set
                                        // above expires in POST and is handled as a POST timeout.
                                        SendData(etestHost, eTestPort, "POST", "");
                                        SetCurrentState("POST");
                                    }
                                    break;
                            }
                        }
                        else
                            timeoutTimer?.Start(); // Still testing: wait again for the step to finish
                        break;

                    // Replies with the text of the selected action in lbActions and enters
                    // QSTATUS, with the timeout left stopped.
                    case "QSTATUS":
                        SendData(gatsHost, flashPort, "STATUS", lbActions.Text);
                        SetCurrentState(msgType);
                        break;

                    // An unknown type is logged and the timeout resumes, so the current step keeps
                    // waiting.
                    default:
                        LogMessage(clientName, serverApp, "ERROR", currentState, "=> ERROR: Invalid Message Type " + msgType);
                        timeoutTimer?.Start();
                        break;
                }
            }
            catch (Exception ex)
            {
                LogMessage(serverApp, txtSendHost.Text, "ERROR", currentState, "Error in ProcessData: " + ex);
            }
        }
    }
}
