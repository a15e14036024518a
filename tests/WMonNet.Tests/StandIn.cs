using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using BoardSim;
using PcProtLibrary;
using WMonNet.Controller;

namespace WMonNet.Tests
{
    // The setup the tests share: the board stand-in (stubs/BoardSim, unit 1) over Modbus TCP on a free
    // loopback port, the sample board's dictionary, WMonNet's main window joined to it, and reflection.
    sealed class StandIn : IDisposable
    {
        internal static readonly string BoardDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
            "../../../../../004_WMonNet/Boards/SFD2066-MOT"));
        internal static readonly string Dictionary = Path.Combine(BoardDir, "dictionary.xml");
        internal readonly BoardState State = NewState();
        internal readonly ModbusServer Server;
        internal readonly Board Board = new Board();
        internal readonly List<GesVar> Dict;
        internal FormWMon Form;

        // connect: Board gets a ModbusProtocol connected to the stand-in and the dictionary.
        internal StandIn(bool connect = true)
        {
            Server = new ModbusServer(State, 1);
            Server.Start(0);
            if (!connect)
                return;
            Board.Protocol = new ModbusProtocol();
            // The TCP connect runs in the background.
            Board.Protocol.Connect("127.0.0.1", Server.Port, Parity.None, true);
            for (int i = 0; i < 100 && !Board.Protocol.Opened; i++)
                Thread.Sleep(20);
            Dict = Load(Board);
        }

        public void Dispose()
        {
            if (Form != null)
            {
                // The poller may wait on the window (the chart's Invoke), so the window keeps pumping.
                var stop = System.Threading.Tasks.Task.Run(() => Form.Stop());
                while (!stop.Wait(20))
                    Application.DoEvents();
                ((Recorder)Field(Form, "recorder"))?.Close();   // its file is named by the second
                FormBoard.Protocol?.Close();
                Form.Dispose();
            }
            Board.Protocol?.Close();
            Server.Stop();
        }

        internal static BoardState NewState() => new BoardState(Dictionary) { Log = TextWriter.Null };

        internal static List<GesVar> Load(Board board)
        {
            var dict = new List<GesVar>();
            board.LoadXmlDataDict(Dictionary, dict);
            board.fillFromDictionary(dict, true, true);
            return dict;
        }

        // The main window on the sample board (the only one in the Boards folder of the working directory), connected by TCP.
        internal FormWMon Connect(int unit = 1)
        {
            Start(unit);
            ((TcpIpInfo)Field(Form, "tcp")).port = (ushort)Server.Port;
            Call(Form, "Connect", true);
            return Form;
        }

        // The main window started (as the program does) with the sample board chosen, not connected.
        internal FormWMon Start(int unit = 1)
        {
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Path.GetDirectoryName(Path.GetDirectoryName(BoardDir));
            try { Form = new FormWMon(); }
            finally { Environment.CurrentDirectory = cwd; }
            ((ToolStripNumericUpDown)Field(Form, "toolStripUnit")).Value = unit;
            ((ToolStripComboBox)Field(Form, "toolStripComboBoxBoard")).SelectedIndex = 0;
            return Form;
        }

        internal Board FormBoard => ((BoardWrapper)Field(Form, "bw")).Board;

        // A FormWMon without its window, for its methods that use no control.
        internal static FormWMon BareWMon()
        {
            var wmon = (FormWMon)FormatterServices.GetUninitializedObject(typeof(FormWMon));
            GC.SuppressFinalize(wmon);
            return wmon;
        }

        internal static object Field(object o, string name, Type type = null)
        {
            return (type ?? o.GetType()).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        internal static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance, null,
                args.Select(a => a == null ? typeof(object) : a.GetType()).ToArray(), null).Invoke(o, args);
        }

        // Waits up to 5 s, pumping the window messages.
        internal static bool Wait(Func<bool> done)
        {
            for (int i = 0; i < 250 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return done();
        }
    }
}
