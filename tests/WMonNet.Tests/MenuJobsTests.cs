using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using BoardSim;
using PcProtLibrary;
using WMonNet.Controller;
using Xunit;

namespace WMonNet.Tests
{
    // FormWMon's File > Save descriptor and Tools > Parameter backup, against the board stand-in over Modbus TCP.
    public class MenuJobsTests
    {
        static readonly string Dictionary = Path.Combine(ModbusProtocolTests.BoardDir, "dictionary.xml");

        [Fact]
        public void SavedDescriptorHoldsTheCurrentValuesAndTheNewEntry()
        {
            var board = new Board();
            var dict = new List<GesVar>();
            board.LoadXmlDataDict(Dictionary, dict);
            board.fillFromDictionary(dict, true, true);
            board.parList.Search(66).setValue(new ushort[] { 1505 }, 0);   // read from the board: Speed reference, multiplier 0.1
            board.parList.Add(new GesVar(99, 7, TVarDef.TYPE_USHORT) { IsParameter = true });
            string copy = Path.GetTempFileName();
            File.Copy(Dictionary, copy, true);
            var wmon = (FormWMon)FormatterServices.GetUninitializedObject(typeof(FormWMon));
            GC.SuppressFinalize(wmon);

            typeof(FormWMon).GetMethod("updateXmlFrom", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(wmon, new object[] { copy, board.parList, dict, true });

            var saved = new List<GesVar>();
            new Board().LoadXmlDataDict(copy, saved);
            Assert.Equal(1505, saved.Search(66).value);
            Assert.Equal(7, saved.Search(99).value);
            Assert.True(saved.Search(99).IsParameter);
            Assert.Equal(2047, saved.Search(70).value);   // the last parItem keeps its own Id
            File.Delete(copy);
        }

        [Fact]
        public void ParameterBackupRoundTripsThroughTheRestore()
        {
            var state = new BoardState(Dictionary) { Log = TextWriter.Null };
            var server = new ModbusServer(state, 1);
            server.Start(0);
            state.Holding[2] = 3456;
            string backup = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            FormWMon form = null;
            try
            {
                string cwd = Environment.CurrentDirectory;
                Environment.CurrentDirectory = Path.GetDirectoryName(Path.GetDirectoryName(ModbusProtocolTests.BoardDir));
                try { form = new FormWMon(); }
                finally { Environment.CurrentDirectory = cwd; }
                ((ToolStripComboBox)Field(form, "toolStripComboBoxBoard")).SelectedIndex = 0;
                ((TcpIpInfo)Field(form, "tcp")).port = (ushort)server.Port;
                form.GetType().GetMethod("Connect", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(bool) }, null).Invoke(form, new object[] { true });
                Board board = ((BoardWrapper)Field(form, "bw")).Board;
                Assert.True(WaitFor(() => board.Protocol.Opened));

                // The user answers the save dialog with the backup's path.
                var timer = new Timer { Interval = 200, Enabled = true };
                timer.Tick += (s, e) => AnswerFileDialog(backup);
                form.GetType().GetMethod("uploadToolStripMenuItem_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
                timer.Dispose();
                state.Holding[2] = 1000;
                state.Holding[1] = 1;

                using (var bar = new FormProgressBar())
                    bar.DownloadParameter(null, null, board, backup, null);

                Assert.Equal(new ushort[] { 500, 3456 }, new[] { state.Holding[1], state.Holding[2] });
            }
            finally
            {
                if (form != null)
                {
                    form.Stop();
                    ((BoardWrapper)Field(form, "bw")).Board.Protocol?.Close();
                    form.Dispose();
                }
                server.Stop();
                File.Delete(backup);
            }
        }

        static object Field(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        // Mono's file dialog is a form of its own: the editable box takes the file name, Save accepts it.
        static void AnswerFileDialog(string path)
        {
            Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => !(f is FormWMon));
            if (dialog == null)
                return;
            All(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
            All(dialog).OfType<Button>().First(b => b.Text == "Save").PerformClick();
        }

        static IEnumerable<Control> All(Control c)
        {
            return c.Controls.Cast<Control>().SelectMany(i => new[] { i }.Concat(All(i)));
        }

        static bool WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 250 && !done(); i++)
                System.Threading.Thread.Sleep(20);
            return done();
        }
    }
}
