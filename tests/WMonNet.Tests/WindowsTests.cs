using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PcProtLibrary;
using WMonNet.Controller;
using Xunit;

namespace WMonNet.Tests
{
    // WMonNet's Lua terminal, progress, and unit windows against the board stand-in over Modbus TCP.
    public class WindowsTests : IDisposable
    {
        readonly StandIn sim = new StandIn();

        public void Dispose() => sim.Dispose();

        [Fact]
        public void LuaScriptReadsAParameterAndWritesAnother()
        {
            string script = Path.GetTempFileName();
            // Min_speed reads 500 from the board, so the script writes 500 + 1000 = 1500 to
            // Max_speed, which is holding register 2.
            File.WriteAllText(script, "delay(10)\nlog('start')\nMax_speed = Min_speed.Value + 1000\n");
            var terminal = new FormTerminal { formLog = new FormLog() };
            terminal.Board = sim.Board;
            terminal.LoadScript(script);

            terminal.RunCode();

            Assert.True(StandIn.Wait(() => sim.State.Holding[2] == 1500));
        }

        [Fact]
        public void LuaScriptErrorReachesTheLogWindow()
        {
            string script = Path.GetTempFileName();
            // The doubled '=' is a Lua syntax error, so the failure should reach the log window's
            // text box as an exception message.
            File.WriteAllText(script, "Max_speed = = 1\n");
            var log = new FormLog();
            var terminal = new FormTerminal { formLog = log };
            terminal.Board = sim.Board;
            terminal.LoadScript(script);

            terminal.RunCode();

            var box = (System.Windows.Forms.TextBox)StandIn.Field(log, "textBox");
            Assert.True(StandIn.Wait(() => box.Text.Contains("Exception")));
        }

        [Fact]
        public void ReadFileReturnsTheBoardsFile()
        {
            using (var bar = new FormProgressBar())
            {
                Stream file = bar.ReadFile(null, sim.Board, sim.Board.FileList.Single(f => f.FileName == "readme.txt"));

                string expected = File.ReadAllText(Path.Combine(StandIn.BoardDir, "files/readme.txt"));
                // Trailing NUL characters are trimmed before comparing, so zero padding after the
                // file's content does not fail the match.
                Assert.Equal(expected, new StreamReader(file).ReadToEnd().TrimEnd('\0'));
            }
        }

        /// <summary>
        /// Drops parameter 1 and reverses the rest in place, because the caller goes on using the
        /// same list after the hook.
        /// </summary>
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
                bar.DownloadParameter(null, null, sim.Board, backup, plugins);

            // Backup order 1, 2 (3500), 2 (3600), 5; without 1 and reversed, the writes are 5, 2
            // (3600), 2 (3500). Register 1 keeps 500 and register 2 ends at 3500.
            Assert.Equal(new ushort[] { 500, 3500, 6 }, new[] { sim.State.Holding[1], sim.State.Holding[2], sim.State.Holding[5] });
        }

        [Fact]
        public void FormUnitsFindsTheUnitWithItsModel()
        {
            using (var units = new FormUnits(sim.Board.Protocol, sim.Board.varList.Search(1), null))
            {
                var row = units.ReadUnit(1);

                // Only the first four columns are compared.
                Assert.Equal(new[] { "1", "SFD2066-MOT", "01.02", "8294" }, row.SubItems.Cast<System.Windows.Forms.ListViewItem.ListViewSubItem>().Take(4).Select(s => s.Text));
            }
        }
    }
}
