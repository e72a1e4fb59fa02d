namespace TCPHandshakeServer;

partial class MainForm
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
        panMain = new System.Windows.Forms.Panel();
        dgvLogs = new System.Windows.Forms.DataGridView();
        colTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
        colFrom = new System.Windows.Forms.DataGridViewTextBoxColumn();
        colDest = new System.Windows.Forms.DataGridViewTextBoxColumn();
        colMsgType = new System.Windows.Forms.DataGridViewTextBoxColumn();
        colState = new System.Windows.Forms.DataGridViewTextBoxColumn();
        colMessage = new System.Windows.Forms.DataGridViewTextBoxColumn();
        cmsGridView = new System.Windows.Forms.ContextMenuStrip(components);
        tsmClear = new System.Windows.Forms.ToolStripMenuItem();
        gbSendData = new System.Windows.Forms.GroupBox();
        panSendData = new System.Windows.Forms.Panel();
        txtMsgType = new System.Windows.Forms.TextBox();
        lblMsgType = new System.Windows.Forms.Label();
        btnSendData = new System.Windows.Forms.Button();
        txtSendData = new System.Windows.Forms.TextBox();
        lblSendData = new System.Windows.Forms.Label();
        txtSendPort = new System.Windows.Forms.TextBox();
        lblSendPort = new System.Windows.Forms.Label();
        txtSendHost = new System.Windows.Forms.TextBox();
        lblSendHost = new System.Windows.Forms.Label();
        tblButtons = new System.Windows.Forms.TableLayoutPanel();
        gbActionList = new System.Windows.Forms.GroupBox();
        lbActions = new System.Windows.Forms.ListBox();
        btnBoth = new System.Windows.Forms.Button();
        btnETest = new System.Windows.Forms.Button();
        btnFlash = new System.Windows.Forms.Button();
        gbStatus = new System.Windows.Forms.GroupBox();
        tlpStatus = new System.Windows.Forms.TableLayoutPanel();
        txtETESTHost = new System.Windows.Forms.TextBox();
        txtGATSHost = new System.Windows.Forms.TextBox();
        lblGATSHost = new System.Windows.Forms.Label();
        lblETESTHost = new System.Windows.Forms.Label();
        lblFiller = new System.Windows.Forms.Label();
        panHeaders = new System.Windows.Forms.Panel();
        btnConnect = new System.Windows.Forms.Button();
        txtState = new System.Windows.Forms.TextBox();
        lblState = new System.Windows.Forms.Label();
        txtAction = new System.Windows.Forms.TextBox();
        txtPort = new System.Windows.Forms.TextBox();
        txtHost = new System.Windows.Forms.TextBox();
        lblAction = new System.Windows.Forms.Label();
        lblPort = new System.Windows.Forms.Label();
        lblHost = new System.Windows.Forms.Label();
        cmsView = new System.Windows.Forms.ContextMenuStrip(components);
        tsmStatus = new System.Windows.Forms.ToolStripMenuItem();
        tsmButtons = new System.Windows.Forms.ToolStripMenuItem();
        tsmSendData = new System.Windows.Forms.ToolStripMenuItem();
        tsmDebugView = new System.Windows.Forms.ToolStripMenuItem();
        editUserConfigToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        panMain.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)dgvLogs).BeginInit();
        cmsGridView.SuspendLayout();
        gbSendData.SuspendLayout();
        panSendData.SuspendLayout();
        tblButtons.SuspendLayout();
        gbActionList.SuspendLayout();
        gbStatus.SuspendLayout();
        tlpStatus.SuspendLayout();
        panHeaders.SuspendLayout();
        cmsView.SuspendLayout();
        SuspendLayout();
        // 
        // panMain
        // 
        panMain.AutoScroll = true;
        panMain.Controls.Add(dgvLogs);
        panMain.Controls.Add(gbSendData);
        panMain.Controls.Add(tblButtons);
        panMain.Controls.Add(gbStatus);
        panMain.Controls.Add(panHeaders);
        panMain.Dock = System.Windows.Forms.DockStyle.Fill;
        panMain.Location = new System.Drawing.Point(0, 0);
        panMain.Name = "panMain";
        panMain.Size = new System.Drawing.Size(1277, 710);
        panMain.TabIndex = 0;
        // 
        // dgvLogs
        // 
        dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(224, 224, 224);
        dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.LightGoldenrodYellow;
        dataGridViewCellStyle1.SelectionForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
        dgvLogs.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
        dgvLogs.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        dgvLogs.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { colTime, colFrom, colDest, colMsgType, colState, colMessage });
        dgvLogs.ContextMenuStrip = cmsGridView;
        dgvLogs.Dock = System.Windows.Forms.DockStyle.Fill;
        dgvLogs.Location = new System.Drawing.Point(0, 354);
        dgvLogs.Name = "dgvLogs";
        dgvLogs.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
        dgvLogs.Size = new System.Drawing.Size(1277, 356);
        dgvLogs.TabIndex = 23;
        // 
        // colTime
        // 
        colTime.HeaderText = "Time";
        colTime.MinimumWidth = 150;
        colTime.Name = "colTime";
        colTime.Width = 150;
        // 
        // colFrom
        // 
        colFrom.HeaderText = "Source";
        colFrom.MinimumWidth = 120;
        colFrom.Name = "colFrom";
        colFrom.Width = 120;
        // 
        // colDest
        // 
        colDest.HeaderText = "Destination";
        colDest.MinimumWidth = 120;
        colDest.Name = "colDest";
        colDest.Width = 120;
        // 
        // colMsgType
        // 
        colMsgType.HeaderText = "Message Type";
        colMsgType.MinimumWidth = 110;
        colMsgType.Name = "colMsgType";
        colMsgType.Width = 110;
        // 
        // colState
        // 
        colState.HeaderText = "State";
        colState.Name = "colState";
        // 
        // colMessage
        // 
        colMessage.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
        colMessage.HeaderText = "Message";
        colMessage.MinimumWidth = 100;
        colMessage.Name = "colMessage";
        // 
        // cmsGridView
        // 
        cmsGridView.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { tsmClear });
        cmsGridView.Name = "cmsGridView";
        cmsGridView.Size = new System.Drawing.Size(102, 26);
        // 
        // tsmClear
        // 
        tsmClear.Name = "tsmClear";
        tsmClear.Size = new System.Drawing.Size(101, 22);
        tsmClear.Text = "Clear";
        // 
        // gbSendData
        // 
        gbSendData.Controls.Add(panSendData);
        gbSendData.Dock = System.Windows.Forms.DockStyle.Top;
        gbSendData.Location = new System.Drawing.Point(0, 221);
        gbSendData.Name = "gbSendData";
        gbSendData.Size = new System.Drawing.Size(1277, 133);
        gbSendData.TabIndex = 18;
        gbSendData.TabStop = false;
        gbSendData.Text = "Send Data";
        // 
        // panSendData
        // 
        panSendData.AutoScroll = true;
        panSendData.Controls.Add(txtMsgType);
        panSendData.Controls.Add(lblMsgType);
        panSendData.Controls.Add(btnSendData);
        panSendData.Controls.Add(txtSendData);
        panSendData.Controls.Add(lblSendData);
        panSendData.Controls.Add(txtSendPort);
        panSendData.Controls.Add(lblSendPort);
        panSendData.Controls.Add(txtSendHost);
        panSendData.Controls.Add(lblSendHost);
        panSendData.Dock = System.Windows.Forms.DockStyle.Fill;
        panSendData.Location = new System.Drawing.Point(3, 16);
        panSendData.Name = "panSendData";
        panSendData.Size = new System.Drawing.Size(1271, 114);
        panSendData.TabIndex = 11;
        // 
        // txtMsgType
        // 
        txtMsgType.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        txtMsgType.Location = new System.Drawing.Point(413, 13);
        txtMsgType.Name = "txtMsgType";
        txtMsgType.Size = new System.Drawing.Size(75, 21);
        txtMsgType.TabIndex = 19;
        // 
        // lblMsgType
        // 
        lblMsgType.AutoSize = true;
        lblMsgType.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        lblMsgType.Location = new System.Drawing.Point(321, 16);
        lblMsgType.Name = "lblMsgType";
        lblMsgType.Size = new System.Drawing.Size(90, 15);
        lblMsgType.TabIndex = 18;
        lblMsgType.Text = "Message Type:";
        // 
        // btnSendData
        // 
        btnSendData.Location = new System.Drawing.Point(507, 80);
        btnSendData.Name = "btnSendData";
        btnSendData.Size = new System.Drawing.Size(75, 23);
        btnSendData.TabIndex = 17;
        btnSendData.Text = "&Send";
        btnSendData.UseVisualStyleBackColor = true;
        // 
        // txtSendData
        // 
        txtSendData.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        txtSendData.Location = new System.Drawing.Point(44, 51);
        txtSendData.Multiline = true;
        txtSendData.Name = "txtSendData";
        txtSendData.Size = new System.Drawing.Size(444, 52);
        txtSendData.TabIndex = 16;
        // 
        // lblSendData
        // 
        lblSendData.AutoSize = true;
        lblSendData.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        lblSendData.Location = new System.Drawing.Point(3, 48);
        lblSendData.Name = "lblSendData";
        lblSendData.Size = new System.Drawing.Size(36, 15);
        lblSendData.TabIndex = 15;
        lblSendData.Text = "Data:";
        // 
        // txtSendPort
        // 
        txtSendPort.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        txtSendPort.Location = new System.Drawing.Point(231, 13);
        txtSendPort.Name = "txtSendPort";
        txtSendPort.Size = new System.Drawing.Size(75, 21);
        txtSendPort.TabIndex = 14;
        // 
        // lblSendPort
        // 
        lblSendPort.AutoSize = true;
        lblSendPort.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        lblSendPort.Location = new System.Drawing.Point(193, 16);
        lblSendPort.Name = "lblSendPort";
        lblSendPort.Size = new System.Drawing.Size(32, 15);
        lblSendPort.TabIndex = 13;
        lblSendPort.Text = "Port:";
        // 
        // txtSendHost
        // 
        txtSendHost.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        txtSendHost.Location = new System.Drawing.Point(44, 13);
        txtSendHost.Name = "txtSendHost";
        txtSendHost.Size = new System.Drawing.Size(135, 21);
        txtSendHost.TabIndex = 12;
        // 
        // lblSendHost
        // 
        lblSendHost.AutoSize = true;
        lblSendHost.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        lblSendHost.Location = new System.Drawing.Point(3, 16);
        lblSendHost.Name = "lblSendHost";
        lblSendHost.Size = new System.Drawing.Size(35, 15);
        lblSendHost.TabIndex = 11;
        lblSendHost.Text = "Host:";
        // 
        // tblButtons
        // 
        tblButtons.ColumnCount = 4;
        tblButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
        tblButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
        tblButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
        tblButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 104F));
        tblButtons.Controls.Add(gbActionList, 3, 0);
        tblButtons.Controls.Add(btnBoth, 0, 0);
        tblButtons.Controls.Add(btnETest, 0, 0);
        tblButtons.Controls.Add(btnFlash, 1, 0);
        tblButtons.Dock = System.Windows.Forms.DockStyle.Top;
        tblButtons.Location = new System.Drawing.Point(0, 103);
        tblButtons.Name = "tblButtons";
        tblButtons.RowCount = 1;
        tblButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
        tblButtons.Size = new System.Drawing.Size(1277, 118);
        tblButtons.TabIndex = 22;
        // 
        // gbActionList
        // 
        gbActionList.Controls.Add(lbActions);
        gbActionList.Dock = System.Windows.Forms.DockStyle.Fill;
        gbActionList.Location = new System.Drawing.Point(1176, 3);
        gbActionList.Name = "gbActionList";
        gbActionList.Size = new System.Drawing.Size(98, 112);
        gbActionList.TabIndex = 6;
        gbActionList.TabStop = false;
        gbActionList.Text = "Action List";
        // 
        // lbActions
        // 
        lbActions.Dock = System.Windows.Forms.DockStyle.Fill;
        lbActions.FormattingEnabled = true;
        lbActions.Location = new System.Drawing.Point(3, 16);
        lbActions.Name = "lbActions";
        lbActions.Size = new System.Drawing.Size(92, 93);
        lbActions.TabIndex = 0;
        // 
        // btnBoth
        // 
        btnBoth.Dock = System.Windows.Forms.DockStyle.Fill;
        btnBoth.Font = new System.Drawing.Font("Microsoft Sans Serif", 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
        btnBoth.Location = new System.Drawing.Point(394, 3);
        btnBoth.Name = "btnBoth";
        btnBoth.Size = new System.Drawing.Size(385, 112);
        btnBoth.TabIndex = 5;
        btnBoth.Text = "Both";
        btnBoth.UseVisualStyleBackColor = true;
        // 
        // btnETest
        // 
        btnETest.Dock = System.Windows.Forms.DockStyle.Fill;
        btnETest.Font = new System.Drawing.Font("Microsoft Sans Serif", 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
        btnETest.Location = new System.Drawing.Point(3, 3);
        btnETest.Name = "btnETest";
        btnETest.Size = new System.Drawing.Size(385, 112);
        btnETest.TabIndex = 3;
        btnETest.Text = "ETest";
        btnETest.UseVisualStyleBackColor = true;
        // 
        // btnFlash
        // 
        btnFlash.Dock = System.Windows.Forms.DockStyle.Fill;
        btnFlash.Font = new System.Drawing.Font("Microsoft Sans Serif", 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
        btnFlash.Location = new System.Drawing.Point(785, 3);
        btnFlash.Name = "btnFlash";
        btnFlash.Size = new System.Drawing.Size(385, 112);
        btnFlash.TabIndex = 4;
        btnFlash.Text = "Flash";
        btnFlash.UseVisualStyleBackColor = true;
        // 
        // gbStatus
        // 
        gbStatus.Controls.Add(tlpStatus);
        gbStatus.Dock = System.Windows.Forms.DockStyle.Top;
        gbStatus.Location = new System.Drawing.Point(0, 43);
        gbStatus.Name = "gbStatus";
        gbStatus.Size = new System.Drawing.Size(1277, 60);
        gbStatus.TabIndex = 19;
        gbStatus.TabStop = false;
        gbStatus.Text = "Status";
        // 
        // tlpStatus
        // 
        tlpStatus.AutoScroll = true;
        tlpStatus.ColumnCount = 5;
        tlpStatus.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tlpStatus.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tlpStatus.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tlpStatus.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tlpStatus.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tlpStatus.Controls.Add(txtETESTHost, 4, 0);
        tlpStatus.Controls.Add(txtGATSHost, 1, 0);
        tlpStatus.Controls.Add(lblGATSHost, 0, 0);
        tlpStatus.Controls.Add(lblETESTHost, 3, 0);
        tlpStatus.Controls.Add(lblFiller, 2, 0);
        tlpStatus.Dock = System.Windows.Forms.DockStyle.Fill;
        tlpStatus.Location = new System.Drawing.Point(3, 16);
        tlpStatus.Name = "tlpStatus";
        tlpStatus.RowCount = 1;
        tlpStatus.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
        tlpStatus.Size = new System.Drawing.Size(1271, 41);
        tlpStatus.TabIndex = 11;
        // 
        // txtETESTHost
        // 
        txtETESTHost.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        txtETESTHost.Location = new System.Drawing.Point(387, 3);
        txtETESTHost.Name = "txtETESTHost";
        txtETESTHost.ReadOnly = true;
        txtETESTHost.Size = new System.Drawing.Size(135, 21);
        txtETESTHost.TabIndex = 10;
        // 
        // txtGATSHost
        // 
        txtGATSHost.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        txtGATSHost.Location = new System.Drawing.Point(78, 3);
        txtGATSHost.Name = "txtGATSHost";
        txtGATSHost.ReadOnly = true;
        txtGATSHost.Size = new System.Drawing.Size(135, 21);
        txtGATSHost.TabIndex = 8;
        // 
        // lblGATSHost
        // 
        lblGATSHost.AutoSize = true;
        lblGATSHost.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        lblGATSHost.Location = new System.Drawing.Point(3, 0);
        lblGATSHost.Name = "lblGATSHost";
        lblGATSHost.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
        lblGATSHost.Size = new System.Drawing.Size(69, 20);
        lblGATSHost.TabIndex = 11;
        lblGATSHost.Text = "GATS Host:";
        // 
        // lblETESTHost
        // 
        lblETESTHost.AutoSize = true;
        lblETESTHost.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        lblETESTHost.Location = new System.Drawing.Point(305, 0);
        lblETESTHost.Name = "lblETESTHost";
        lblETESTHost.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
        lblETESTHost.Size = new System.Drawing.Size(76, 20);
        lblETESTHost.TabIndex = 12;
        lblETESTHost.Text = "ETEST Host:";
        // 
        // lblFiller
        // 
        lblFiller.Location = new System.Drawing.Point(219, 0);
        lblFiller.Name = "lblFiller";
        lblFiller.Size = new System.Drawing.Size(80, 23);
        lblFiller.TabIndex = 13;
        // 
        // panHeaders
        // 
        panHeaders.AutoScroll = true;
        panHeaders.Controls.Add(btnConnect);
        panHeaders.Controls.Add(txtState);
        panHeaders.Controls.Add(lblState);
        panHeaders.Controls.Add(txtAction);
        panHeaders.Controls.Add(txtPort);
        panHeaders.Controls.Add(txtHost);
        panHeaders.Controls.Add(lblAction);
        panHeaders.Controls.Add(lblPort);
        panHeaders.Controls.Add(lblHost);
        panHeaders.Dock = System.Windows.Forms.DockStyle.Top;
        panHeaders.Location = new System.Drawing.Point(0, 0);
        panHeaders.Name = "panHeaders";
        panHeaders.Size = new System.Drawing.Size(1277, 43);
        panHeaders.TabIndex = 17;
        // 
        // btnConnect
        // 
        btnConnect.Location = new System.Drawing.Point(388, 6);
        btnConnect.Name = "btnConnect";
        btnConnect.Size = new System.Drawing.Size(75, 23);
        btnConnect.TabIndex = 11;
        btnConnect.Text = "&Connect";
        btnConnect.UseVisualStyleBackColor = true;
        // 
        // txtState
        // 
        txtState.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        txtState.Location = new System.Drawing.Point(920, 6);
        txtState.Name = "txtState";
        txtState.ReadOnly = true;
        txtState.Size = new System.Drawing.Size(135, 21);
        txtState.TabIndex = 7;
        // 
        // lblState
        // 
        lblState.AutoSize = true;
        lblState.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        lblState.Location = new System.Drawing.Point(828, 9);
        lblState.Name = "lblState";
        lblState.Size = new System.Drawing.Size(81, 15);
        lblState.TabIndex = 6;
        lblState.Text = "Current State:";
        // 
        // txtAction
        // 
        txtAction.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        txtAction.Location = new System.Drawing.Point(687, 6);
        txtAction.Name = "txtAction";
        txtAction.ReadOnly = true;
        txtAction.Size = new System.Drawing.Size(135, 21);
        txtAction.TabIndex = 5;
        // 
        // txtPort
        // 
        txtPort.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        txtPort.Location = new System.Drawing.Point(234, 6);
        txtPort.Name = "txtPort";
        txtPort.Size = new System.Drawing.Size(135, 21);
        txtPort.TabIndex = 4;
        // 
        // txtHost
        // 
        txtHost.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        txtHost.Location = new System.Drawing.Point(55, 6);
        txtHost.Name = "txtHost";
        txtHost.Size = new System.Drawing.Size(135, 21);
        txtHost.TabIndex = 3;
        // 
        // lblAction
        // 
        lblAction.AutoSize = true;
        lblAction.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        lblAction.Location = new System.Drawing.Point(595, 9);
        lblAction.Name = "lblAction";
        lblAction.Size = new System.Drawing.Size(86, 15);
        lblAction.TabIndex = 2;
        lblAction.Text = "Current Action:";
        // 
        // lblPort
        // 
        lblPort.AutoSize = true;
        lblPort.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        lblPort.Location = new System.Drawing.Point(196, 9);
        lblPort.Name = "lblPort";
        lblPort.Size = new System.Drawing.Size(32, 15);
        lblPort.TabIndex = 1;
        lblPort.Text = "Port:";
        // 
        // lblHost
        // 
        lblHost.AutoSize = true;
        lblHost.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        lblHost.Location = new System.Drawing.Point(14, 9);
        lblHost.Name = "lblHost";
        lblHost.Size = new System.Drawing.Size(35, 15);
        lblHost.TabIndex = 0;
        lblHost.Text = "Host:";
        // 
        // cmsView
        // 
        cmsView.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { tsmStatus, tsmButtons, tsmSendData, tsmDebugView, editUserConfigToolStripMenuItem });
        cmsView.Name = "cmsView";
        cmsView.Size = new System.Drawing.Size(160, 114);
        // 
        // tsmStatus
        // 
        tsmStatus.Checked = true;
        tsmStatus.CheckState = System.Windows.Forms.CheckState.Checked;
        tsmStatus.Name = "tsmStatus";
        tsmStatus.Size = new System.Drawing.Size(159, 22);
        tsmStatus.Text = "Status";
        // 
        // tsmButtons
        // 
        tsmButtons.Checked = true;
        tsmButtons.CheckState = System.Windows.Forms.CheckState.Checked;
        tsmButtons.Name = "tsmButtons";
        tsmButtons.Size = new System.Drawing.Size(159, 22);
        tsmButtons.Text = "Buttons";
        // 
        // tsmSendData
        // 
        tsmSendData.Checked = true;
        tsmSendData.CheckState = System.Windows.Forms.CheckState.Checked;
        tsmSendData.Name = "tsmSendData";
        tsmSendData.Size = new System.Drawing.Size(159, 22);
        tsmSendData.Text = "Send Data";
        // 
        // tsmDebugView
        // 
        tsmDebugView.Checked = true;
        tsmDebugView.CheckState = System.Windows.Forms.CheckState.Checked;
        tsmDebugView.Name = "tsmDebugView";
        tsmDebugView.Size = new System.Drawing.Size(159, 22);
        tsmDebugView.Text = "Debug View";
        // 
        // editUserConfigToolStripMenuItem
        // 
        editUserConfigToolStripMenuItem.Name = "editUserConfigToolStripMenuItem";
        editUserConfigToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
        editUserConfigToolStripMenuItem.Text = "Edit User Config";
        editUserConfigToolStripMenuItem.Click += EditUserConfigToolStripMenuItem_Click;
        // 
        // MainForm
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        AutoScroll = true;
        ClientSize = new System.Drawing.Size(1277, 710);
        ContextMenuStrip = cmsView;
        Controls.Add(panMain);
        Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
        KeyPreview = true;
        Name = "MainForm";
        Text = "TCP Handshake Server";
        panMain.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)dgvLogs).EndInit();
        cmsGridView.ResumeLayout(false);
        gbSendData.ResumeLayout(false);
        panSendData.ResumeLayout(false);
        panSendData.PerformLayout();
        tblButtons.ResumeLayout(false);
        gbActionList.ResumeLayout(false);
        gbStatus.ResumeLayout(false);
        tlpStatus.ResumeLayout(false);
        tlpStatus.PerformLayout();
        panHeaders.ResumeLayout(false);
        panHeaders.PerformLayout();
        cmsView.ResumeLayout(false);
        ResumeLayout(false);
    }
    #endregion

    private System.Windows.Forms.Panel panMain;
    private System.Windows.Forms.ContextMenuStrip cmsView;
    private System.Windows.Forms.ToolStripMenuItem tsmStatus;
    private System.Windows.Forms.ToolStripMenuItem tsmButtons;
    private System.Windows.Forms.ToolStripMenuItem tsmSendData;
    private System.Windows.Forms.ToolStripMenuItem tsmDebugView;
    private System.Windows.Forms.ContextMenuStrip cmsGridView;
    private System.Windows.Forms.ToolStripMenuItem tsmClear;
    private System.Windows.Forms.GroupBox gbSendData;
    private System.Windows.Forms.GroupBox gbStatus;
    private System.Windows.Forms.TableLayoutPanel tlpStatus;
    private System.Windows.Forms.TextBox txtETESTHost;
    private System.Windows.Forms.TextBox txtGATSHost;
    private System.Windows.Forms.Label lblGATSHost;
    private System.Windows.Forms.Label lblETESTHost;
    private System.Windows.Forms.Label lblFiller;
    private System.Windows.Forms.Panel panHeaders;
    private System.Windows.Forms.Button btnConnect;
    private System.Windows.Forms.TextBox txtState;
    private System.Windows.Forms.Label lblState;
    private System.Windows.Forms.TextBox txtAction;
    private System.Windows.Forms.TextBox txtPort;
    private System.Windows.Forms.TextBox txtHost;
    private System.Windows.Forms.Label lblAction;
    private System.Windows.Forms.Label lblPort;
    private System.Windows.Forms.Label lblHost;
    private System.Windows.Forms.Panel panSendData;
    private System.Windows.Forms.Button btnSendData;
    private System.Windows.Forms.TextBox txtSendData;
    private System.Windows.Forms.Label lblSendData;
    private System.Windows.Forms.TextBox txtSendPort;
    private System.Windows.Forms.Label lblSendPort;
    private System.Windows.Forms.TextBox txtSendHost;
    private System.Windows.Forms.Label lblSendHost;
    private System.Windows.Forms.DataGridView dgvLogs;
    private System.Windows.Forms.TableLayoutPanel tblButtons;
    private System.Windows.Forms.GroupBox gbActionList;
    private System.Windows.Forms.ListBox lbActions;
    private System.Windows.Forms.Button btnBoth;
    private System.Windows.Forms.Button btnETest;
    private System.Windows.Forms.Button btnFlash;
    private System.Windows.Forms.TextBox txtMsgType;
    private System.Windows.Forms.Label lblMsgType;
    private System.Windows.Forms.DataGridViewTextBoxColumn colTime;
    private System.Windows.Forms.DataGridViewTextBoxColumn colFrom;
    private System.Windows.Forms.DataGridViewTextBoxColumn colDest;
    private System.Windows.Forms.DataGridViewTextBoxColumn colMsgType;
    private System.Windows.Forms.DataGridViewTextBoxColumn colState;
    private System.Windows.Forms.DataGridViewTextBoxColumn colMessage;
    private System.Windows.Forms.ToolStripMenuItem editUserConfigToolStripMenuItem;
}
