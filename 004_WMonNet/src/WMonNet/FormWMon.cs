/*
 * Main window of a board monitor. It loads a profile of known boards, wraps a Board that talks
 * Modbus over a serial port or TCP, and polls it from a background thread started at the end of
 * the constructor. Choosing a board in the combo calls SelectBoard, which pauses polling, builds a
 * new Board from that board's XML dictionary, rebinds the docked child forms, loads plugin pages
 * and restores that board's saved layout. The UI thread and the worker share bw and the flags
 * isStartupSystem and reqEndCom, and coordinate through the Pause/Resume event, so any change to
 * the Board or the link is wrapped in Pause()…Resume(). Menu handlers read board files, back up or
 * download parameters, write descriptors and run command scripts through the current Board.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using System.Threading;
using System.IO.Ports;
using PcProtLibrary;
using WMonNet.Controller;
using System.Xml;
using DevAge.Windows.Forms;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Updater;
using Newtonsoft.Json;
using System.Linq;

namespace WMonNet
{
    public partial class FormWMon : FormBase, ISaveable
    {
        #region Fields

        /// <summary>
        /// Variables and parameters loaded from the selected board's XML dictionary in SelectBoard;
        /// updateXmlFrom and buildUpdateListMenuXml look entries up here by id, so it always
        /// describes the last board selected, not necessarily the one on the link.
        /// </summary>
        IList<GesVar> dictionary;

        /// <summary>
        /// Commands taken from the current Board's CmdList, rebuilt on every SelectBoard; the
        /// Commands menu, command scripts and the View menu's paint handler (Count &gt; 0) all read
        /// it.
        /// </summary>
        private DscCommandList cmdBoardList;
        /// <summary>
        /// Holds the current Board; SelectBoard replaces the whole wrapper instead of changing the
        /// old one, and the worker reads it again each loop, so a swap takes effect on the next
        /// poll.
        /// </summary>
        private BoardWrapper bw;

        /// <summary>
        /// The dock forms are created once in the constructor and reused across board changes;
        /// SelectBoard only rebinds their Board and lists, and Save/Restore persist their layout
        /// per board.
        /// </summary>
        private FormOscilloscope formOscilloscope;
        private FormParameter formParameter;
        private FormTerminal formTerminal;
        private FormLog formLog;
        private FormVar formVar;
        private FormGraph formGraph;
        private FormDI formDI;
        private FormDO formDO;
        private FormAI formAI;
        private FormAO formAO;
        /// <summary>
        /// Only set when a Commands sub-menu is opened, so it can still be null when
        /// GetContentFromPersistString hands it back to the dock panel.
        /// </summary>
        private FormCommands formCommands;
        /// <summary>
        /// Profile loaded at startup; its Boards list is the combo's data source and the pool
        /// Connect searches for a board matching what the device reports.
        /// </summary>
        private TProfile infoGen;
        /// <summary>
        /// Keeps the current board description (DscBoard), the logged user and the super-user flag
        /// that the Paint and DropDownOpening handlers use to show or hide menu items.
        /// </summary>
        private TGesBoard gesBoard;
        /// <summary>
        /// IP and port of the TCP link, filled by the TCP dialog, by Form1_Load from saved
        /// settings, or by parsing a "TCP:ip:port" entry of the port combo.
        /// </summary>
        TcpIpInfo tcp;

        /// <summary>
        /// True until the worker has read the board info on the current link; Pause, a closed link
        /// and a disconnect request set it back to true, so the next poll starts with initBoardInfo
        /// again. Menus that need live data stay disabled while it is true.
        /// </summary>
        private bool isStartupSystem = true;
        /// <summary>
        /// User level that plugin pages must not exceed to be shown; it stays at 10000 until
        /// SelectBoard finds a logged user and takes that user's level.
        /// </summary>
        private int boardLevel = 10000;
        /// <summary>
        /// Set by the Connect button while the link is open; the worker closes the protocol and the
        /// recorder after its current read and then clears it, so the port is never closed in the
        /// middle of a transaction.
        /// </summary>
        private bool reqEndCom;

        /// <summary>
        /// Created on the worker thread when it starts; it writes a header at each new connection
        /// and a sample after each successful refresh, and is closed on disconnect or when the form
        /// closes.
        /// </summary>
        private Recorder recorder;
        private Thread _thread;
        /// <summary>
        /// Once set, the worker leaves its loop at the top of its next iteration.
        /// </summary>
        private ManualResetEvent _shutdownEvent = new ManualResetEvent(false);
        /// <summary>
        /// Starts signalled so the worker runs; Pause resets it and the worker then blocks at the
        /// top of its loop, but a read already in progress finishes first, because Pause does not
        /// wait for it.
        /// </summary>
        private ManualResetEvent _pauseEvent = new ManualResetEvent(true);

        #endregion

        #region Properties

        /// <summary>
        /// Null only while bw is null; the constructor creates bw before anything reads it, so
        /// later code uses Board without checks.
        /// </summary>
        private Board Board
        {
            get
            {
                if (bw != null)
                    return bw.Board;
                return null;
            }
        }

        /// <summary>
        /// The board chosen in the combo, or null when its SelectedIndex is -1; it can differ from
        /// gesBoard.DscBoard until SelectBoard has run for the new selection.
        /// </summary>
        private TBoard DscBoard
        {
            get { return toolStripComboBoxBoard.SelectedItem as TBoard; }
        }

        #endregion

        #region Form callbacks

        /// <summary>
        /// Order matters: the profile and board search come first and end the process on failure,
        /// the child forms exist before any SelectBoard binds them, the Modbus protocol exists
        /// before a board or connection uses it, and the polling thread starts only when bw and its
        /// protocol are in place.
        /// </summary>
        public FormWMon()
        {
            InitializeComponent();

            EnableVSRenderer(vS2015BlueTheme1);

            infoGen = new TProfile();
            // Load returns false on failure; the && makes the default Load() a fallback tried only
            // when profile.xml can't be loaded.
            if (!infoGen.Load("profile.xml") && !infoGen.Load())
            {
                MessageBox.Show(this,
                    "The profile file is missing, install this application again", "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                System.Windows.Forms.Application.Exit();
                // Environment.Exit ends the process at once, so nothing below runs; the return
                // only keeps the constructor's flow well formed.
                Environment.Exit(0);
                return;
            }

            try
            {
                // Any exception while looking for the board ends the application without a
                // message.
                gesBoard = new TGesBoard(infoGen);
                gesBoard.FindBoard();
            }
            catch (Exception)
            {
                System.Windows.Forms.Application.Exit();
                Environment.Exit(0);
                return;
            }

            // Starts empty; SelectBoard fills it when a board is selected.
            cmdBoardList = new DscCommandList();

            formGraph = new FormGraph();
            formDI = new FormDI("Digital input", false);
            formDO = new FormDO("Digital output", true);
            formAI = new FormAI("Analog input", false);
            formAO = new FormAO("Analog output", true);
            formVar = new FormVar("Variables", true, false);
            formParameter = new FormParameter("Parameters", true, false);
            formOscilloscope = new FormOscilloscope();

            formTerminal = new FormTerminal();
            formLog = new FormLog();
            // The terminal writes its output to this shared log form.
            formTerminal.formLog = formLog;

            // When a variable's color changes in the variable list, it is added to the chart and
            // the chart is redrawn.
            formVar.ColorChanged += 
                (sender, e) => {
                    // Update the chart:
                    formGraph.AddItem(e.Variable);
                    // Invalidate the control
                    formGraph.Repaint();
                };

            tcp = new TcpIpInfo();

            //load first board, with the ModbusProtocol that Connect reuses, so every board
            // selection and Connect find it (plug-ins and ClearVars hook on it).
            ModbusProtocol modbus = new ModbusProtocol();
            // Connect reuses Board.Protocol when it is a ModbusProtocol, so this subscription
            // keeps feeding UpdateConnection after later connects and board changes.
            modbus.ConnectionChanged += UpdateConnection;
            // SelectBoard copies this protocol into every new Board it builds, so there is one
            // link for the whole session.
            bw = new BoardWrapper(new Board() { Protocol = modbus });

            // The saved id is copied to the Board; the up-down control is only changed for ids
            // above 0, otherwise it keeps its designer value of 1.
            Board.DeviceId = Properties.Settings.Default.DeviceId;
            if (Properties.Settings.Default.DeviceId > 0)
                toolStripUnit.Value = Properties.Settings.Default.DeviceId;

            // The last board is restored from settings only when the saved port name looks like an
            // IP address; otherwise the board picked at startup, if any, is shown, and for serial
            // ports the board is found later by reading the board info.
            TBoard boardLast = (IsIpAddress(Properties.Settings.Default.ComPortName) ? infoGen.Search(Properties.Settings.Default.nameBoard) : null) ?? gesBoard.DscBoard;
            // Fills the board combo and selects boardLast, which runs SelectBoard before any
            // connection is made; a null boardLast leaves the combo empty.
            buildMenuBoards(boardLast);

            //connessione
            var ports = SerialPort.GetPortNames();
            foreach (var port in ports)
                if (Properties.Settings.Default.ComPortName == port)
                {
                    Connect(Properties.Settings.Default.ComPortName, Properties.Settings.Default.BaudRate, Properties.Settings.Default.Parity,
                        Properties.Settings.Default.DeviceId, IsIpAddress(Properties.Settings.Default.ComPortName));
                    break;
                }

            serialPortToolStripMenuItem.Enabled = true;

            tcpIpToolStripMenuItem.Enabled = true;
            tcpIpToolStripMenuItem.Visible = true;

            // Serial port entries for the Setup menu; the list is built again each time that menu
            // opens.
            buildMenuComPort();
            //thread communication
            _thread = new Thread(ThreadGesRs232);
            // As a background thread it does not keep the process alive after the form closes.
            _thread.IsBackground = true;
            _thread.Start();
            // The timer enables the View menu once the worker has finished reading the board info.
            timer1.Enabled = true;
        }

        #region Private Methods

        bool IsIpAddress(String str)
        {
            var strs = str.Split('.');

            if (strs.Length != 4)
                return false;

            foreach (var s in strs)
            {
                int tmp;
                if (!Int32.TryParse(s, out tmp))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns a click handler bound to one plugin page. Activate brings the page forward if it
        /// is already docked; a page not yet in the panel (DockState.Unknown) is placed as its
        /// plugin describes, and a page with no matching entry is shown on its own.
        /// </summary>
        System.EventHandler ShowPluginPage(DockContent page)
        {
            return (s, e) =>
            {
                page.Activate();

                if (page.DockState == DockState.Unknown)
                {
                    foreach (var plugin in DscBoard.Plugins)
                    {
                        // lastPane is the pane of the previous content of the same plugin, so a
                        // content with Align is split into that pane (half each) instead of
                        // opening a new dock area.
                        DockPane lastPane = null;
                        foreach (var content in plugin.Contents)
                        {
                            // Only a content at or below the user's level is placed from its
                            // plugin description; other contents still move lastPane forward.
                            if (content.Page == page && content.MinimumUserLevel <= boardLevel)
                            {
                                // split aligns
                                if (content.Align.HasValue && lastPane != null)
                                {
                                    content.Page.Show(lastPane, content.Align.Value, 0.5);
                                    return;
                                }
                                content.Page.Show(dockPanel1, content.Position);
                                return;
                            }

                            // Updated for every content, matched or not, so the split always
                            // refers to the entry just before in the plugin's list.
                            lastPane = content.Page.Pane;
                        }
                    }

                    // Used when no plugin of the current board lists this page at a permitted
                    // level.
                    page.Show();
                }
            };
        }

        /// <summary>
        /// Switches the active board profile. Order matters: the old layout is saved, old plugin
        /// pages and menu items are freed, a new Board is built from the dictionary while polling
        /// is paused, then the child forms are rebound, plugins loaded and the saved layout restored.
        /// </summary>
        private void SelectBoard(TBoard board)
        {
            // The layout of the board shown so far (none before the first selection) is kept.
            Save(formVar.dscBoard);
            // Pages and View menu items of the previous board's plugins are freed before the new
            // board's plugins are loaded; a menu item is matched by the Tag that SelectBoard set
            // to its content.
            if (gesBoard.DscBoard != null)
                if (gesBoard.DscBoard.Plugins != null)
                {
                    foreach (var plugin in gesBoard.DscBoard.Plugins)
                    {
                        foreach (var content in plugin.Contents)
                        {
                            // Disposing a ToolStripItem removes it from its owner's collection, so
                            // the search stops right after that to avoid walking a changed
                            // collection.
                            content.Page?.Dispose();
                            foreach (var menuItem in viewToolStripMenuItem.DropDownItems.OfType<ToolStripItem>())
                            {
                                if (menuItem.Tag == content)
                                {
                                    menuItem.Dispose();
                                    break;
                                }
                            }
                        }
                    }

                    // free plugin resources (the combo already shows the new board)
                    gesBoard.DscBoard.Plugins = null;
                }

            // With no logged user boardLevel keeps its last value, 10000 at first, which lets
            // every plugin page through.
            var userName = gesBoard.user != null ? gesBoard.user.Name : null;
            if (gesBoard.user != null)
                boardLevel = gesBoard.user.lev;

            // Set before the new Board is built, so it already points at the new board even if
            // loading below throws.
            gesBoard.DscBoard = board;

            var log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            if (userName != null)
                log.InfoFormat("Change board - user {0} board {1}", userName, board.name);
            else
                log.InfoFormat("Change board - board {0}", board.name);


            // Window title shows the selected board's name.
            this.Text = "MONITOR: " + board.name;

            try
            {
                // Stops polling before the Board is replaced and sets isStartupSystem, so after
                // Resume the worker reads the board info again for the new dictionary.
                Pause();
                //load board, dictionary

                Board newBoard = new Board();
                // The new Board shares the open link and the ConnectionChanged subscription, so a
                // board change does not drop the connection.
                newBoard.Protocol = Board.Protocol;
                // Device id comes from the up-down control, not from settings, so a changed unit
                // number applies to the new board.
                newBoard.DeviceId = (int)this.toolStripUnit.Value;
                dictionary = new List<GesVar>();
                // Fills dictionary from the board's XML file, passing the user level on.
                newBoard.LoadXmlDataDict(board.dictionary, dictionary, boardLevel);

                // The Show log menu lists the files the loaded board describes.
                buildMenuReadFile(newBoard.FileList);

                newBoard.fillFromDictionary(dictionary, true, true);

                // The config file is optional; when present it sets the delay used between
                // parameter writes.
                if (File.Exists(board.config))
                {
                    TDP tdp = new TDP();
                    tdp.Load(board.config);

                    if (newBoard.Protocol != null)
                        newBoard.Protocol.WriteParamMsDelay = tdp.Cnf.MsDelayWrParameter;
                }

                // bw is replaced only after the new Board is complete, so when polling resumes the
                // worker never sees a half-built board.
                bw = new BoardWrapper(newBoard);

            }
            finally
            {
                // Polling resumes even if loading throws; the exception then leaves SelectBoard
                // with bw still holding the previous Board.
                Resume();
            }

            //abilito o disabilito uso i/o
            // initBoardInfo fills the IO lists later, on the polling thread, so the menu is
            // computed again on the UI thread each time the board is initialized.
            MethodInvoker showIO = () => {
            // Visible on an item that is not being displayed reads back false, so the parent's
            // visibility is computed from Available, which holds the value just assigned.
            dINToolStripMenuItem.Visible = !Board.DIList.IsEmpty();
            dOUTToolStripMenuItem.Visible = !Board.DOList.IsEmpty();
            analogINToolStripMenuItem.Visible = !Board.AIList.IsEmpty();
            analogOUTToolStripMenuItem.Visible = !Board.AOList.IsEmpty();
            iOToolStripMenuItem.Visible = dINToolStripMenuItem.Available || dOUTToolStripMenuItem.Available
                || analogINToolStripMenuItem.Available || analogOUTToolStripMenuItem.Available;
            };
            showIO();
            // initBoardInfo fills the IO lists on the worker thread, so the menu update is posted
            // back to the UI thread. The handler is attached to this new Board only.
            Board.BoardInitialized += (s, e) => { if (InvokeRequired) BeginInvoke(showIO); else showIO(); };

            // Commands of the dictionary's cmdTable; each config.xml menuCmd is a Commands sub-menu.
            cmdBoardList = new DscCommandList();
            // Each command of the loaded board is wrapped in a DscCommand for the command forms
            // and scripts.
            Board.CmdList.ForEach(c => cmdBoardList.Add(new DscCommand(ref c)));
            commandsToolStripMenuItem.DropDownItems.Clear();
            // Visible when the board has commands; InsertMenuItemCommand makes it visible again
            // for any config sub-menu even when the list is empty.
            commandsToolStripMenuItem.Visible = cmdBoardList.Count > 0;
            if (File.Exists(board.config))
            {
                XmlDocument cfg = new XmlDocument();
                cfg.Load(board.config);
                // Each menuCmd's name becomes a sub-menu; clicking it builds the command list from
                // the same config file.
                foreach (XmlNode n in cfg.SelectNodes("/config/menuCmds/menuCmd"))
                    InsertMenuItemCommand(n.Attributes["name"].Value);
            }

            // The IO forms receive both the Board and the list they show; the lists are those
            // filled by the new Board.
            formDI.Board = Board;
            formDI.IoList = Board.DIList;
            formDO.Board = Board;
            formDO.IoList = Board.DOList;
            formAI.Board = Board;
            formAI.IoList = Board.AIList;
            formAO.Board = Board;
            formAO.IoList = Board.AOList;

            formVar.dscBoard = board;
            formVar.Board = Board;
            // Where is evaluated lazily, so the forms see the Visible flag of each entry at the
            // time they enumerate the list.
            formVar.VarList = bw.Vars.Where(i => i.Visible);
            formParameter.dscBoard = board;
            formParameter.Board = Board;
            formParameter.VarList = bw.Pars.Where(i => i.Visible);

            formTerminal.Board = Board;

            // The graph gets the wrapper rather than the Board.
            formGraph.Board = bw;

            formOscilloscope.Board = Board;

            //inizio menu e comandi personalizzati
            if (board.boardPath != null)
                DscBoard.Plugins = PluginsLoader.Load(board.boardPath);

            if (DscBoard.Plugins != null)
            {
                foreach (var plugin in DscBoard.Plugins)
                {
                    foreach (var content in plugin.Contents)
                    {
                        // Every content is initialised with the board description and the new
                        // Board, whatever the user level; the level only decides below whether it
                        // gets a menu item.
                        content.Init(board, Board);

                        if (gesBoard.user != null)
                            content.CurrentUserLevel = gesBoard.user.lev;

                        // Each permitted page gets a View menu item tagged with its content, so
                        // the next SelectBoard can find and remove it.
                        if (content.MinimumUserLevel <= boardLevel)
                        {
                            var viewItem = new ToolStripMenuItem(content.Page.Text);
                            viewItem.Tag = content;
                            viewItem.Click += ShowPluginPage(content.Page);
                            if (content.Page.Icon != null)
                                viewItem.Image = content.Page.Icon.ToBitmap();
                            viewToolStripMenuItem.DropDownItems.Add(viewItem);
                        }
                    }
                }
            }
            //fine menu e comandi personalizzati

            Restore(board);
        }

        /// <summary>
        /// Applies a dock panel theme and uses its palette for all tool strips.
        /// ToolStripManager.Renderer is application wide, so every tool strip, including those of
        /// other forms, uses this renderer; the extender is added to components so it is disposed
        /// with the form.
        /// </summary>
        private void EnableVSRenderer(ThemeBase theme)
        {
            var _extender = new VisualStudioToolStripExtender(components);
            var renderer = new VisualStudioToolStripRenderer(theme.ColorPalette);
            var contentPanelGradientBegin = renderer.ColorTable.ToolStripContentPanelGradientBegin;

            _extender.DefaultRenderer = renderer;
            ToolStripManager.Renderer = _extender.DefaultRenderer;

            toolStripContainer1.ContentPanel.BackColor = contentPanelGradientBegin;

            dockPanel1.Theme = theme;

            // The theme is applied to every tool strip in the top panel, the menu strip included.
            var toolStrips = this.toolStripContainer1.TopToolStripPanel.Controls.OfType<ToolStrip>();
            foreach (var ts in toolStrips)
                theme.ApplyTo(ts);
        }

        /// <summary>
        /// Binds the board combo to the profile's boards and selects board. A new BindingContext
        /// keeps this combo's current item apart from any other control bound to the same list.
        /// </summary>
        private void buildMenuBoards(TBoard board)
        {
            toolStripComboBoxBoard.ComboBox.BindingContext = new BindingContext();
            toolStripComboBoxBoard.ComboBox.DisplayMember = "name";
            toolStripComboBoxBoard.ComboBox.ValueMember = "name";
            toolStripComboBoxBoard.ComboBox.DataSource = infoGen.Boards;

            // Binding a non-empty list selects its first item; an index of -1 leaves no board
            // chosen until Connect finds one.
            if (board == null)
                toolStripComboBoxBoard.ComboBox.SelectedIndex = -1;

            // Attached after binding, so the automatic first selection does not call SelectBoard;
            // from here on every change of selection does.
            toolStripComboBoxBoard.SelectedIndexChanged +=
                (sender, e) => { 
                    SelectBoard(toolStripComboBoxBoard.SelectedItem as TBoard);
                };

            // Setting SelectedValue raises SelectedIndexChanged, which runs SelectBoard, only when
            // the index really changes; when it was already this board, or nothing was selected
            // before, SelectBoard is called directly.
            if (board != null)
            {
                TBoard lastBoard = toolStripComboBoxBoard.SelectedItem as TBoard;

                toolStripComboBoxBoard.ComboBox.SelectedValue = board.name;

                if ((lastBoard == null) || (lastBoard == board))
                    SelectBoard(board);
            }
        }

        /// <summary>
        /// Rebuilds the serial port menu from the ports present now, each item sharing
        /// comXToolStripMenuItem_Click. The port of the current link is disabled so it can't be
        /// opened twice.
        /// </summary>
        private void buildMenuComPort()
        {
            String[] ports = SerialPort.GetPortNames();

            serialPortToolStripMenuItem.DropDownItems.Clear();

            foreach (var port in ports)
            {
                //abilito le scelte disponibli, disabilito
                //la corrente in uso
                ToolStripMenuItem men = new ToolStripMenuItem();

                men.Size = new Size(152, 22);
                men.Text = port;
                men.Click += comXToolStripMenuItem_Click;
                //metto in comune l'handler

                if (Board.Protocol != null && Board.Protocol.ConnectionString == port)
                    men.Enabled = false;
                serialPortToolStripMenuItem.DropDownItems.Add(men);
            }

        }

        /// <summary>
        /// Fills Show log with one item per board file, all sharing one click handler that finds
        /// the file again by its Descriptor text.
        /// </summary>
        private void buildMenuReadFile(IList<GesFile> FileList)
        {
            // Disposing an item removes it from the collection, so this loop ends once all old
            // items are gone.
            while (showLogToolStripMenuItem.DropDownItems.Count > 0) 
                showLogToolStripMenuItem.DropDownItems[0].Dispose();

            showLogToolStripMenuItem.DropDownItems.Clear();
            foreach (var file in FileList)
            {
                ToolStripMenuItem men = new ToolStripMenuItem();

                men.Size = new Size(152, 22);
                men.Text = file.Descriptor;
                men.Click += ReadFileToolStripMenuItem_Click;
                //metto in comune l'handler

                showLogToolStripMenuItem.DropDownItems.Add(men);
                // The menu is made visible only when the board has at least one file.
                showLogToolStripMenuItem.Visible = true;
            }

        }

        /// <summary>
        /// One column of a record file, read from the JSON header line; Size is the field width in
        /// bits and must be 8, 16 or 32.
        /// </summary>
        internal class Header
        {
            public string Label { get; set; }
            public String UM { get; set; }
            public Int32 Size { get; set; }
        }

        /// <summary>
        /// One row of a record file, each field widened to float.
        /// </summary>
        internal class Record : List<float>
        {
        }

        /// <summary>
        /// Reads one record with a field for each header, in order. Bytes are unsigned and 16- and
        /// 32-bit fields are signed little-endian, as BinaryReader reads them. It returns null for
        /// an unknown Size or when fewer bytes remain than a field needs, so a partial last record
        /// is dropped. With Sizes 16 and 32 (6 bytes a record) and 10 data bytes, one record is
        /// read, then the Int16 of the second fits and its Int32 does not, giving null.
        /// </summary>
        Record ReadRecord(List<Header> headers, BinaryReader reader)
        {
            Record record = new Record();

            foreach (var h in headers)
            {
                // Size / 8 is the field length in bytes: 16 bits need 2 more bytes after Position.
                if (reader.BaseStream.Position + ((h.Size)/8) > reader.BaseStream.Length)
                    return null;

                switch (h.Size)
                {
                    case 8: {
                            var d8 = reader.ReadByte();
                            record.Add(d8);
                        }   break;

                    case 16: 
                        {
                            var d16 = reader.ReadInt16();
                            record.Add(d16);
                        }   break;

                    case 32:
                        {
                            var d32 = reader.ReadInt32();
                            // A float holds integers exactly only up to 16777216, so larger 32-bit
                            // values are rounded when stored in the record.
                            record.Add(d32);
                        }
                        break;

                    default:
                        return null;
                }
            }

            return record;
        }

        /// <summary>
        /// Reads the board file named by the clicked item through a progress dialog, then shows it
        /// by type: "Record" goes to the oscilloscope, "Binary" is formatted by the plugins into
        /// the log, anything else is read as text into the log. With two files of the same
        /// descriptor only the first is read.
        /// </summary>
        private void ReadFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem men = sender as ToolStripMenuItem;

            foreach (var file in Board.FileList)
            {
                if (file.Descriptor == men.Text)
                {
                    using (var bar = new FormProgressBar())
                    {
                        var stream = bar.ReadFile(this, Board, file);

                        // A null stream ends the handler without showing anything.
                        if (stream == null)
                            return;

                        if (file.Type == "Record")
                        {
                            // Disposing the reader also disposes the stream returned by the
                            // progress dialog.
                            using (var reader = new BinaryReader(stream))
                            {
                                string headerLine = string.Empty;

                                // The header is the bytes up to and including the first '\n', each
                                // byte taken as one char, so it must be single-byte text holding a
                                // JSON array of headers.
                                while (reader.BaseStream.Position < reader.BaseStream.Length)
                                {
                                    char c = (char)(reader.ReadByte());
                                    headerLine += c;
                                    if (c == '\n')
                                        break;
                                }

                                List<Header> headers = JsonConvert.DeserializeObject<List<Header>>(headerLine);
                                List<Record> records = new List<Record>();

                                // Records follow the header until the data ends or ReadRecord
                                // returns null for a truncated or unknown field.
                                while (reader.BaseStream.Position < reader.BaseStream.Length)
                                {
                                    Record r = ReadRecord(headers, reader);

                                    if (r == null)
                                        break;

                                    records.Add(r);
                                }

                                formOscilloscope.Board = Board;
                                formOscilloscope.File = file;
                                formOscilloscope.Text = file.Descriptor;
                                formOscilloscope.Header = headers;
                                formOscilloscope.Records = records;

                                // The oscilloscope is shown again only when it is hidden or not
                                // docked; otherwise the new data appears in the window already
                                // open.
                                if (!formOscilloscope.Visible || (formOscilloscope.DockPanel == null) || formOscilloscope.DockState == DockState.Unknown )
                                    formOscilloscope.Show(dockPanel1);
                            }
                            return;
                        }
                        else if (file.Type == "Binary")
                        {
                            // Every plugin with a formatter gets the same stream, and each
                            // non-null result is added to the log.
                            if (DscBoard.Plugins != null)
                                foreach (var plugin in DscBoard.Plugins)
                                    if (plugin.FileFormatter != null)
                                    {
                                        var sb = plugin.FileFormatter.FormatFile(stream);
                                        if (sb != null)
                                            formLog.AddLine(sb.ToString());
                                    }
                            formLog.Show();
                            return;
                        }
                        else 
                        {
                            // The whole file is taken as text, with whitespace and then NUL
                            // characters trimmed from both ends.
                            using (TextReader tr = new StreamReader(stream))
                                formLog.AddLine(tr.ReadToEnd().Trim().Trim('\0'));
                            return;
                        }
                    }
                }
            }
        }

        private void getParameterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Activate(formParameter, DockState.DockLeftAutoHide);
        }

        /// <summary>
        /// Brings content forward if it is already docked; only content not yet in the dock panel
        /// (DockState.Unknown) is shown in the given state and then activated.
        /// </summary>
        private void Activate(DockContent content, DockState state)
        {
            content.Activate();

            if (content.DockState == DockState.Unknown)
            {
                content.Show(dockPanel1, state);
                content.Activate();
            }
        }

        private void getVarToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Activate(formVar, DockState.DockLeftAutoHide);
        }

        private void graphToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            Activate(formGraph, DockState.Document);
        }

        /// <summary>
        /// Saves a copy of the board's dictionary file under a new name and then merges the current
        /// variable and parameter values into the copy. Each updateXmlFrom call loads, changes and
        /// saves the file on its own.
        /// </summary>
        private void saveDescriptorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //assumere che si salvi direttamente il file aperto
            //la modifica dei parametri modifichera' il file e (una volta
            //aperto) salvera' quello specificato
            saveParameterFileDialog.FileName = "*.xml";
            saveParameterFileDialog.RestoreDirectory = true;
            if (saveParameterFileDialog.ShowDialog() == DialogResult.OK)
            {
                // Overwrites an existing file of that name.
                File.Copy(DscBoard.dictionary, saveParameterFileDialog.FileName, true);

                updateXmlFrom(saveParameterFileDialog.FileName, Board.varList, dictionary, true);
                updateXmlFrom(saveParameterFileDialog.FileName, Board.parList, dictionary, true);
            }
        }

        /// <summary>
        /// Connects on the serial port named by the clicked item; baud rate and parity come from
        /// the combos, or from saved settings when nothing is selected.
        /// </summary>
        private void comXToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem men = (sender as ToolStripMenuItem);

            int baudRate = Properties.Settings.Default.BaudRate;
            Parity parity = Properties.Settings.Default.Parity;
            
            if (toolStripComboBoxBaud.SelectedItem != null)
                baudRate = Int32.Parse((string)toolStripComboBoxBaud.SelectedItem);

            if (toolStripComboBoxParity.SelectedItem != null)
                parity = ConvertParity((string)toolStripComboBoxParity.SelectedItem);

            Connect(men.Text, baudRate, parity, (int) this.toolStripUnit.Value, false);
        }

        /// <summary>
        /// Case-insensitive and trimmed; both English and Italian names are accepted, and any other
        /// text, including Mark and Space, gives Parity.None.
        /// </summary>
        private Parity ConvertParity(String parity)
        {
            switch (parity.Trim().ToLower())
            {
                case "none":
                    return Parity.None;
                case "odd":
                case "dispari":
                    return Parity.Odd;
                case "even":
                case "pari":
                    return Parity.Even;
                default:
                    return Parity.None;
            }
        }

        /// <summary>
        /// Opens the link with up to three attempts 100 ms apart, with polling paused. For TCP
        /// comStr is the IP and baudRate the TCP port, and the settings store them in ComPortName
        /// and BaudRate. When every attempt fails Resume is not called here, so polling stays
        /// paused until a later Resume.
        /// </summary>
        void Connect(String comStr, int baudRate, Parity parity, int unitID, bool isTcpIp)
        {
            int cnt = 3;
            Pause();

            while (cnt-- > 0)
            {
                Board.DeviceId = unitID;

                // The existing Modbus protocol is reused so its ConnectionChanged subscription
                // stays in place; a new one is subscribed only when the Board has none.
                ModbusProtocol protocol = Board.Protocol as ModbusProtocol;
                if (protocol == null)
                {
                    protocol = new ModbusProtocol();
                    protocol.ConnectionChanged += UpdateConnection;
                }

                if (protocol.Connect(comStr, baudRate, parity, isTcpIp))
                {
                    Board.Protocol = protocol;

                    Properties.Settings.Default.DeviceId = unitID;
                    Properties.Settings.Default.ComPortName = comStr;
                    Properties.Settings.Default.BaudRate = baudRate;
                    Properties.Settings.Default.Parity = parity;
                    Properties.Settings.Default.Save();
                    // Setting cnt to 0 ends the retry loop after this pass.
                    cnt = 0;

                    //search distinguish board/version not use TCP
                    if (!isTcpIp)
                    {
                        Info info = new Info();
                        // On a serial link the device's board name and version choose the profile,
                        // tried in this order: same board and version; when MatchBoardVersion is
                        // off, the highest version not above the device's, then an entry with no
                        // version; then any version of the same board; finally the board already
                        // chosen in the combo.
                        if (Board.Protocol.Read(unitID, out info))
                        {
                            var match = infoGen.Boards.FirstOrDefault(i => i.Same(info.Board) && i.Version == info.Version);
                            if (!Properties.Settings.Default.MatchBoardVersion)
                            {
                                if (match == null) // search last version
                                    match = infoGen.Boards.Where(i => i.Same(info.Board) && (String.Compare(i.Version, info.Version) <= 0)).OrderByDescending(i => i.Version).FirstOrDefault();
                                if (match == null)
                                    match = infoGen.Boards.FirstOrDefault(i => i.Same(info.Board) && String.IsNullOrEmpty(i.Version));
                            }
                            if (match == null)
                                match = infoGen.Boards.FirstOrDefault(i => i.Same(info.Board));
                            if (match == null)
                                match = toolStripComboBoxBoard.SelectedItem as TBoard;

                            if (match != null)
                            {
                                // With no board chosen yet, selecting the same combo value raises
                                // no change event, so SelectBoard is called directly; otherwise
                                // changing the combo value runs SelectBoard through its handler.
                                if (gesBoard.DscBoard == null)
                                {
                                    if ((string)toolStripComboBoxBoard.ComboBox.SelectedValue == match.name)
                                        SelectBoard(match);
                                    else
                                        toolStripComboBoxBoard.ComboBox.SelectedValue = match.name;
                                }
                                else if ((string)toolStripComboBoxBoard.ComboBox.SelectedValue != match.name)
                                    toolStripComboBoxBoard.ComboBox.SelectedValue = match.name;
                                // Set after any SelectBoard, so the info lands on the newly built
                                // Board that is current from now on.
                                Board.info = info;
                            }
                        }
                    }
                    // Polling resumes only after a successful connect and after any board change
                    // above.
                    Resume();
                }
                else
                    Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Opens a command window for the clicked sub-menu, with the commands that sub-menu lists
        /// in the board's config file; the new window replaces the one held in formCommands.
        /// </summary>
        private void ShowCommandToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem men = sender as ToolStripMenuItem;

            DscCommandList gcList;       //Lista comandi da tabella
            buildCommandListMenuXml(DscBoard.config, cmdBoardList, out gcList, men.Text, "/config/menuCmds/menuCmd");
            formCommands = new FormCommands(gcList, Board, men.Text);
            formCommands.Show();
        }

        private void ShowVarToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void ShowParameterToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Adds to cmdXml each command of cmdDictionary whose id a cmdItem of the script names, in
        /// the script's order. Unknown ids are skipped without error; a missing or non-numeric Id,
        /// or a file that can't be loaded, makes the result false, but the remaining items are
        /// still read.
        /// </summary>
        private bool LoadXmlCommandScript(String scriptFileName, DscCommandList cmdXml, DscCommandList cmdDictionary)
        {
            bool ret = true;
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(scriptFileName);
                XmlNodeList cmdItems = doc.SelectNodes("/scriptCmd/Commands/cmdItem");

                foreach (XmlNode n in cmdItems)
                {
                    try
                    {
                        int Id = Convert.ToInt32(n.Attributes.GetNamedItem("Id").Value);
                        DscCommand c = cmdDictionary.search(Id);

                        if (c != null)
                            cmdXml.Add(c);
                    }
                    catch
                    {
                        ret = false;
                    }
                }
            }
            catch
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Merges values from Var into the XML file. An id missing from dict gets a new entry at
        /// the end of the var or par table; a known one has its value updated when updateValue is
        /// set. On any error the file is left unsaved and the user is told.
        /// </summary>
        private void updateXmlFrom(String dictFileName, IList<GesVar> Var, IList<GesVar> dict, bool updateValue)
        {
            if (Var != null)
            {
                XmlDocument doc = new XmlDocument();
                try
                {
                    doc.Load(dictFileName);

                    //save var and par file on dictionary
                    foreach (var g in Var)
                    {
                        // Known ids are found in dict, the dictionary loaded for the current
                        // board; the XML file is only searched when the value has to be updated.
                        GesVar g_dict = dict.Search(g.idVar);
                        string description;
                        string search;
                        string searchList;

                        if (g.IsParameter)
                        {
                            description = g.idVar.ToString() + " - Board Par";
                            search = "/config/parTable";
                            searchList = search + "/parItem";
                        }
                        else
                        {
                            description = g.idVar.ToString() + " - Board Var";
                            search = "/config/varTable";
                            searchList = search + "/varItem";
                        }

                        // The first table of that kind; a file without it makes list null, the
                        // insert below throws, and the outer catch reports the error without
                        // saving.
                        XmlNode list = doc.SelectNodes(search)[0];
                        if (g_dict == null)
                        {
                            // A new entry is a parItem or varItem of its own table, with its own Id.
                            XmlElement node = doc.CreateElement(g.IsParameter ? "parItem" : "varItem");

                            XmlElement xdescriptor = doc.CreateElement("descriptor");
                            XmlElement xtype = doc.CreateElement("type");
                            XmlElement xlen = doc.CreateElement("len");
                            XmlElement xvalue = doc.CreateElement("value");
                            XmlElement xmin = doc.CreateElement("min");
                            XmlElement xmax = doc.CreateElement("max");
                            XmlElement xwrite = doc.CreateElement("write");
                            //crea stuttura nodo
                            node.AppendChild(xdescriptor);
                            node.AppendChild(xtype);
                            node.AppendChild(xlen);
                            node.AppendChild(xvalue);
                            node.AppendChild(xmin);
                            node.AppendChild(xmax);
                            node.AppendChild(xwrite);
                            // Create text for nodes
                            XmlText xtxtdescriptor = doc.CreateTextNode(description);
                            // Insert in document
                            xdescriptor.AppendChild(xtxtdescriptor);
                            xtype.AppendChild(doc.CreateTextNode(g.type.ToDescription()));   // the name the dictionary reads back
                            xlen.AppendChild(doc.CreateTextNode(g.len.ToString()));
                            // The dictionary holds raw values (getValue would scale by Multiplier).
                            if (g.isNumber())
                                xvalue.AppendChild(doc.CreateTextNode(g.value.ToString()));
                            else
                                xvalue.AppendChild(doc.CreateTextNode(g.getString()));
                            xmin.AppendChild(doc.CreateTextNode("0"));
                            xmax.AppendChild(doc.CreateTextNode("0"));
                            xwrite.AppendChild(doc.CreateTextNode("false"));

                            // New entries are appended at the end of their table.
                            list.InsertAfter(node, list.LastChild);

                            XmlAttribute attributeId = doc.CreateAttribute("Id");
                            attributeId.Value = g.idVar.ToString();
                            node.Attributes.SetNamedItem(attributeId);
                        }
                        else if (updateValue)
                        {
                            // Linear search for the node with the same Id; nodes with a missing or
                            // bad Id, or without a value element, are skipped by the empty catch.
                            IEnumerator etr2 = doc.SelectNodes(searchList).GetEnumerator();
                            bool find = false;
                            while (etr2.MoveNext() && (!find))
                            {
                                try
                                {
                                    XmlNode node = (XmlNode)etr2.Current;

                                    if (Convert.ToInt32(node.Attributes.GetNamedItem("Id").Value) == g.idVar)
                                    {
                                        if (g.isNumber())
                                            node["value"].InnerText = g.value.ToString();
                                        else
                                            node["value"].InnerText = g.getString();
                                        find = true;
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }

                    // Saved once, after every variable has been merged.
                    doc.Save(dictFileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, "Unable to save the descriptor: " + ex.Message, "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Collects the dictionary variables listed under the first node at search whose name
        /// attribute equals menuTxt. Ids are looked up in the dictionary field, not in a parameter;
        /// unknown ids, children without Id and any load error are ignored, so Var may come back
        /// empty.
        /// </summary>
        void buildUpdateListMenuXml(String dictFileName, out IList<GesVar> Var, String menuTxt, String search)
        {
            bool find = false;

            Var = new List<GesVar>();

            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(dictFileName);
                IEnumerator etr = doc.SelectNodes(search).GetEnumerator();
                while (etr.MoveNext() && (find == false))
                {
                    XmlNode node = (XmlNode)etr.Current;
                    //controlla se ha attributo name, e se il nome corrisponde
                    try
                    {
                        if (node.Attributes.GetNamedItem("name").Value == menuTxt)
                        {
                            find = true;

                            IEnumerator etr2 = node.ChildNodes.GetEnumerator();
                            while (etr2.MoveNext())
                            {
                                node = (XmlNode)etr2.Current;
                                try
                                {
                                    int Id = Convert.ToInt32(node.Attributes.GetNamedItem("Id").Value);
                                    GesVar c = dictionary.Search(Id);      //variabile elencata
                                    if (c != null)
                                        Var.Add(c);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds the command list of one config sub-menu: the first node at search whose name is
        /// menuTxt lists commands by Id, and each is copied from gcList with the name, description
        /// and default parameter values given in that child. Missing elements keep the values of
        /// the copied command, and any XML error only skips the entry concerned.
        /// </summary>
        void buildCommandListMenuXml(String configFileName, DscCommandList gcList, out DscCommandList cmdList, String menuTxt, String search)
        {
            bool find = false;

            cmdList = new DscCommandList();
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(configFileName);
                IEnumerator etr = doc.SelectNodes(search).GetEnumerator();
                while (etr.MoveNext() && (find == false))
                {
                    XmlNode node = (XmlNode)etr.Current;
                    //controlla se ha attributo name, e se il nome corrisponde
                    try
                    {
                        if (node.Attributes.GetNamedItem("name").Value == menuTxt)
                        {
                            find = true;

                            IEnumerator etr2 = node.ChildNodes.GetEnumerator();
                            while (etr2.MoveNext())
                            {
                                node = (XmlNode)etr2.Current;
                                try
                                {
                                    int Id = Convert.ToInt32(node.Attributes.GetNamedItem("Id").Value);
                                    //cerco comando elencato
                                    foreach (DscCommand gc in gcList)
                                    {
                                        if (gc.cmd.idCommand == Id)
                                        {
                                            //new DscCommand creao automaticamente array parametri: anche se dopo vede che non ne metto non fa male
                                            DscCommand gcCmd = new DscCommand(ref gc.cmd);
                                            try
                                            {
                                                gcCmd.commandName = node["name"].InnerText;
                                            }
                                            catch {; }

                                            try
                                            {
                                                gcCmd.description = node["description"].InnerText;
                                            }
                                            catch {; }

                                            // ParVal1 to ParValN fill the defaults in order. With
                                            // nPAr 2 and only ParVal1=5 present, parDefValue[0]
                                            // becomes 5 and idxParValue[0] 0, while the missing
                                            // ParVal2 throws and leaves the second value as it
                                            // was.
                                            for (int j = 0; j < gcCmd.cmd.nPAr; j++)
                                            {
                                                string s = "ParVal" + (j + 1).ToString();
                                                try
                                                {
                                                    gcCmd.parDefValue[j] = Convert.ToInt32(node[s].InnerText);
                                                    gcCmd.idxParValue[j] = j; //puntatore anche se uso direttamente array, uso posizione
                                                }
                                                catch { }
                                            }

                                            cmdList.Add(gcCmd);
                                            // Only the first command of gcList with that id is
                                            // used.
                                            break;
                                        }
                                    }

                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds a Commands sub-menu with the given text, handled by
        /// ShowCommandToolStripMenuItem_Click, and makes the Commands menu visible.
        /// </summary>
        private void InsertMenuItemCommand(String str)
        {
            ToolStripMenuItem men = new ToolStripMenuItem();

            men.Size = new System.Drawing.Size(152, 22);
            men.Text = str;
            men.Click += new System.EventHandler(ShowCommandToolStripMenuItem_Click);
            //metto in comune l'handler

            commandsToolStripMenuItem.DropDownItems.Add(men);
            commandsToolStripMenuItem.Visible = true;
        }

        /// <summary>
        /// Adds a Var sub-menu with the given text and makes Var visible.
        /// </summary>
        private void InsertMenuItemVar(String str)
        {
            ToolStripMenuItem men = new ToolStripMenuItem();
            men.Size = new System.Drawing.Size(152, 22);
            men.Text = str;
            men.Click += new System.EventHandler(ShowVarToolStripMenuItem_Click);
            //metto in comune l'handler

            varToolStripMenuItem.DropDownItems.Add(men);
            varToolStripMenuItem.Visible = true;
        }

        /// <summary>
        /// Adds a Parameter sub-menu with the given text and makes Parameter visible.
        /// </summary>
        private void InsertMenuItemParameter(String str)
        {
            ToolStripMenuItem men = new ToolStripMenuItem();

            men.Size = new System.Drawing.Size(152, 22);
            men.Text = str;
            men.Click += new System.EventHandler(ShowParameterToolStripMenuItem_Click);
            //metto in comune l'handler

            parameterToolStripMenuItem.DropDownItems.Add(men);
            parameterToolStripMenuItem.Visible = true;
        }

        private void infoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Uses DscBoard, so a board must be selected in the combo.
            using (FormInfo fInfo = new FormInfo(Board, DscBoard.name))
            {
                fInfo.ShowDialog();
            }
        }

        /// <summary>
        /// Opens the full command list only when the menu has no sub-menus; with sub-menus a click
        /// just opens them.
        /// </summary>
        private void commandToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (commandsToolStripMenuItem.DropDownItems.Count == 0)
            {
                //download
                FormCommands fCmd = new FormCommands(cmdBoardList, Board, "Commands");
                fCmd.Show();
            }
        }

        /// <summary>
        /// Appends the parameters of the source to the destination without clearing it; true when
        /// at least one was added.
        /// </summary>
        bool copyParameterList(IList<GesVar> varDestList, IList<GesVar> varSourcList)
        {
            bool find = false;

            foreach (var g in varSourcList)
            {
                if (g.IsParameter)
                {
                    varDestList.Add(g);
                    find = true;
                }
            }
            return find;
        }

        /// <summary>
        /// Like copyParameterList, for entries that are not parameters.
        /// </summary>
        bool copyVarList(IList<GesVar> varDestList, IList<GesVar> varSourcList)
        {
            bool find = false;
            foreach (var g in varSourcList)
            {
                if (!g.IsParameter)
                {
                    varDestList.Add(g);
                    find = true;
                }
            }
            return find;
        }

        private void dINToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Digital inputs are added to the protocol's refresh list so the worker polls them
            // while the form is open.
            Board.Protocol.InsertIntoRefreshList(Board.DIList);

            Activate(formDI, DockState.DockRight);
        }

        private void dOUTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Board.Protocol.InsertIntoRefreshList(Board.DOList);

            Activate(formDO, DockState.DockRight);
        }

        private void analogINToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Activate(formAI, DockState.DockRight);
        }

        private void analogOUTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Activate(formAO, DockState.DockRight);
        }

        /// <summary>
        /// Backs up the board's visible parameters to an XML file: they are read from the board
        /// first, then written as a parameters root with an info block, a board block and one
        /// parameter element per value, holding id and name as attributes and the value as text.
        /// </summary>
        private void uploadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Append a yyyyMMdd_HHmm type time stamp, and the board name.
            saveParameterFileDialog.FileName = $"{DateTime.Now.Year}{DateTime.Now.Month:D2}{DateTime.Now.Day:D2}_{DateTime.Now.Hour:D2}{DateTime.Now.Minute:D2}-{DscBoard.name}";
            saveParameterFileDialog.RestoreDirectory = true;
            
            if (saveParameterFileDialog.ShowDialog() == DialogResult.OK) 
            {
                //read par and save
                if (!Board.Protocol.Read(Board.DeviceId, Board.parList.Where(i => i.Visible)))
                {
                    MessageBox.Show(this, "Unable to read the parameters from the board", "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                XmlDocument doc = new XmlDocument();
                doc.AppendChild(doc.CreateNode(XmlNodeType.XmlDeclaration, string.Empty, string.Empty));
                XmlNode root = doc.CreateElement("parameters");
                doc.AppendChild(root);

                InsertInformation(doc, root);
                // Uses Board.info, which Connect sets after reading the board info on a serial
                // link.
                InsertBoardInfo(doc, root);

                foreach (GesVar p in Board.parList.Where(i => i.Visible))
                {
                    XmlNode node = doc.CreateElement("parameter");

                    //id parameter
                    XmlAttribute xa = doc.CreateAttribute("id");
                    xa.InnerText = p.idVar.ToString();
                    node.Attributes.Append(xa);

                    //name parameter
                    xa = doc.CreateAttribute("name");
                    xa.InnerText = p.Descriptor;
                    node.Attributes.Append(xa);

                    //text parameter
                    if (p.isNumber())
                        node.InnerText = p.value.ToString();
                    else
                        node.InnerText = p.getString();
                    root.AppendChild(node);
                }

                try
                {
                    doc.Save(saveParameterFileDialog.FileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, "Unable to save the parameter backup: " + ex.Message, "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Writes the board name, vendor and version read from the device.
        /// </summary>
        private void InsertBoardInfo(XmlDocument doc, XmlNode root)
        {
            //board info
            XmlNode node = doc.CreateElement("board");
            XmlNode xn = doc.CreateElement("name");
            xn.InnerText = Board.info.Board;
            node.AppendChild(xn);

            xn = doc.CreateElement("vendor");
            xn.InnerText = Board.info.Vendor;
            node.AppendChild(xn);

            xn = doc.CreateElement("version");
            xn.InnerText = Board.info.Version;
            node.AppendChild(xn);

            root.AppendChild(node);
        }

        /// <summary>
        /// Writes this application's assembly version and the local time of the backup.
        /// </summary>
        private static void InsertInformation(XmlDocument doc, XmlNode root)
        {
            //GesMon info
            XmlNode node = doc.CreateElement("info");
            root.AppendChild(node);
            
            XmlNode xn = doc.CreateElement("version");
            xn.InnerText = Assembly.GetAssembly(typeof(FormWMon)).GetName().Version.ToString();
            node.AppendChild(xn);

            xn = doc.CreateElement("date");
            // In a custom format "/" is replaced by the current culture's date separator.
            xn.InnerText = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
            node.AppendChild(xn);
        }

        /// <summary>
        /// Loads a parameter file chosen by the user into the board through the progress dialog,
        /// which gets the board description, the Board and its plugins.
        /// </summary>
        private void downloadToBoardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            openParameterFileDialog.RestoreDirectory = true;
            if (openParameterFileDialog.ShowDialog() == DialogResult.OK)
            {
                using (var bar = new FormProgressBar())
                {
                    bar.DownloadParameter(this, DscBoard, Board, openParameterFileDialog.FileName, DscBoard.Plugins);
                }
            }
        }

        /// <summary>
        /// Runs on every repaint: backup and download are enabled only after the board info has
        /// been read, and download is shown to super users only.
        /// </summary>
        private void downloadToBoardToolStripMenuItem_Paint(object sender, PaintEventArgs e)
        {
            uploadToolStripMenuItem.Enabled = !isStartupSystem;
            downloadToBoardToolStripMenuItem.Enabled = !isStartupSystem;
            downloadToBoardToolStripMenuItem.Visible = gesBoard.isSuperUser;
        }

        /// <summary>
        /// Parameter, variable and descriptor items are enabled only after the board info has been
        /// read; the variable item is shown to super users only.
        /// </summary>
        private void fileToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            getPaameterToolStripMenuItem.Enabled = !isStartupSystem;
            getVarToolStripMenuItem.Enabled = !isStartupSystem;
            saveDescriptorToolStripMenuItem.Enabled = !isStartupSystem;
            getVarToolStripMenuItem.Visible = gesBoard.isSuperUser;
        }

        private void setupToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            buildMenuComPort();
        }

        /// <summary>
        /// The graph is reinitialised after the modal dialog closes, so it picks up the variables
        /// chosen there.
        /// </summary>
        private void configureGraphToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (FormConfGraph fConfGraph = new FormConfGraph(Board.varList))
            {
                fConfGraph.ShowDialog(this);
            }
            formGraph.graphInit();
        }

        /// <summary>
        /// The dialog edits tcp in place; the TCP link is then opened with whatever tcp holds after
        /// the dialog closes.
        /// </summary>
        private void tcpIpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FormTcpIp w = new FormTcpIp(ref tcp);
            w.ShowDialog();

            Connect(true);
        }

        /// <summary>
        /// Runs the commands a script file lists; the dialog is shared with the parameter download,
        /// so the title and file name set here stay on it afterwards.
        /// </summary>
        private void commandScriptToolStripMenuItem_Click(object sender, EventArgs e)
        {
            openParameterFileDialog.FileName = "*.xml";
            openParameterFileDialog.RestoreDirectory = true;
            openParameterFileDialog.Title = "OPEN COMMAND SCRIPT FILE";
            if (openParameterFileDialog.ShowDialog() == DialogResult.OK)
            {
                DscCommandList gcList = new DscCommandList();
                // Ids are matched against cmdBoardList, so a script only runs commands the current
                // board knows.
                LoadXmlCommandScript(openParameterFileDialog.FileName, gcList, cmdBoardList);

                FormCommandsScript fc = new FormCommandsScript(gcList, Board);
                fc.Show();
            }
        }

        private void showToolStripMenuItem_Paint(object sender, PaintEventArgs e)
        {
            // A script runs the board's commands, so it is offered when the board has some.
            commandScriptToolStripMenuItem.Visible = (cmdBoardList.Count > 0) && gesBoard.isSuperUser;
        }

        /// <summary>
        /// Enables the View menu once the worker has finished reading the board info; nothing here
        /// disables it again.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (!isStartupSystem)
                viewToolStripMenuItem.Enabled = true;
        }

        /// <summary>
        /// The connection list is every serial port found plus, when tcp is valid, an entry named
        /// "TCP:ip:port" at the end; for IP a.b.c.d and port 502 the name is TCP:a.b.c.d:502, which
        /// the Connect button splits back into three parts.
        /// </summary>
        void BuildListConnectionAvailable()
        {
            var ports = COMPortInfo.GetCOMPortsInfo();

            if (tcp.isValid)
            {
                var c = new COMPortInfo();
                c.Name = "TCP:" + tcp.ip + ":" + tcp.port.ToString();
                ports.Add(c);
            }

            cbSerialPort.ComboBox.DataSource = ports;
        }

        private void cbSerialPort_DropDown(object sender, EventArgs e)
        {
            BuildListConnectionAvailable();
        }

        /// <summary>
        /// Restores the connection controls from settings. Parity is selected by the enum value
        /// (None 0, Odd 1, Even 2), so the parity list must be in that order.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            var coms = COMPortInfo.GetCOMPortsInfo();
            toolStripComboBoxBaud.ComboBox.SelectedItem = Properties.Settings.Default.BaudRate.ToString();
            toolStripComboBoxParity.ComboBox.SelectedIndex = (Int32)Properties.Settings.Default.Parity;

            // A saved IP address is the TCP link that Connect saved (its TCP port in BaudRate), so it
            // is the list's last entry.
            if (IsIpAddress(Properties.Settings.Default.ComPortName))
            {
                // Connect stores the TCP port in BaudRate, so it is read back from there.
                tcp.ip = Properties.Settings.Default.ComPortName;
                tcp.port = (UInt16)Properties.Settings.Default.BaudRate;
                tcp.isValid = true;
            }

            BuildListConnectionAvailable();

            // The TCP entry is the last one BuildListConnectionAvailable adds.
            if (IsIpAddress(Properties.Settings.Default.ComPortName))
                cbSerialPort.ComboBox.SelectedIndex = cbSerialPort.ComboBox.Items.Count - 1;
            else
            {
                foreach (var com in coms)
                    if (com.Name == Properties.Settings.Default.ComPortName)
                    {
                        cbSerialPort.ComboBox.SelectedItem = com;
                    }

                // When the saved port is not present, the first serial port is selected.
                if ((cbSerialPort.ComboBox.SelectedIndex < 0) && !coms.IsEmpty())
                    cbSerialPort.ComboBox.SelectedIndex = 0;
            }

            if (Properties.Settings.Default.DeviceId > 0)
                this.toolStripUnit.Value = Properties.Settings.Default.DeviceId;
        }

        /// <summary>
        /// Saves the dock layout and the forms' settings in files for the given board, then
        /// remembers that board's name. Errors while writing the layout are swallowed, and the name
        /// is saved even then; a null board saves nothing.
        /// </summary>
        public void Save(TBoard board)
        {
            if (board == null)
                return;

            try
            {
                dockPanel1.SaveAsXml(PathUtils.Configuration("forms.xml", board));
                if (formDI != null)
                    formDI.Save(board);
                if (formDO != null)
                    formDO.Save(board);
                if (formAI != null)
                    formAI.Save(board);
                if (formAO != null)
                    formAO.Save(board);
                if (formVar != null)
                    formVar.Save(board);
                if (formParameter != null)
                    formParameter.Save(board);
                if (formOscilloscope != null)
                    formOscilloscope.Save(board);
            }
            catch {; }

            Properties.Settings.Default.nameBoard = board.name;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Loads the saved layout of the given board. Every content is taken out of the panel
        /// first, so the loaded layout starts from an empty panel; if anything throws, for example
        /// when no layout was saved yet, a default layout is built from the lists the Board holds.
        /// </summary>
        public void Restore(TBoard board)
        {
            try
            {
                // close all contents
                foreach (DockContent c in dockPanel1.Contents.OfType<DockContent>().ToList())
                    c.DockPanel = null;

                // Each saved window is mapped back to an existing form by
                // GetContentFromPersistString; entries mapped to null are left out.
                dockPanel1.LoadFromXml(PathUtils.Configuration("forms.xml", board), new DeserializeDockContent(GetContentFromPersistString));

                if (formDI != null)
                    formDI.Restore(board);
                if (formDO != null)
                    formDO.Restore(board);
                if (formAI != null)
                    formAI.Restore(board);
                if (formAO != null)
                    formAO.Restore(board);
                if (formVar != null)
                    formVar.Restore(board);
                if (formParameter != null)
                    formParameter.Restore(board);
                if (formOscilloscope != null)
                    formOscilloscope.Restore(board);
            }
            catch (Exception)
            {
                if (formGraph != null)
                    formGraph.Show(dockPanel1, DockState.Document);

                if (formDI != null && !Board.DIList.IsEmpty())
                    formDI.Show(dockPanel1, DockState.DockRight);

                // DO is split below DI's pane, and AO below AI's, so each pair shares one dock
                // area; without DI or AI the other takes its place.
                if (formDO != null && !Board.DOList.IsEmpty())
                    if (formDI.Pane != null)
                        formDO.Show(formDI.Pane, DockAlignment.Bottom, 0.5);
                    else
                        formDO.Show(dockPanel1, DockState.DockRight);

                // Analog input is auto-hidden on the right, and analog output is split below it.
                if (formAI != null && !Board.AIList.IsEmpty())
                    formAI.Show(dockPanel1, DockState.DockRightAutoHide);

                if (formAO != null && !Board.AOList.IsEmpty())
                    if (formAI.Pane != null)
                        formAO.Show(formAI.Pane, DockAlignment.Bottom, 0.5);
                    else
                        formAO.Show(dockPanel1, DockState.DockRightAutoHide);

                if (formVar != null && !Board.varList.IsEmpty())
                    formVar.Show(dockPanel1, DockState.DockLeftAutoHide);

                if (formParameter != null && !Board.parList.IsEmpty())
                    formParameter.Show(dockPanel1, DockState.DockLeftAutoHide);

                // Terminal, log and oscilloscope are placed by default only when the board has
                // parameters.
                if (formTerminal != null && !Board.parList.IsEmpty())
                    formTerminal.Show(dockPanel1, DockState.DockBottomAutoHide);

                if (formLog != null && !Board.parList.IsEmpty())
                    formLog.Show(dockPanel1, DockState.DockBottomAutoHide);

                if (formOscilloscope != null && !Board.parList.IsEmpty())
                    formOscilloscope.Show(dockPanel1, DockState.DockLeftAutoHide);

                // Plugin pages follow the same placing rule as ShowPluginPage: a page with Align
                // is split into the pane of the page before it.
                if (DscBoard.Plugins != null)
                    foreach (var plugin in DscBoard.Plugins)
                    {
                        DockPane lastPane = null;
                        foreach (var content in plugin.Contents)
                        {
                            if (content.MinimumUserLevel <= boardLevel)
                            {
                                // split aligns
                                if (content.Align.HasValue && lastPane != null)
                                    content.Page.Show(lastPane, content.Align.Value, 0.5);
                                else
                                    content.Page.Show(dockPanel1, content.Position);

                                lastPane = content.Page.Pane;
                            }
                        }
                    }
            }
        }

        /// <summary>
        /// Saves the layout of the board in the combo; the worker is stopped and the link and
        /// recorder closed only when the link is open.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            Save(DscBoard);

            if (Board != null && Board.Protocol != null && Board.Protocol.Opened)
            {
                // An ended thread's state is Stopped (with other flags), never Aborted alone, so it is
                // joined; Mono may keep the abort pending, so the shutdown event also ends the loop and
                // the wait is bounded (the worker may be blocked in an Invoke to this thread).
                _shutdownEvent.Set();
                _thread.Abort();
                _thread.Join(1000);
                Board.Protocol.Close();
                recorder.Close();
            }
        }

        /// <summary>
        /// Maps a saved window string to a form by checking whether it contains a form type name,
        /// built-in forms before plugin pages, so a plugin page whose type name contains a built-in
        /// name resolves to the built-in form. Only plugin pages at or below the user level are
        /// returned.
        /// </summary>
        protected IDockContent GetContentFromPersistString(string persistString)
        {
            if (persistString.IndexOf(typeof(FormAI).Name) >= 0)
            {
                return formAI;
            }
            else if (persistString.IndexOf(typeof(FormAO).Name) >= 0)
            {
                return formAO;
            }
            else if (persistString.IndexOf(typeof(FormCommands).Name) >= 0)
            {
                return formCommands;
            }
            else if (persistString.IndexOf(typeof(FormDI).Name) >= 0)
            {
                return formDI;
            }
            else if (persistString.IndexOf(typeof(FormDO).Name) >= 0)
            {
                return formDO;
            }
            else if (persistString.IndexOf(typeof(FormGraph).Name) >= 0)
            {
                return formGraph;
            }
            else if (persistString.IndexOf(typeof(FormParameter).Name) >= 0)
            {
                return formParameter;
            }
            else if (persistString.IndexOf(typeof(FormVar).Name) >= 0)
            {
                return formVar;
            }
            else if (persistString.IndexOf(typeof(FormTerminal).Name) >= 0)
            {
                return formTerminal;
            }
            else if (persistString.IndexOf(typeof(FormLog).Name) >= 0)
            {
                return formLog;
            }
            else if (persistString.IndexOf(typeof(FormOscilloscope).Name) >= 0)
            {
                // A spectrum (FFT) window saves the same string; only the first entry, met before
                // the oscilloscope is placed, is the oscilloscope.
                return formOscilloscope.DockPanel == null ? formOscilloscope : null;
            }
            else if (DscBoard.Plugins != null)
            {
                foreach (var plugin in DscBoard.Plugins)
                {
                    foreach (var content in plugin.Contents)
                        if (content.MinimumUserLevel <= boardLevel && persistString.IndexOf(content.Page.GetType().Name) >= 0)
                            return content.Page;
                }
            }

            return null;
        }

        /// <summary>
        /// Toggles the link: with the link open it only asks the worker to close it; otherwise the
        /// selected entry is parsed and a serial or TCP connect starts.
        /// </summary>
        private void toolStripButtonConnect_Click(object sender, EventArgs e)
        {
            bool isTcpIp = false;

            // The polling thread closes the port and the record file between two reads.
            if (Board != null && Board.Protocol != null && Board.Protocol.Opened)
            {
                reqEndCom = true;
                return;
            }
            
            var selected = cbSerialPort.SelectedItem as COMPortInfo;
            if (selected != null)
            {
                // A COM name has no ':' and gives one part; only "TCP:ip:port" gives three.
                var arr = selected.Name.Split(':');
                if (arr[0] == "TCP" && arr.Length == 3)
                {
                    tcp.ip = arr[1];
                    tcp.port = UInt16.Parse(arr[2]);
                    isTcpIp = true;
                }
            }

            Connect(isTcpIp);
        }

        /// <summary>
        /// Closes any open link first, then connects to the selected serial port or to tcp. Without
        /// a selection the baud rate falls back to 115200 and parity to None, not to the saved
        /// settings; with no port selected nothing is opened.
        /// </summary>
        void Connect(bool isTcpIp)
        {
            bool isConnect = false;

            if (Board != null && Board.Protocol != null)
                Board.Protocol.Close();

            if (!isTcpIp)
            {
                COMPortInfo port = cbSerialPort.SelectedItem as COMPortInfo;

                int baudRate = 115200;
                if (toolStripComboBoxBaud.SelectedItem != null)
                    baudRate = Int32.Parse((string)toolStripComboBoxBaud.SelectedItem);

                Parity parity = Parity.None;
                if (toolStripComboBoxParity.SelectedItem != null)
                    parity = ConvertParity((string)toolStripComboBoxParity.SelectedItem);

                if (port != null)
                {
                    Connect(port.Name, baudRate, parity, (int)this.toolStripUnit.Value, isTcpIp);
                    isConnect = true;
                }
            }
            else
            {
                if (tcp != null)
                {
                    Connect(tcp.ip, tcp.port, Parity.None, (int)toolStripUnit.Value, isTcpIp);
                    isConnect = true;
                }
            }

            // Connect already saves settings on success; this saves them again whenever an attempt
            // was made.
            if (isConnect)
                Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Reflects the link state on the tool strip. Protocol events can come from another thread,
        /// so the call is redone on the UI thread with Invoke, which waits for it to finish.
        /// </summary>
        private void UpdateConnection(object sender, ConnectionEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() => UpdateConnection(sender, e)));
                return;
            }

            if (e.Connected)
            {
                toolStripButtonConnect.Image = Properties.Resources.network_connect;
                toolStripButtonConnect.Text = "Disconnect";
            }
            else
            {
                toolStripButtonConnect.Image = Properties.Resources.network_disconnect;
                toolStripButtonConnect.Text = "Connect";
            }

            // While connected, port, baud, parity, unit and board can't be changed, and the script
            // run and stop buttons work only then.
            toolStripComboBoxBaud.Enabled = !e.Connected;
            cbSerialPort.Enabled = !e.Connected;
            toolStripUnit.Enabled = !e.Connected;
            toolStripComboBoxBoard.Enabled = !e.Connected;
            toolStripComboBoxParity.Enabled = !e.Connected;
            toolStripButtonRun.Enabled = e.Connected;
            toolStripButtonStop.Enabled = e.Connected;
        }

        /// <summary>
        /// Opens the firmware update dialog with the unit address, baud rate and serial port; an
        /// open link is closed while the dialog runs and reopened afterwards with Connect(isTcpIp).
        /// </summary>
        private void updateSoftwareToolStripMenuItem_Click(object sender, EventArgs e)
        {
            bool closeCom = false;
            using (FormUpdateSW w = new FormUpdateSW())
            {
                w.Address = Board.DeviceId;
                if (toolStripComboBoxBaud.SelectedItem != null)
                    w.Speed = Int32.Parse((string)toolStripComboBoxBaud.SelectedItem);

                // Only a serial port goes to the loader, not the "TCP:ip:port" entry.
                bool isTcpIp = cbSerialPort.SelectedItem != null && cbSerialPort.SelectedItem.ToString().StartsWith("TCP:");
                if (cbSerialPort.SelectedItem != null && !isTcpIp)
                    w.Serial = cbSerialPort.SelectedItem as COMPortInfo;

                // The link is freed during the firmware update and reopened afterwards, serial or
                // TCP as chosen, only if it was open before.
                if (Board.Protocol != null && Board.Protocol.Opened)
                {
                    closeCom = true;
                    Board.Protocol.Close();
                }

                w.ShowDialog(this);

                if (closeCom)
                    Connect(isTcpIp);
            }
        }

        /// <summary>
        /// The terminal and its log are always shown together.
        /// </summary>
        private void terminalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            formTerminal.Show(dockPanel1);
            formLog.Show(dockPanel1);
        }

        private void toolStripButtonStop_Click(object sender, EventArgs e)
        {
            formTerminal.Stop();
        }

        private void toolStripButtonRun_Click(object sender, EventArgs e)
        {
            formTerminal.RunCode();
        }

        /// <summary>
        /// Opens the unit search dialog with exclusive use of the link, opening a serial link first
        /// if none is open. When several plugins give model or version variables, the last plugin
        /// in the list wins.
        /// </summary>
        private void toolStripLabelUnit_Click(object sender, EventArgs e)
        {
            // Find out, the Model variable
            List<GesVar> optionalVars = new List<GesVar>();
            // Get the ID variable from the first var.
            optionalVars.Add(Board.varList.FirstOrDefault());
            GesVar optModelVar = null;
            GesVar optVersionVar = null;
            if (this.DscBoard != null && this.DscBoard.Plugins != null)
                foreach (var plugin in this.DscBoard.Plugins)
                    if (plugin.Variables != null)
                    {
                        if (plugin.Variables.Model != null)
                            optModelVar = plugin.Variables.Model;
                        if (plugin.Variables.Version != null)
                            optVersionVar = plugin.Variables.Version;
                    }
            try
            {
                Pause();
                // With no protocol at all no connect is tried, and the message below is shown.
                if (Board.Protocol != null && !Board.Protocol.Opened)
                    Connect(false);
                // Connect resumes polling; the dialog must have the link alone.
                Pause();

                if (Board.Protocol == null || !Board.Protocol.Opened)
                {
                    MessageBox.Show(this, "Connect to a board first", "Find units", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                using (FormUnits fUnits = new FormUnits(Board.Protocol, optModelVar, optVersionVar))
                {
                    fUnits.ShowDialog(this);
                }
            }
            finally
            {
                // Polling resumes on every exit, including the early return.
                Resume();
            }
        }

        /// <summary>
        /// Loads a Lua script chosen by the user into the terminal.
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            if (openLuaFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                formTerminal.LoadScript(openLuaFileDialog.FileName);
            }
        }

        /// <summary>
        /// Shown to super users only, checked on every repaint.
        /// </summary>
        private void updateSoftwareToolStripMenuItem_Paint(object sender, PaintEventArgs e)
        {
            updateSoftwareToolStripMenuItem.Visible = gesBoard.isSuperUser;
        }

        #endregion

        #endregion

        #region Worker thread

        /**
         * gestione thread aggiornamento stato.
         * osservazione di stati non realmente discreti potrebbe cambiare a fine esecuzione di
         * start. Qui si individua il caso generale, ovvero start discreto: se osservo
         * alcuni stati dovuti a start===1 non ho variazioni di stato: nello start bisogna solo
         * riuscire a transitare ad uno stato
         */

        private void ThreadGesRs232()
        {
            // Created here so the recorder belongs to the polling thread.
            recorder = new Recorder();
            while (true)
            {
                // Blocks while paused; a Resume, or Stop, lets it continue.
                _pauseEvent.WaitOne(Timeout.Infinite);
                // Checked after the pause wait, so Stop, which sets both events, wakes a paused
                // worker and ends it.
                if (_shutdownEvent.WaitOne(0))
                    break;

                // A local copy, so a SelectBoard replacing bw during this pass does not switch
                // boards halfway through it.
                Board board = this.Board;
                if ((board != null) && (board.Protocol != null) && board.Protocol.Opened)
                {
                    // Each new connection first reads the board info, retried every 100 ms until
                    // it succeeds and gives variables to refresh; only then is the recorder header
                    // written and normal polling started.
                    if (isStartupSystem)
                    {
                        // For every new connection!
                        if (board.initBoardInfo(100, 100) && !board.Protocol.VarsToUpdate.IsEmpty()) 
                        {
                            recorder.SaveHeader(board.Protocol.VarsToUpdate);
                            isStartupSystem = false;
                        }
                        else
                            Thread.Sleep(100);
                    }
                    else 
                    {
                        // The time is taken before the read, so the wait below counts the read
                        // itself.
                        DateTime lastRead = DateTime.UtcNow;
                        if (board.Protocol.RefreshAll(board.DeviceId))
                        {
                            // Only a successful refresh is recorded and charted.
                            recorder.Save(board.Protocol.VarsToUpdate);

                            // The chart update is marshalled to the UI thread with Invoke, which
                            // blocks this thread until the chart has drawn the new sample;
                            // Pause trace (isChartTrace false) adds none.
                            if (Properties.Settings.Default.isChartTrace && formGraph.Visible && (formGraph.varChart != null) && (formGraph.varChart.Count > 0))
                                formGraph.Invoke(formGraph.addDataChartDel);
                        }

                        // Keep the polling interval from starting too fast.
                        TimeSpan waitTime = TimeSpan.FromMilliseconds(Properties.Settings.Default.PollingInterval) - (DateTime.UtcNow - lastRead);
                        if (waitTime > TimeSpan.FromMilliseconds(0))
                            Thread.Sleep(waitTime);
                    }

                    // The disconnect asked for by the Connect button happens here, after the
                    // current read, so the link is never closed during a transaction.
                    if (reqEndCom)
                    {
                        reqEndCom = false;
                        isStartupSystem = true;
                        board.Protocol.Close();
                        // Flush the recorder if before closing connection.
                        recorder.Close();
                    }
                }
                else
                {
                    // With no open link the next connection must read the board info again; the
                    // link is checked every 200 ms.
                    isStartupSystem = true;
                    Thread.Sleep(200);
                }
            }
        }


        /// <summary>
        /// Call to pause the thread.
        /// </summary>
        public void Pause()
        {
            // Makes the worker stop at the top of its next loop; a read already started still runs
            // to its end.
            _pauseEvent.Reset();
            // After Resume the worker reads the board info again before polling.
            isStartupSystem = true;
        }

        /// <summary>
        /// Call to resume the thread
        /// </summary>
        public void Resume()
        {
            // Lets the worker continue; it then starts again with the board info read.
            _pauseEvent.Set();
        }

        /// <summary>
        /// Call to shutdown the thread
        /// </summary>
        public void Stop()
        {
            // Setting the shutdown event before the pause event makes a paused worker see it as
            // soon as it wakes.
            _shutdownEvent.Set();
            _pauseEvent.Set();
            // Waits with no timeout until the worker's current pass has ended.
            _thread.Join();
        }

        #endregion
    }
}
