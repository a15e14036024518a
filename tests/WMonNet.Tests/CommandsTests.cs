using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using BoardSim;
using PcProtLibrary;
using Xunit;

namespace WMonNet.Tests
{
    // The board's commands (dictionary cmdTable): the Commands window over ModbusProtocol against the
    // board stand-in, and a command script resolved against them.
    public class CommandsTests : IDisposable
    {
        readonly BoardState state = new BoardState(Path.Combine(ModbusProtocolTests.BoardDir, "dictionary.xml")) { Log = TextWriter.Null };
        readonly ModbusServer server;
        readonly Board board = new Board();
        readonly DscCommandList commands = new DscCommandList();

        public CommandsTests()
        {
            server = new ModbusServer(state, 1);
            server.Start(0);
            board.Protocol = new ModbusProtocol();
            board.Protocol.Connect("127.0.0.1", server.Port, Parity.None, true);
            for (int i = 0; i < 100 && !board.Protocol.Opened; i++)
                Thread.Sleep(20);
            board.LoadXmlDataDict(Path.Combine(ModbusProtocolTests.BoardDir, "dictionary.xml"), new List<GesVar>());
            board.CmdList.ForEach(c => commands.Add(new DscCommand(ref c)));
        }

        public void Dispose()
        {
            board.Protocol.Close();
            server.Stop();
        }

        class Commands : FormCommands
        {
            public Commands(DscCommandList commands, Board board) : base(commands, board, "Commands") { }
            public Task<bool> Run(int row) { return Execute(row); }
        }

        [Fact]
        public async Task CommandsWindowExecutesTheCommandOnTheBoard()
        {
            using (var form = new Commands(commands, board))
            {
                commands[1].cmd.parValue[0] = 1234;     // Set speed (bitCmd 2)

                // Execute ends on the window's thread, so its messages are pumped meanwhile.
                Task<bool> run = form.Run(1);
                while (!run.IsCompleted)
                    Application.DoEvents();
                Assert.True(await run);

                Assert.Equal(0, commands[1].cmd.answer);
                Assert.Equal(1234, state.Input[2]);     // Target RPM
            }
        }

        [Fact]
        public void ScriptResolvesItsCommandsByBitCmd()
        {
            string script = Path.GetTempFileName();
            File.WriteAllText(script, "<scriptCmd><Commands><cmdItem Id=\"2\"/><cmdItem Id=\"99\"/><cmdItem Id=\"1\"/></Commands></scriptCmd>");
            var wmon = (FormWMon)FormatterServices.GetUninitializedObject(typeof(FormWMon));
            GC.SuppressFinalize(wmon);
            var found = new DscCommandList();

            typeof(FormWMon).GetMethod("LoadXmlCommandScript", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(wmon, new object[] { script, found, commands });

            Assert.Equal(new[] { "Set speed", "Reset alarms" }, found.Select(c => c.cmd.commandName));
        }
    }
}
