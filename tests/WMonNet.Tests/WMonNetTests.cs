using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BoardSim;
using PcProtLibrary;
using WMonNet.Controller;
using Xunit;

namespace WMonNet.Tests
{
    // WMonNet's main window joined to the board stand-in over Modbus TCP (Setup > TCP/IP, connect), and the login.
    public class WMonNetTests : IDisposable
    {
        readonly BoardState state = new BoardState(Path.Combine(ModbusProtocolTests.BoardDir, "dictionary.xml")) { Log = TextWriter.Null };
        readonly ModbusServer server;
        FormWMon form;

        public WMonNetTests()
        {
            server = new ModbusServer(state, 1);
            server.Start(0);
        }

        public void Dispose()
        {
            if (form != null)
            {
                form.Stop();
                Board(form).Protocol?.Close();
                form.Dispose();
            }
            server.Stop();
        }

        static object Field(object o, string name, Type type = null)
        {
            return (type ?? o.GetType()).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        static void Call(object o, string name, params object[] args)
        {
            o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(o, args);
        }

        static Board Board(FormWMon f)
        {
            return ((BoardWrapper)Field(f, "bw")).Board;
        }

        // The main window on the sample board (the only one in the Boards folder of the working directory), connected by TCP.
        FormWMon Connect()
        {
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Path.GetDirectoryName(Path.GetDirectoryName(ModbusProtocolTests.BoardDir));
            try { form = new FormWMon(); }
            finally { Environment.CurrentDirectory = cwd; }
            ((ToolStripComboBox)Field(form, "toolStripComboBoxBoard")).SelectedIndex = 0;
            ((TcpIpInfo)Field(form, "tcp")).port = (ushort)server.Port;
            Call(form, "Connect", true);
            return form;
        }

        [Fact]
        public void ConnectReadsTheBoardInfoAndPollsItsVariables()
        {
            state.Input[3] = 1234;

            Connect();

            Assert.True(Wait(() => Board(form).info != null && Board(form).info.Vendor == "BoardSim"));
            Assert.True(Wait(() => Board(form).varList.Search(3).value == 1234));
        }

        [Fact]
        public void ParameterEditWritesThroughToTheBoard()
        {
            Connect();
            Assert.True(Wait(() => Board(form).Protocol.Opened));
            var formParameter = Field(form, "formParameter");
            var column = (BrightIdeasSoftware.OLVColumn)Field(formParameter, "olvColumnValue", typeof(FormVarParameter));
            var maxSpeed = ((BoardWrapper)Field(form, "bw")).Pars.search(2);

            column.AspectPutter(maxSpeed, 3500);

            Assert.Equal(3500, state.Holding[2]);
            Assert.Equal(3500, ((GesVar)maxSpeed).value);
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

        static bool Wait(Func<bool> done)
        {
            for (int i = 0; i < 250 && !done(); i++)
                System.Threading.Thread.Sleep(20);
            return done();
        }
    }
}
