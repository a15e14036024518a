using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BrightIdeasSoftware;
using PcProtLibrary;
using WeifenLuo.WinFormsUI.Docking;
using WMonNet.Controller;
using Xunit;
using static WMonNet.Tests.StandIn;

namespace WMonNet.Tests
{
    // WMonNet's IO windows, graph, oscilloscope, layout, board translations and recorder, against the
    // board stand-in over Modbus TCP.
    public class MonitorTests : IDisposable
    {
        readonly StandIn sim = new StandIn();
        BoardSim.BoardState state => sim.State;
        Board board => sim.Board;

        public void Dispose() => sim.Dispose();

        [Fact]
        public void IoWindowsArePolledByIdAndWriteAToggleAndAnAnalogOutput()
        {
            var formDO = new FormDO("DO", true) { Board = board };
            var formAO = new FormAO("AO", true) { Board = board };
            var formAI = new FormAI("AI", false) { Board = board };
            formDO.IoList = board.DOList;
            formAO.IoList = board.AOList;
            formAI.IoList = board.AIList;
            board.initBoardInfo();
            // The second call is deliberate: the count of three below also covers a repeated init.
            board.initBoardInfo();
            state.DO[2] = true;
            state.AI[101] = 333;

            // DO 2 and AI 101 were set on the board before this refresh, which gives the middle 1
            // and the 333 below.
            Assert.True(board.Protocol.RefreshAll(1));

            Assert.Equal(3, board.DOList.Count);
            Assert.Equal(new[] { 0, 1, 1 }, board.DOList.Select(o => o.value));
            Assert.Equal(new[] { 512, 333 }, board.AIList.Select(o => o.value));
            ((OLVColumn)Field(formDO, "olvColumnValue", typeof(FormDIO))).AspectPutter(board.DOList[0], true);
            ((OLVColumn)Field(formAO, "olvColumnValue", typeof(FormAnalog))).AspectPutter(board.AOList[0], 777);
            Assert.True(state.DO[1]);
            Assert.Equal(777, state.AO[110]);
            // The local value is cleared so the 777 below has to be read back from the board.
            board.AOList[0].value = 0;
            Assert.True(board.Protocol.Read(1, board.AOList));
            Assert.Equal(777, board.AOList[0].value);
        }

        [Fact]
        public void GraphDrawsTheConfiguredVariablesAndAColouredOne()
        {
            var settings = Properties.Settings.Default;
            // These are user settings and Save writes them out. The finally block puts back the
            // values saved here so other runs see what they had before.
            int[] saved = { settings.idVar1, settings.idVar2, settings.PollingInterval };
            try
            {
                using (var conf = new FormConfGraph(board.varList))
                {
                    conf.Show();
                    ((ComboBox)Field(conf, "comboBox1")).SelectedItem = board.varList.Search(2);
                    ((ComboBox)Field(conf, "comboBox2")).SelectedItem = board.varList.Search(3);
                    ((NumericUpDown)Field(conf, "pollingInterval")).Value = 350;
                    // The OK handler is what copies the combo and polling choices into the
                    // settings that are checked next.
                    Call(conf, "buttonOk_Click", null, EventArgs.Empty);
                }
                Assert.Equal(new[] { 2, 3, 350 }, new[] { settings.idVar1, settings.idVar2, settings.PollingInterval });
                var bw = new BoardWrapper(board);
                var graph = new FormGraph { Board = bw };
                bw.Vars.search(13).Color = System.Drawing.Color.Red;
                graph.AddItem(bw.Vars.search(13));
                Assert.True(board.Protocol.RefreshAll(1));
                graph.addDataChartDel();

                // There are three series, one point each from a single refresh: idVar1 (2), idVar2
                // (3) and the added variable 13.
                Assert.Equal(new[] { 1500.0, 1495, 2300 }, graph.plot1.Model.Series.Cast<OxyPlot.Series.LineSeries>().Select(s => s.Points.Single().Y));
            }
            finally
            {
                settings.idVar1 = saved[0];
                settings.idVar2 = saved[1];
                settings.PollingInterval = saved[2];
                settings.Save();
            }
        }

