using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BoardSim;
using Updater;
using Xunit;

namespace WMonNet.Tests
{
    // Mod8 over a socat pty pair. Mono's SerialPort opens a pty only when the test process runs with
    // LD_PRELOAD set to the stubs/serial library (.ci/run sets it).
    public class UpdaterTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "mod8-" + Guid.NewGuid().ToString("N"));
        readonly Process socat;
        static readonly string[] Firmware =
        {
            "S00F000068656C6C6F202020202000003C",
            "S1130000789B34CAF54F2E220ACD941E71B88D58B0",
            "S113001036866D0D858B63549E94BE2CACC67F5B77",
            "S11300207EF28F2D9903959F63D3D893DCE75277A3",
            "S11300309C84162917EC8FF1AF4A6422D367E18DB3",
            "S9030000FC",
        };

        public UpdaterTests()
        {
            Directory.CreateDirectory(dir);
            socat = Process.Start("socat", $"pty,link={dir}/pc,raw,echo=0 pty,link={dir}/board,raw,echo=0");
            while (!File.Exists(dir + "/pc") || !File.Exists(dir + "/board"))
                Thread.Sleep(50);
        }

        public void Dispose()
        {
            socat.Kill();
            socat.WaitForExit();
            Directory.Delete(dir, true);
        }

        // The board stand-in (unit 1) on the other end of the pair.
        SerialBoard StartBoard()
        {
            var board = new SerialBoard(new ModbusServer(StandIn.NewState(), 1), new Mod8Loader(1) { Log = TextWriter.Null });
            board.Start(dir + "/board");
            return board;
        }

        [Fact]
        public void FormSendsTheFileAndStartsTheApplication()
        {
            File.WriteAllLines(dir + "/fw.s19", Firmware);
            var board = StartBoard();
            // dynamic: the tests reference no WinForms assembly.
            dynamic form = new FormUpdateSW();
            form.Serial = new COMPortInfo { Name = dir + "/pc" };
            form.Speed = 57600;
            IntPtr handle = form.Handle; // as shown: the progress bar is updated through Invoke
            Assert.Equal("Start application: NO_ERROR", (string)form.SendFile(dir + "/fw.s19"));
            Assert.Equal("fw.s19", board.Loader.FileName);
            Assert.Equal(Firmware, board.Loader.Lines);
            Assert.True(board.Loader.AppRunning);

            // An empty file: 0 of 0 lines is 0 %, and the send goes on to the start.
            File.WriteAllText(dir + "/empty.s19", "");
            Assert.Equal("Start application: NO_ERROR", (string)form.SendFile(dir + "/empty.s19"));
            form.Dispose();
            board.Stop();
            Assert.Equal("empty.s19", board.Loader.FileName);
            Assert.Empty(board.Loader.Lines);
        }

        [Fact]
        public void ProgressFollowsTheLinesSent()
        {
            var board = StartBoard();
            var percents = new List<float>();
            using (var mod8 = new Mod8())
            {
                mod8.Open(dir + "/pc");
                mod8.Restart(1, 0);
                mod8.SendSxFile(1, 0, new MemoryStream(Encoding.ASCII.GetBytes(string.Join("\n", Firmware))), "fw.s19", (o, e) => percents.Add(e.Percent));
            }
            board.Stop();
            // Before, the first line already gave 100 (the reader's buffered base stream position).
            Assert.InRange(percents[1], 10, 25);
            Assert.Equal(100, percents[percents.Count - 1]);
        }

        // The test plays unit 2: it takes the Restart frame and writes the given reply (none if null).
        int RestartWithReply(byte[] reply)
        {
            // Unbuffered: a buffered Mono FileStream that reads, then writes, sends the read bytes back too.
            using (var board = new FileStream(dir + "/board", FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1))
            using (var mod8 = new Mod8())
            {
                mod8.Open(dir + "/pc");
                var answer = Task.Run(() =>
                {
                    board.Read(new byte[64], 0, 64);
                    if (reply != null)
                        board.Write(reply, 0, reply.Length);
                    board.Flush();
                });
                int res = mod8.Restart(2, 0);
                answer.Wait();
                return res;
            }
        }

        [Fact]
        public void BadCrcGivesCC_CHK()
        {
            Assert.Equal((int)Mod8.MOD8_ERROR.CC_CHK, RestartWithReply(new byte[] { 0, 2, 0, 0 }));
        }

        [Fact]
        public void WrongUnitGivesCC_UNIT_ERROR()
        {
            Assert.Equal((int)Mod8.MOD8_ERROR.CC_UNIT_ERROR, RestartWithReply(new byte[] { 0, 3, 0x41, 0xB1 }));
        }

        [Fact]
        public void NoAnswerGivesCC_NO_RESPONSE()
        {
            Assert.Equal((int)Mod8.MOD8_ERROR.CC_NO_RESPONSE, RestartWithReply(null));
        }
    }
}
