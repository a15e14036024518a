using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using PcProtLibrary;
using Xunit;

namespace WMonNet.Tests
{
    // The board's commands (dictionary cmdTable): the Commands window over ModbusProtocol against the
    // board stand-in, and a command script resolved against them.
    public class CommandsTests : IDisposable
    {
        readonly StandIn sim = new StandIn();
        readonly DscCommandList commands = new DscCommandList();

        public CommandsTests()
        {
            sim.Board.CmdList.ForEach(c => commands.Add(new DscCommand(ref c)));
        }

        public void Dispose() => sim.Dispose();

        class Commands : FormCommands
        {
            public Commands(DscCommandList commands, Board board) : base(commands, board, "Commands") { }
            public Task<bool> Run(int row) { return Execute(row); }
        }

        [Fact]
        public async Task CommandsWindowExecutesTheCommandOnTheBoard()
        {
            using (var form = new Commands(commands, sim.Board))
            {
                commands[1].cmd.parValue[0] = 1234;     // Set speed (bitCmd 2)

                // Execute ends on the window's thread, so its messages are pumped meanwhile.
                Task<bool> run = form.Run(1);
                while (!run.IsCompleted)
                    Application.DoEvents();
                Assert.True(await run);

                Assert.Equal(0, commands[1].cmd.answer);
                Assert.Equal(1234, sim.State.Input[2]);     // Target RPM
            }
        }

        [Fact]
        public void ScriptResolvesItsCommandsByBitCmd()
        {
            string script = Path.GetTempFileName();
            File.WriteAllText(script, "<scriptCmd><Commands><cmdItem Id=\"2\"/><cmdItem Id=\"99\"/><cmdItem Id=\"1\"/></Commands></scriptCmd>");
            var found = new DscCommandList();

            StandIn.Call(StandIn.BareWMon(), "LoadXmlCommandScript", script, found, commands);

            Assert.Equal(new[] { "Set speed", "Reset alarms" }, found.Select(c => c.cmd.commandName));
        }
    }
}