        [Fact]
        public void GraphChartsVariablesAddedLaterWithTheirAxisColours()
        {
            var settings = Properties.Settings.Default;
            int saved = settings.idVar1;
            try
            {
                settings.idVar1 = 10;   // Error 1, a variable with no unit
                var bw = new BoardWrapper(board);
                var graph = new FormGraph { Board = bw };
                var series = graph.plot1.Model.Series;
                int configured = series.Count;
                // The first series holds a full history window: two points past the cutoff.
                var first = (OxyPlot.Series.LineSeries)series[0];
                first.Points.Add(new OxyPlot.DataPoint(OxyPlot.Axes.DateTimeAxis.ToDouble(DateTime.Now.AddHours(-2)), 0));
                first.Points.Add(new OxyPlot.DataPoint(OxyPlot.Axes.DateTimeAxis.ToDouble(DateTime.Now.AddHours(-1)), 0));
                ((GesVar)bw.Vars.search(11)).MeasureUnit = "%";
                bw.Vars.search(0).Color = System.Drawing.Color.Red;   // Version, id 0: not charted

                graph.AddItem(bw.Vars.search(0));
                foreach (int id in new[] { 2, 5, 7, 11, 15, 22, 23, 30 })   // eight units, no colour of their own
                    graph.AddItem(bw.Vars.search(id));
                // The colour is changed after the series exists. The assertions below need it to
                // stay a concrete colour after Repaint.
                bw.Vars.search(2).Color = System.Drawing.Color.Red;
                graph.Repaint();
                Assert.True(board.Protocol.RefreshAll(1));
                graph.addDataChartDel();

                var added = series.Skip(configured).Cast<OxyPlot.Series.LineSeries>().ToList();
                // Id 0 adds no series, so only the eight from the loop are counted. The first of
                // them is id 2, whose single point is 1500.
                Assert.Equal(8, added.Count);
                Assert.Equal(1500.0, added[0].Points.Single().Y);
                Assert.All(added, s => Assert.Single(s.Points));
                // None of these variables has a colour of its own, yet each series must end up
                // with a fixed colour rather than Automatic.
                Assert.All(added, s => Assert.NotEqual(OxyPlot.OxyColors.Automatic, s.Color));
            }
            finally
            {
                settings.idVar1 = saved;
                settings.Save();
            }
        }

