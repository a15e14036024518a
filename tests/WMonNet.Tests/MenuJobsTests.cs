using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PcProtLibrary;
using Xunit;
using static WMonNet.Tests.StandIn;

namespace WMonNet.Tests
{
    // FormWMon's File > Save descriptor and Tools > Parameter backup, against the board stand-in over Modbus TCP.
    public class MenuJobsTests
    {
        [Fact]
        public void SavedDescriptorHoldsTheCurrentValuesAndTheNewEntry()
        {
            var board = new Board();
            var dict = Load(board);
            board.parList.Search(66).setValue(new ushort[] { 1505 }, 0);   // read from the board: Speed reference, multiplier 0.1
            board.parList.Add(new GesVar(99, 7, TVarDef.TYPE_USHORT) { IsParameter = true });
            string copy = Path.GetTempFileName();
            File.Copy(Dictionary, copy, true);

            Call(BareWMon(), "updateXmlFrom", copy, board.parList, dict, true);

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
            var sim = new StandIn(false);
            var state = sim.State;
            state.Holding[2] = 3456;
            string backup = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                var form = sim.Connect();
                Board board = sim.FormBoard;
                Assert.True(Wait(() => board.Protocol.Opened));

                // A backup to a folder where no file can be made is reported as failed.
                string shown = null;
                var timer = new Timer { Interval = 200, Enabled = true };
                timer.Tick += (s, e) => { shown = CloseMessageBox() ?? shown; if (shown == null) AnswerFileDialog("/proc/" + Guid.NewGuid() + ".xml"); };
                Call(form, "uploadToolStripMenuItem_Click", null, EventArgs.Empty);
                timer.Dispose();
                Assert.Equal("Error", shown);

                // The user answers the save dialog with the backup's path.
                timer = new Timer { Interval = 200, Enabled = true };
                timer.Tick += (s, e) => AnswerFileDialog(backup);
                Call(form, "uploadToolStripMenuItem_Click", null, EventArgs.Empty);
                timer.Dispose();
                state.Holding[2] = 1000;
                state.Holding[1] = 1;

                using (var bar = new FormProgressBar())
                    bar.DownloadParameter(null, null, board, backup, null);

                Assert.Equal(new ushort[] { 500, 3456 }, new[] { state.Holding[1], state.Holding[2] });
            }
            finally
            {
                sim.Dispose();
                File.Delete(backup);
            }
        }

        // Tools > Show log > a Binary file, on a board profile without plug-ins, ends without an error.
        [Fact]
        public void BinaryFileWithoutPlugins()
        {
            using (var sim = new StandIn(false))
            {
                var form = sim.Connect();
                Assert.True(Wait(() => sim.FormBoard.Protocol.Opened));
                ((TBoard)((ToolStripComboBox)Field(form, "toolStripComboBoxBoard")).SelectedItem).Plugins = null;

                Call(form, "ReadFileToolStripMenuItem_Click", new ToolStripMenuItem("Event log"), EventArgs.Empty);
            }
        }

        // Mono's message box is a form of its own: its title is returned, OK closes it.
        static string CloseMessageBox()
        {
            Form box = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.GetType().Name == "MessageBoxForm");
            if (box == null)
                return null;
            box.DialogResult = DialogResult.OK;
            return box.Text;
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
    }
}
