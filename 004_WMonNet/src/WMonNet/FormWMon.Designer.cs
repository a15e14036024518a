namespace WMonNet
{
    partial class FormWMon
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
            if (disposing && (components != null))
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormWMon));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.setupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.serialPortToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tcpIpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveDescriptorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setupToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.uploadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.downloadToBoardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.updateSoftwareToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.findMachinesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.getPaameterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.getVarToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.graphToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.terminalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.varToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.parameterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.iOToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dINToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dOUTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.analogINToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.analogOUTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.commandsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.commandScriptToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.graphToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.configureGraphToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.infoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cOMxToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openParameterFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.saveParameterFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.dockPanel1 = new WeifenLuo.WinFormsUI.Docking.DockPanel();
            this.vsToolStripExtender1 = new WeifenLuo.WinFormsUI.Docking.VisualStudioToolStripExtender(this.components);
            this.vS2015LightTheme1 = new WeifenLuo.WinFormsUI.Docking.VS2015LightTheme();
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel4 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripComboBoxBoard = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripTerminal = new System.Windows.Forms.ToolStrip();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonStop = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonRun = new System.Windows.Forms.ToolStripButton();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.cbSerialPort = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripComboBoxBaud = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripLabel3 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripComboBoxParity = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripLabelUnit = new System.Windows.Forms.ToolStripLabel();
            this.toolStripUnit = new System.Windows.Forms.ToolStripNumericUpDown();
            this.toolStripButtonConnect = new System.Windows.Forms.ToolStripButton();
            this.vS2015BlueTheme1 = new WeifenLuo.WinFormsUI.Docking.VS2015BlueTheme();
            this.vS2015DarkTheme1 = new WeifenLuo.WinFormsUI.Docking.VS2015DarkTheme();
            this.openLuaFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.menuStrip1.SuspendLayout();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            this.toolStripTerminal.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            resources.ApplyResources(this.menuStrip1, "menuStrip1");
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.setupToolStripMenuItem,
            this.fileToolStripMenuItem,
            this.setupToolStripMenuItem1,
            this.viewToolStripMenuItem,
            this.graphToolStripMenuItem,
            this.infoToolStripMenuItem});
            this.menuStrip1.Name = "menuStrip1";
            // 
            // setupToolStripMenuItem
            // 
            this.setupToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.serialPortToolStripMenuItem,
            this.tcpIpToolStripMenuItem});
            this.setupToolStripMenuItem.Name = "setupToolStripMenuItem";
            resources.ApplyResources(this.setupToolStripMenuItem, "setupToolStripMenuItem");
            this.setupToolStripMenuItem.DropDownOpening += new System.EventHandler(this.setupToolStripMenuItem_DropDownOpening);
            // 
            // serialPortToolStripMenuItem
            // 
            this.serialPortToolStripMenuItem.Image = global::WMonNet.Properties.Resources.serial;
            this.serialPortToolStripMenuItem.Name = "serialPortToolStripMenuItem";
            resources.ApplyResources(this.serialPortToolStripMenuItem, "serialPortToolStripMenuItem");
            // 
            // tcpIpToolStripMenuItem
            // 
            this.tcpIpToolStripMenuItem.Name = "tcpIpToolStripMenuItem";
            resources.ApplyResources(this.tcpIpToolStripMenuItem, "tcpIpToolStripMenuItem");
            this.tcpIpToolStripMenuItem.Click += new System.EventHandler(this.tcpIpToolStripMenuItem_Click);
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveDescriptorToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            resources.ApplyResources(this.fileToolStripMenuItem, "fileToolStripMenuItem");
            this.fileToolStripMenuItem.DropDownOpening += new System.EventHandler(this.fileToolStripMenuItem_DropDownOpening);
            // 
            // saveDescriptorToolStripMenuItem
            // 
            resources.ApplyResources(this.saveDescriptorToolStripMenuItem, "saveDescriptorToolStripMenuItem");
            this.saveDescriptorToolStripMenuItem.Name = "saveDescriptorToolStripMenuItem";
            this.saveDescriptorToolStripMenuItem.Click += new System.EventHandler(this.saveDescriptorToolStripMenuItem_Click);
            // 
            // setupToolStripMenuItem1
            // 
            this.setupToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.uploadToolStripMenuItem,
            this.downloadToBoardToolStripMenuItem,
            this.toolStripSeparator1,
            this.updateSoftwareToolStripMenuItem,
            this.showLogToolStripMenuItem,
            this.findMachinesToolStripMenuItem});
            this.setupToolStripMenuItem1.Name = "setupToolStripMenuItem1";
            resources.ApplyResources(this.setupToolStripMenuItem1, "setupToolStripMenuItem1");
            // 
            // uploadToolStripMenuItem
            // 
            this.uploadToolStripMenuItem.Image = global::WMonNet.Properties.Resources.download;
            this.uploadToolStripMenuItem.Name = "uploadToolStripMenuItem";
            resources.ApplyResources(this.uploadToolStripMenuItem, "uploadToolStripMenuItem");
            this.uploadToolStripMenuItem.Click += new System.EventHandler(this.uploadToolStripMenuItem_Click);
            // 
            // downloadToBoardToolStripMenuItem
            // 
            resources.ApplyResources(this.downloadToBoardToolStripMenuItem, "downloadToBoardToolStripMenuItem");
            this.downloadToBoardToolStripMenuItem.Image = global::WMonNet.Properties.Resources.upload;
            this.downloadToBoardToolStripMenuItem.Name = "downloadToBoardToolStripMenuItem";
            this.downloadToBoardToolStripMenuItem.Click += new System.EventHandler(this.downloadToBoardToolStripMenuItem_Click);
            this.downloadToBoardToolStripMenuItem.Paint += new System.Windows.Forms.PaintEventHandler(this.downloadToBoardToolStripMenuItem_Paint);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // updateSoftwareToolStripMenuItem
            // 
            this.updateSoftwareToolStripMenuItem.Name = "updateSoftwareToolStripMenuItem";
            resources.ApplyResources(this.updateSoftwareToolStripMenuItem, "updateSoftwareToolStripMenuItem");
            this.updateSoftwareToolStripMenuItem.Click += new System.EventHandler(this.updateSoftwareToolStripMenuItem_Click);
            this.updateSoftwareToolStripMenuItem.Paint += new System.Windows.Forms.PaintEventHandler(this.updateSoftwareToolStripMenuItem_Paint);
            // 
            // showLogToolStripMenuItem
            // 
            this.showLogToolStripMenuItem.Name = "showLogToolStripMenuItem";
            resources.ApplyResources(this.showLogToolStripMenuItem, "showLogToolStripMenuItem");
            // 
            // findMachinesToolStripMenuItem
            // 
            this.findMachinesToolStripMenuItem.Name = "findMachinesToolStripMenuItem";
            resources.ApplyResources(this.findMachinesToolStripMenuItem, "findMachinesToolStripMenuItem");
            this.findMachinesToolStripMenuItem.Click += new System.EventHandler(this.toolStripLabelUnit_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.getPaameterToolStripMenuItem,
            this.getVarToolStripMenuItem,
            this.graphToolStripMenuItem1,
            this.terminalToolStripMenuItem,
            this.toolStripMenuItem1,
            this.varToolStripMenuItem,
            this.parameterToolStripMenuItem,
            this.iOToolStripMenuItem,
            this.commandsToolStripMenuItem,
            this.commandScriptToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            resources.ApplyResources(this.viewToolStripMenuItem, "viewToolStripMenuItem");
            this.viewToolStripMenuItem.Paint += new System.Windows.Forms.PaintEventHandler(this.showToolStripMenuItem_Paint);
            // 
            // getPaameterToolStripMenuItem
            // 
            this.getPaameterToolStripMenuItem.Image = global::WMonNet.Properties.Resources.parameters;
            this.getPaameterToolStripMenuItem.Name = "getPaameterToolStripMenuItem";
            resources.ApplyResources(this.getPaameterToolStripMenuItem, "getPaameterToolStripMenuItem");
            this.getPaameterToolStripMenuItem.Click += new System.EventHandler(this.getParameterToolStripMenuItem_Click);
            // 
            // getVarToolStripMenuItem
            // 
            this.getVarToolStripMenuItem.Image = global::WMonNet.Properties.Resources.variables;
            this.getVarToolStripMenuItem.Name = "getVarToolStripMenuItem";
            resources.ApplyResources(this.getVarToolStripMenuItem, "getVarToolStripMenuItem");
            this.getVarToolStripMenuItem.Click += new System.EventHandler(this.getVarToolStripMenuItem_Click);
            // 
            // graphToolStripMenuItem1
            // 
            this.graphToolStripMenuItem1.Image = global::WMonNet.Properties.Resources.chart;
            this.graphToolStripMenuItem1.Name = "graphToolStripMenuItem1";
            resources.ApplyResources(this.graphToolStripMenuItem1, "graphToolStripMenuItem1");
            this.graphToolStripMenuItem1.Click += new System.EventHandler(this.graphToolStripMenuItem1_Click);
            // 
            // terminalToolStripMenuItem
            // 
            this.terminalToolStripMenuItem.Image = global::WMonNet.Properties.Resources.terminal;
            this.terminalToolStripMenuItem.Name = "terminalToolStripMenuItem";
            resources.ApplyResources(this.terminalToolStripMenuItem, "terminalToolStripMenuItem");
            this.terminalToolStripMenuItem.Click += new System.EventHandler(this.terminalToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // varToolStripMenuItem
            // 
            this.varToolStripMenuItem.Name = "varToolStripMenuItem";
            resources.ApplyResources(this.varToolStripMenuItem, "varToolStripMenuItem");
            // 
            // parameterToolStripMenuItem
            // 
            this.parameterToolStripMenuItem.Name = "parameterToolStripMenuItem";
            resources.ApplyResources(this.parameterToolStripMenuItem, "parameterToolStripMenuItem");
            // 
            // iOToolStripMenuItem
            // 
            this.iOToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.dINToolStripMenuItem,
            this.dOUTToolStripMenuItem,
            this.analogINToolStripMenuItem,
            this.analogOUTToolStripMenuItem});
            this.iOToolStripMenuItem.Name = "iOToolStripMenuItem";
            resources.ApplyResources(this.iOToolStripMenuItem, "iOToolStripMenuItem");
            // 
            // dINToolStripMenuItem
            // 
            this.dINToolStripMenuItem.Name = "dINToolStripMenuItem";
            resources.ApplyResources(this.dINToolStripMenuItem, "dINToolStripMenuItem");
            this.dINToolStripMenuItem.Click += new System.EventHandler(this.dINToolStripMenuItem_Click);
            // 
            // dOUTToolStripMenuItem
            // 
            this.dOUTToolStripMenuItem.Name = "dOUTToolStripMenuItem";
            resources.ApplyResources(this.dOUTToolStripMenuItem, "dOUTToolStripMenuItem");
            this.dOUTToolStripMenuItem.Click += new System.EventHandler(this.dOUTToolStripMenuItem_Click);
            // 
            // analogINToolStripMenuItem
            // 
            this.analogINToolStripMenuItem.Name = "analogINToolStripMenuItem";
            resources.ApplyResources(this.analogINToolStripMenuItem, "analogINToolStripMenuItem");
            this.analogINToolStripMenuItem.Click += new System.EventHandler(this.analogINToolStripMenuItem_Click);
            // 
            // analogOUTToolStripMenuItem
            // 
            this.analogOUTToolStripMenuItem.Name = "analogOUTToolStripMenuItem";
            resources.ApplyResources(this.analogOUTToolStripMenuItem, "analogOUTToolStripMenuItem");
            this.analogOUTToolStripMenuItem.Click += new System.EventHandler(this.analogOUTToolStripMenuItem_Click);
            // 
            // commandsToolStripMenuItem
            // 
            this.commandsToolStripMenuItem.Name = "commandsToolStripMenuItem";
            resources.ApplyResources(this.commandsToolStripMenuItem, "commandsToolStripMenuItem");
            this.commandsToolStripMenuItem.Click += new System.EventHandler(this.commandToolStripMenuItem_Click);
            // 
            // commandScriptToolStripMenuItem
            // 
            this.commandScriptToolStripMenuItem.Name = "commandScriptToolStripMenuItem";
            resources.ApplyResources(this.commandScriptToolStripMenuItem, "commandScriptToolStripMenuItem");
            this.commandScriptToolStripMenuItem.Click += new System.EventHandler(this.commandScriptToolStripMenuItem_Click);
            // 
            // graphToolStripMenuItem
            // 
            this.graphToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.configureGraphToolStripMenuItem});
            this.graphToolStripMenuItem.Name = "graphToolStripMenuItem";
            resources.ApplyResources(this.graphToolStripMenuItem, "graphToolStripMenuItem");
            // 
            // configureGraphToolStripMenuItem
            // 
            this.configureGraphToolStripMenuItem.Name = "configureGraphToolStripMenuItem";
            resources.ApplyResources(this.configureGraphToolStripMenuItem, "configureGraphToolStripMenuItem");
            this.configureGraphToolStripMenuItem.Click += new System.EventHandler(this.configureGraphToolStripMenuItem_Click);
            // 
            // infoToolStripMenuItem
            // 
            this.infoToolStripMenuItem.Name = "infoToolStripMenuItem";
            resources.ApplyResources(this.infoToolStripMenuItem, "infoToolStripMenuItem");
            this.infoToolStripMenuItem.Click += new System.EventHandler(this.infoToolStripMenuItem_Click);
            // 
            // cOMxToolStripMenuItem
            // 
            this.cOMxToolStripMenuItem.Name = "cOMxToolStripMenuItem";
            resources.ApplyResources(this.cOMxToolStripMenuItem, "cOMxToolStripMenuItem");
            // 
            // openParameterFileDialog
            // 
            this.openParameterFileDialog.DefaultExt = "spr";
            resources.ApplyResources(this.openParameterFileDialog, "openParameterFileDialog");
            this.openParameterFileDialog.RestoreDirectory = true;
            // 
            // saveParameterFileDialog
            // 
            this.saveParameterFileDialog.DefaultExt = "spr";
            resources.ApplyResources(this.saveParameterFileDialog, "saveParameterFileDialog");
            this.saveParameterFileDialog.RestoreDirectory = true;
            // 
            // timer1
            // 
            this.timer1.Interval = 200;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // dockPanel1
            // 
            resources.ApplyResources(this.dockPanel1, "dockPanel1");
            this.dockPanel1.DocumentStyle = WeifenLuo.WinFormsUI.Docking.DocumentStyle.DockingWindow;
            this.dockPanel1.Name = "dockPanel1";
            // 
            // vsToolStripExtender1
            // 
            this.vsToolStripExtender1.DefaultRenderer = null;
            // 
            // toolStripContainer1
            // 
            // 
            // toolStripContainer1.ContentPanel
            // 
            this.toolStripContainer1.ContentPanel.Controls.Add(this.dockPanel1);
            resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
            resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");
            this.toolStripContainer1.Name = "toolStripContainer1";
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.menuStrip1);
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip2);
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStripTerminal);
            // 
            // toolStrip2
            // 
            resources.ApplyResources(this.toolStrip2, "toolStrip2");
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel4,
            this.toolStripComboBoxBoard});
            this.toolStrip2.Name = "toolStrip2";
            // 
            // toolStripLabel4
            // 
            this.toolStripLabel4.Name = "toolStripLabel4";
            resources.ApplyResources(this.toolStripLabel4, "toolStripLabel4");
            // 
            // toolStripComboBoxBoard
            // 
            this.toolStripComboBoxBoard.Name = "toolStripComboBoxBoard";
            resources.ApplyResources(this.toolStripComboBoxBoard, "toolStripComboBoxBoard");
            // 
            // toolStripTerminal
            // 
            resources.ApplyResources(this.toolStripTerminal, "toolStripTerminal");
            this.toolStripTerminal.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1,
            this.toolStripSeparator2,
            this.toolStripButtonStop,
            this.toolStripButtonRun});
            this.toolStripTerminal.Name = "toolStripTerminal";
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton1.Image = global::WMonNet.Properties.Resources.Open16;
            resources.ApplyResources(this.toolStripButton1, "toolStripButton1");
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // toolStripButtonStop
            // 
            this.toolStripButtonStop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonStop.Image = global::WMonNet.Properties.Resources.stop;
            resources.ApplyResources(this.toolStripButtonStop, "toolStripButtonStop");
            this.toolStripButtonStop.Name = "toolStripButtonStop";
            this.toolStripButtonStop.Click += new System.EventHandler(this.toolStripButtonStop_Click);
            // 
            // toolStripButtonRun
            // 
            this.toolStripButtonRun.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonRun.Image = global::WMonNet.Properties.Resources.start;
            resources.ApplyResources(this.toolStripButtonRun, "toolStripButtonRun");
            this.toolStripButtonRun.Name = "toolStripButtonRun";
            this.toolStripButtonRun.Click += new System.EventHandler(this.toolStripButtonRun_Click);
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1,
            this.cbSerialPort,
            this.toolStripLabel2,
            this.toolStripComboBoxBaud,
            this.toolStripLabel3,
            this.toolStripComboBoxParity,
            this.toolStripLabelUnit,
            this.toolStripUnit,
            this.toolStripButtonConnect});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            resources.ApplyResources(this.toolStripLabel1, "toolStripLabel1");
            // 
            // cbSerialPort
            // 
            this.cbSerialPort.Name = "cbSerialPort";
            resources.ApplyResources(this.cbSerialPort, "cbSerialPort");
            this.cbSerialPort.DropDown += new System.EventHandler(this.cbSerialPort_DropDown);
            // 
            // toolStripLabel2
            // 
            this.toolStripLabel2.Name = "toolStripLabel2";
            resources.ApplyResources(this.toolStripLabel2, "toolStripLabel2");
            // 
            // toolStripComboBoxBaud
            // 
            this.toolStripComboBoxBaud.Items.AddRange(new object[] {
            resources.GetString("toolStripComboBoxBaud.Items"),
            resources.GetString("toolStripComboBoxBaud.Items1"),
            resources.GetString("toolStripComboBoxBaud.Items2"),
            resources.GetString("toolStripComboBoxBaud.Items3"),
            resources.GetString("toolStripComboBoxBaud.Items4"),
            resources.GetString("toolStripComboBoxBaud.Items5"),
            resources.GetString("toolStripComboBoxBaud.Items6"),
            resources.GetString("toolStripComboBoxBaud.Items7"),
            resources.GetString("toolStripComboBoxBaud.Items8"),
            resources.GetString("toolStripComboBoxBaud.Items9"),
            resources.GetString("toolStripComboBoxBaud.Items10"),
            resources.GetString("toolStripComboBoxBaud.Items11")});
            this.toolStripComboBoxBaud.Name = "toolStripComboBoxBaud";
            resources.ApplyResources(this.toolStripComboBoxBaud, "toolStripComboBoxBaud");
            // 
            // toolStripLabel3
            // 
            this.toolStripLabel3.Name = "toolStripLabel3";
            resources.ApplyResources(this.toolStripLabel3, "toolStripLabel3");
            // 
            // toolStripComboBoxParity
            // 
            this.toolStripComboBoxParity.Items.AddRange(new object[] {
            resources.GetString("toolStripComboBoxParity.Items"),
            resources.GetString("toolStripComboBoxParity.Items1"),
            resources.GetString("toolStripComboBoxParity.Items2")});
            this.toolStripComboBoxParity.Name = "toolStripComboBoxParity";
            resources.ApplyResources(this.toolStripComboBoxParity, "toolStripComboBoxParity");
            // 
            // toolStripLabelUnit
            // 
            this.toolStripLabelUnit.IsLink = true;
            this.toolStripLabelUnit.Name = "toolStripLabelUnit";
            resources.ApplyResources(this.toolStripLabelUnit, "toolStripLabelUnit");
            this.toolStripLabelUnit.Click += new System.EventHandler(this.toolStripLabelUnit_Click);
            // 
            // toolStripUnit
            // 
            resources.ApplyResources(this.toolStripUnit, "toolStripUnit");
            this.toolStripUnit.DecimalPlaces = 0;
            this.toolStripUnit.Increment = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.toolStripUnit.Margin = new System.Windows.Forms.Padding(5, 0, 3, 0);
            this.toolStripUnit.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.toolStripUnit.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.toolStripUnit.Name = "toolStripUnit";
            this.toolStripUnit.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // toolStripButtonConnect
            // 
            this.toolStripButtonConnect.Image = global::WMonNet.Properties.Resources.network_disconnect;
            resources.ApplyResources(this.toolStripButtonConnect, "toolStripButtonConnect");
            this.toolStripButtonConnect.Name = "toolStripButtonConnect";
            this.toolStripButtonConnect.Click += new System.EventHandler(this.toolStripButtonConnect_Click);
            // 
            // openLuaFileDialog
            // 
            this.openLuaFileDialog.DefaultExt = "lua";
            this.openLuaFileDialog.FileName = "openFileDialog1";
            resources.ApplyResources(this.openLuaFileDialog, "openLuaFileDialog");
            this.openLuaFileDialog.RestoreDirectory = true;
            // 
            // FormWMon
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.toolStripContainer1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "FormWMon";
            this.RestoreFlags = ((DevAge.Windows.Forms.RestoreFlags)(((DevAge.Windows.Forms.RestoreFlags.WindowState | DevAge.Windows.Forms.RestoreFlags.Size) 
            | DevAge.Windows.Forms.RestoreFlags.Location)));
            this.StorageFileName = "WMonNET.frp";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.toolStripTerminal.ResumeLayout(false);
            this.toolStripTerminal.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem getPaameterToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem getVarToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveDescriptorToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem varToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem parameterToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem setupToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem serialPortToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cOMxToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem iOToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dINToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dOUTToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem analogINToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem analogOUTToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem infoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem commandsToolStripMenuItem;
        private System.Windows.Forms.OpenFileDialog openParameterFileDialog;
        private System.Windows.Forms.SaveFileDialog saveParameterFileDialog;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.ToolStripMenuItem setupToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem uploadToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem downloadToBoardToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem graphToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem configureGraphToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tcpIpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem commandScriptToolStripMenuItem;
        private WeifenLuo.WinFormsUI.Docking.DockPanel dockPanel1;
        private WeifenLuo.WinFormsUI.Docking.VisualStudioToolStripExtender vsToolStripExtender1;
        private WeifenLuo.WinFormsUI.Docking.VS2015LightTheme vS2015LightTheme1;
        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private WeifenLuo.WinFormsUI.Docking.VS2015BlueTheme vS2015BlueTheme1;
        private WeifenLuo.WinFormsUI.Docking.VS2015DarkTheme vS2015DarkTheme1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripComboBox cbSerialPort;
        private System.Windows.Forms.ToolStripButton toolStripButtonConnect;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBoxBaud;
        private System.Windows.Forms.ToolStripLabel toolStripLabel2;
        private System.Windows.Forms.ToolStripLabel toolStripLabelUnit;
        private System.Windows.Forms.ToolStripNumericUpDown toolStripUnit;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem updateSoftwareToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem graphToolStripMenuItem1;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem terminalToolStripMenuItem;
        private System.Windows.Forms.ToolStrip toolStripTerminal;
        private System.Windows.Forms.ToolStripButton toolStripButtonStop;
        private System.Windows.Forms.ToolStripButton toolStripButtonRun;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.OpenFileDialog openLuaFileDialog;
        private System.Windows.Forms.ToolStripLabel toolStripLabel3;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBoxParity;
        private System.Windows.Forms.ToolStripMenuItem showLogToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem findMachinesToolStripMenuItem;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private System.Windows.Forms.ToolStripLabel toolStripLabel4;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBoxBoard;
    }
}