        [Fact]
        public void VariablesWindowCancelsAnEditBeforeTheBoardHasAProtocol()
        {
            var rows = new BoardWrapper(board).Vars;
            // A new Board has no protocol yet, which is the case under test.
            var vars = new FormVar("Variables", true) { Board = new Board() };
            vars.VarList = rows;
            var edit = new CellEditEventArgs();
            typeof(CellEditEventArgs).GetProperty("Column").SetValue(edit, Field(vars, "olvColumnValue", typeof(FormVarParameter)));
            typeof(CellEditEventArgs).GetProperty("RowObject").SetValue(edit, rows[2]);

            typeof(FormVarParameter).GetMethod("objectListView1_CellEditStarting", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(vars, new object[] { null, edit });

            Assert.True(edit.Cancel);
        }

        [Fact]
        public void OscilloscopeHandlersWaitForARecordThenDrawItAndItsSpectrum()
        {
            var form = sim.Connect();
            var osc = (FormOscilloscope)Field(form, "formOscilloscope");
            osc.Show((DockPanel)Field(form, "dockPanel1"));
            ((CheckBox)Field(osc, "checkBoxFFT")).Checked = true;
            // Export runs before any header or record exists; the test only requires that it does
            // not throw.
            Call(osc, "exportAsCSVToolStripMenuItem_Click", null, EventArgs.Empty);
            osc.Header = new List<FormWMon.Header> { new FormWMon.Header { Label = "Speed", UM = "rpm", Size = 16 } };
            // Eight samples alternate 10 and 20. Their mean is 15, and with no other period in the
            // signal, bins 1 to 3 are zero.
            osc.Records = Enumerable.Range(0, 8).Select(i => new FormWMon.Record { i % 2 == 0 ? 10 : 20 }).ToList();

            Call(osc, "checkBoxFFT_CheckedChanged", null, EventArgs.Empty);

            Assert.Equal(8, ((OxyPlot.Series.LineSeries)osc.plot1.Model.Series[0]).Points.Count);
            var dft = (FormOscilloscope)Field(osc, "formDFT");
            var spectrum = (OxyPlot.Series.LineSeries)dft.plot1.Model.Series[0];
            Assert.Equal(new[] { 15.0, 0, 0, 0 }, spectrum.Points.Select(p => Math.Round(p.Y, 3)).Take(4));

            // Live refresh: sixteen records halve the bin width; then a poll with no records.
            var live = Enumerable.Range(0, 16).Select(i => new FormWMon.Record { i % 2 == 0 ? 10 : 20 }).ToList();
            Call(osc, "backgroundWorker1_ProgressChanged", null, new System.ComponentModel.ProgressChangedEventArgs(0, live));
            // With sixteen records the bin width is 15000 / 16 = 937.5, half the 1875 it was with
            // eight.
            Assert.Equal(15000.0 / 16, spectrum.Points[1].X);
            Call(osc, "backgroundWorker1_ProgressChanged", null, new System.ComponentModel.ProgressChangedEventArgs(0, new List<FormWMon.Record>()));
            // A poll that returns no records empties the spectrum rather than keeping the previous
            // one.
            Assert.Empty(spectrum.Points);
            dft.Dispose();
        }

        [Fact]
        public void IoMenuShowsAfterInitAndTheRecordIsClosedOnDisconnect()
        {
            var form = sim.Connect();
            object recorder = null;
            Assert.True(Wait(() => ((ToolStripMenuItem)Field(form, "iOToolStripMenuItem")).Available));
            Assert.True(Wait(() => (recorder = Field(form, "recorder")) != null && Field(recorder, "writer") != null));
            var file = (FileStream)((StreamWriter)Field(recorder, "writer")).BaseStream;
            // The header comes before the first polled row; wait for a row before disconnecting.
            Assert.True(Wait(() => { using (var reader = new StreamReader(new FileStream(file.Name, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))) return reader.ReadToEnd().Count(c => c == '\n') >= 2; }));

            // The form is connected at this point, so this click disconnects, and that must close
            // the recorder's writer.
            Call(form, "toolStripButtonConnect_Click", null, EventArgs.Empty);

            Assert.True(Wait(() => Field(recorder, "writer") == null));
            string[] lines = File.ReadAllLines(file.Name);
            Assert.StartsWith("time;Version;Model;Target RPM", lines[0]);
            // Field 3 is the Target RPM column from the header above.
            Assert.Equal("1500", lines[1].Split(';')[3]);
            File.Delete(file.Name);
        }

        [Fact]
        public void LayoutSaveAndRestoreKeepTheOscilloscopeOnce()
        {
            var form = sim.Connect();
            var panel = (DockPanel)Field(form, "dockPanel1");
            var osc = (FormOscilloscope)Field(form, "formOscilloscope");
            var tboard = (TBoard)((ToolStripComboBox)Field(form, "toolStripComboBoxBoard")).SelectedItem;
            osc.Show(panel, DockState.Document);
            var spectrum = new FormOscilloscope();
            spectrum.Show(panel, DockState.Document);

            form.Save(tboard);
            // After the round trip, the original oscilloscope must be back in the same panel as a
            // document, and the second one must not be restored.
            form.Restore(tboard);

            Assert.Same(panel, osc.DockPanel);
            Assert.Equal(DockState.Document, osc.DockState);
            Assert.Null(spectrum.DockPanel);
        }

        [Fact]
        public void BoardTextsAreTranslatedFromThePoCatalogues()
        {
            var tboard = new TBoard(Path.Combine(BoardDir, "dictionary.xml"), null) { boardPath = BoardDir };
            var it = new CultureInfo("it-IT");

            Assert.Equal("Giri minimi", Gettext.MachineStrings.T(tboard, it, "Min speed"));
            Assert.Equal("Giri richiesti", Gettext.MachineStrings.T(tboard, it, "Target RPM"));
            // A text with no entry in the catalogue is expected back unchanged.
            Assert.Equal("Model", Gettext.MachineStrings.T(tboard, it, "Model"));
        }
    }
}
