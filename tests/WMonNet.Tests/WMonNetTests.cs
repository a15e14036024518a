using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PcProtLibrary;
using WMonNet.Controller;
using Xunit;
using static WMonNet.Tests.StandIn;

namespace WMonNet.Tests
{
    // WMonNet's main window joined to the board stand-in over Modbus TCP (Setup > TCP/IP, connect), and the login.
    public class WMonNetTests : IDisposable
    {
        readonly StandIn sim = new StandIn(false);

        public void Dispose() => sim.Dispose();

        [Fact]
        public void ConnectReadsTheBoardInfoAndPollsItsVariables()
        {
            sim.State.Input[3] = 1234;

            sim.Connect();

            Assert.True(Wait(() => sim.FormBoard.info != null && sim.FormBoard.info.Vendor == "BoardSim"));
            Assert.True(Wait(() => sim.FormBoard.varList.Search(3).value == 1234));
        }

        // The first board selection finds the ModbusProtocol that Connect reuses: config.xml's write delay
        // is in force, and a unit that does not answer shows cleared values, not the dictionary's.
        [Fact]
        public void FirstSelectionAndConnectShareTheProtocol()
        {
            sim.Connect(2);

            Assert.Equal(20, ((ModbusProtocol)sim.FormBoard.Protocol).WriteParamMsDelay);
            Assert.True(Wait(() => sim.FormBoard.varList.Search(3).value == 0));
        }

        // The TCP link that Connect saved is the Port list's choice at the next start, and Connect reaches
        // the board through it; Pause trace (isChartTrace false) keeps the polled values off the chart.
        [Fact]
        public void SavedTcpLinkAtTheNextStartAndPauseTrace()
        {
            var settings = Properties.Settings.Default;
            settings.ComPortName = "127.0.0.1";
            settings.BaudRate = sim.Server.Port;
            settings.DeviceId = 1;
            settings.idVar1 = 3;
            settings.isChartTrace = false;
            try
            {
                var form = sim.Start();
                form.Show();
                var port = (ToolStripComboBox)Field(form, "cbSerialPort");
                Assert.Equal("TCP:127.0.0.1:" + sim.Server.Port, port.SelectedItem.ToString());

                Call(form, "toolStripButtonConnect_Click", null, EventArgs.Empty);
                var chart = ((FormGraph)Field(form, "formGraph")).plot1.Model.Series;
                Assert.True(Wait(() => sim.FormBoard.Protocol.Statistics?.Total > 20));
                Assert.Empty(((OxyPlot.Series.LineSeries)chart[0]).Points);

                settings.isChartTrace = true;
                Assert.True(Wait(() => ((OxyPlot.Series.LineSeries)chart[0]).Points.Any(p => p.Y == 1495)));
            }
            finally
            {
                settings.Reset();
            }
        }

        [Fact]
        public void ParameterEditWritesThroughToTheBoard()
        {
            var form = sim.Connect();
            Assert.True(Wait(() => sim.FormBoard.Protocol.Opened));
            var formParameter = Field(form, "formParameter");
            var column = (BrightIdeasSoftware.OLVColumn)Field(formParameter, "olvColumnValue", typeof(FormVarParameter));
            var maxSpeed = ((BoardWrapper)Field(form, "bw")).Pars.search(2);

            column.AspectPutter(maxSpeed, 3500);

            Assert.Equal(3500, sim.State.Holding[2]);
            Assert.Equal(3500, ((GesVar)maxSpeed).value);
        }

        // A native library next to the plug-in is skipped; the plug-in still loads.
        [Fact]
        public void PluginFolderWithANativeLibrary()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ALDATEC.dll"), Path.Combine(dir, "ALDATEC.dll"));
                File.WriteAllBytes(Path.Combine(dir, "native.dll"), new byte[] { 0x4D, 0x5A, 0x90, 0, 3, 0, 0, 0 });

                var plugins = PluginsLoader.Load(dir);

                Assert.Single(plugins);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        // The default layout (no saved one) of a board with digital outputs but no digital inputs.
        [Fact]
        public void DefaultLayoutWithOutputsButNoInputs()
        {
            var form = sim.Start();
            sim.FormBoard.DOList.Add(new GesIO(1, true));
            var noLayout = new TBoard(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "dictionary.xml"), null);
            try
            {
                form.Restore(noLayout);

                Assert.NotNull(((FormDO)Field(form, "formDO")).DockPanel);
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(PathUtils.Configuration("forms.xml", noLayout)));
            }
        }

        [Fact]
        public void LoginRefusesAWrongPasswordAndExitEndsIt()
        {
            var profile = new TProfile { Users = new List<TUser> { new TUser { Name = "admin", pswd = "adm456", lev = 10000 } } };
            var gesBoard = new TGesBoard(profile);
            var answers = new Queue<string>(new[] { "wrong", null });
            // The user answers the dialogs: a wrong password, OK on the refusal, then Exit.
            var timer = new Timer { Interval = 100, Enabled = true };
            timer.Tick += (s, e) =>
            {
                Form open = Application.OpenForms.Cast<Form>().LastOrDefault();
                if (open is FormLogin && answers.Count > 0)
                {
                    string pswd = answers.Dequeue();
                    open.Controls["userName"].Text = "admin";
                    open.Controls["userPassword"].Text = pswd;
                    open.DialogResult = pswd == null ? DialogResult.Cancel : DialogResult.OK;
                }
                else if (open != null && !(open is FormLogin))
                    open.DialogResult = DialogResult.OK;
            };

            Assert.Throws<UnauthorizedAccessException>(() => gesBoard.FindBoard());
            timer.Dispose();

            Assert.Null(gesBoard.user);
        }
    }
}
