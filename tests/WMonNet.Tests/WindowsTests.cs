using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using BoardSim;
using PcProtLibrary;
using WMonNet.Controller;
using Xunit;

namespace WMonNet.Tests
{
    // WMonNet's Lua terminal, progress, and unit windows against the board stand-in over Modbus TCP.
    public class WindowsTests : IDisposable
    {
        readonly BoardState state = new BoardState(Path.Combine(ModbusProtocolTests.BoardDir, "dictionary.xml")) { Log = TextWriter.Null };
        readonly ModbusServer server;
        readonly Board board = new Board();

        public WindowsTests()
        {
            server = new ModbusServer(state, 1);
            server.Start(0);
            board.Protocol = new ModbusProtocol();
            board.Protocol.Connect("127.0.0.1", server.Port, Parity.None, true);
            for (int i = 0; i < 100 && !board.Protocol.Opened; i++)
                Thread.Sleep(20);
            var dict = new List<GesVar>();
            board.LoadXmlDataDict(Path.Combine(ModbusProtocolTests.BoardDir, "dictionary.xml"), dict);
            board.fillFromDictionary(dict, true, true);
        }

        public void Dispose()
        {
            board.Protocol.Close();
            server.Stop();
        }

        static bool WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 250 && !done(); i++)
                Thread.Sleep(20);
            return done();
        }

        [Fact]
        public void LuaScriptReadsAParameterAndWritesAnother()
        {
            string script = Path.GetTempFileName();
            File.WriteAllText(script, "delay(10)\nlog('start')\nMax_speed = Min_speed.Value + 1000\n");
            var terminal = new FormTerminal { formLog = new FormLog() };
            terminal.Board = board;
            terminal.LoadScript(script);

            terminal.RunCode();

            Assert.True(WaitFor(() => state.Holding[2] == 1500));
        }

        [Fact]
        public void ReadFileReturnsTheBoardsFile()
        {
            using (var bar = new FormProgressBar())
            {
                Stream file = bar.ReadFile(null, board, board.FileList.Single(f => f.FileName == "readme.txt"));

                string expected = File.ReadAllText(Path.Combine(ModbusProtocolTests.BoardDir, "files/readme.txt"));
                Assert.Equal(expected, new StreamReader(file).ReadToEnd().TrimEnd('\0'));
            }
        }

        class ReversingPlugin : IPluginEvent
        {
            public void BeforeUpdateParameter(TBoard dscBoard, Board board, IList<GesVar> parameters)
            {
                var reversed = parameters.Where(p => p.idVar != 1).Reverse().ToList();
                parameters.Clear();
                reversed.ForEach(parameters.Add);
            }

            public void BeforeWriteParameter(TBoard dscBoard, Board board, GesVar parameter) { }
        }

        [Fact]
        public void DownloadParameterWritesTheBackupInThePluginsOrder()
        {
            // Max speed twice: the value that ends on the board tells the order of the writes.
            string backup = Path.GetTempFileName();
            File.WriteAllText(backup, "<?xml version=\"1.0\"?><parameters><info/><board/>"
                + "<parameter id=\"1\" name=\"Min speed\">600</parameter><parameter id=\"2\" name=\"Max speed\">3500</parameter>"
                + "<parameter id=\"2\" name=\"Max speed\">3600</parameter><parameter id=\"5\" name=\"Polar couples\">6</parameter></parameters>");
            var plugins = new List<Plugin> { new Plugin { Events = new ReversingPlugin() } };

            using (var bar = new FormProgressBar())
                bar.DownloadParameter(null, null, board, backup, plugins);

            Assert.Equal(new ushort[] { 500, 3500, 6 }, new[] { state.Holding[1], state.Holding[2], state.Holding[5] });
        }

        [Fact]
        public void FormUnitsFindsTheUnitWithItsModel()
        {
            using (var units = new FormUnits(board.Protocol, board.varList.Search(1), null))
            {
                var row = units.ReadUnit(1);

                Assert.Equal(new[] { "1", "SFD2066-MOT", "01.02", "8294" }, row.SubItems.Cast<System.Windows.Forms.ListViewItem.ListViewSubItem>().Take(4).Select(s => s.Text));
            }
        }
    }
}
