/*
 * Runs PcProtocol requests against a live BoardSim PcProtServer and checks the results against the
 * server's BoardState. xUnit builds a new instance for each test, so each test gets its own state,
 * server and connection from the constructor, which also reads the board info once; Dispose closes
 * the client before stopping the server. Some tests open extra links next to the shared one: a
 * second client, a relay that splits replies, and an unresolvable host. One test drives SerCom
 * over a socat pseudo-terminal pair instead of TCP.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using BoardSim;
using PcProtLibrary;
using Xunit;

namespace WMonNet.Tests
{
    // PcProtocol over TCP against the board stand-in (stubs/BoardSim) on 127.0.0.1, frames with
    // addresses (PC 0, board 1).
    public class PcProtocolTests : IDisposable
    {
        /// <summary>
        /// Created for each test instance; the tests compare what the protocol reports with its
        /// Input, Holding, DO and file data.
        /// </summary>
        readonly BoardState state = StandIn.NewState();
        readonly PcProtServer server;
        readonly PcProtocol protocol = new PcProtocol(256, 2, 3, 0x10, 500, 0, true) { destAdd = 1 };
        /// <summary>
        /// Filled by the constructor's first read; tests may read into it again.
        /// </summary>
        Info info;

        public PcProtocolTests()
        {
            server = new PcProtServer(state, 2, 3, 0x10, 1, true);
            // Start(0) returns the listening port given to Connect; a failed connect fails the
            // test at construction.
            Assert.True(protocol.Connect("127.0.0.1", server.Start(0), Parity.None, true));
            // As Board.initBoardInfo does first: GET_INFO also sets the block size of file reads.
            Assert.True(protocol.Read(1, out info));
        }

        public void Dispose()
        {
            protocol.Close();
            server.Stop();
        }

        [Fact]
        public void ReadsTheBoardInfo()
        {
            Assert.Equal("01.02", info.Version);
            Assert.Equal(new[] { 4, 3, 2, 1 }, new[] { info.n_dinput, info.n_doutput, info.n_ainput, info.n_aoutput });
        }

        [Fact]
        public void ReadsAndWritesParametersAndVariables()
        {
            // 70000 is above 65535, so this ULong parameter needs two registers.
            GesVar hours = new GesVar(48, 70000, TVarDef.TYPE_ULONG) { IsParameter = true };
            GesVar target = new GesVar(2, 1200, TVarDef.TYPE_USHORT);
            Assert.True(protocol.Write(1, hours));
            Assert.True(protocol.Write(1, target));
            GesVar hoursRead = new GesVar(48) { IsParameter = true };
            GesVar power = new GesVar(30);
            GesVar targetRead = new GesVar(2);
            Assert.True(protocol.Read(1, new[] { hoursRead, power, targetRead }));
            Assert.Equal(70000, hoursRead.value);
            Assert.Equal(1450, power.value);
            Assert.Equal(1200, targetRead.value);
            // The write saved the parameters.
            Assert.Equal(70000, BoardState.GetValue(state.SavedHolding, state.Pars[48]));
        }

        [Fact]
        public void AValueReadCanBeWrittenBack()
        {
            // Polar couples, id 5, UShort: the read must keep the value's length (2), not the id.
            GesVar couples = new GesVar(5) { IsParameter = true };
            Assert.True(protocol.Read(1, couples));
            couples.setValue(6);
            Assert.True(protocol.Write(1, couples));
            // Holding[5] equals 6 only if the write went to parameter 5 with the length the read
            // kept.
            Assert.Equal(6, state.Holding[5]);
        }

        [Fact]
        public void ReadsAndWritesAFile()
        {
            GesFile log = state.Files.Single(f => f.Type == "Record");
            // Read returns the whole file as a MemoryStream, which is compared byte for byte with
            // the file on disk.
            using (Stream s = protocol.Read(1, log.FileName, log.Add))
                Assert.Equal(File.ReadAllBytes(Path.Combine(state.FilesFolder, log.FileName)), ((MemoryStream)s).ToArray());

            // The text is 303 characters, more than the 256 given as the constructor's first
            // argument.
            string text = new string('x', 300) + "end";
            // Opening to write passes the length to expect; opening to read passes 0 and false.
            Assert.True(protocol.CmdFileOpen("readme.txt", 3, text.Length, true));
            Assert.True(protocol.CmdFileWrite(text));
            Assert.True(protocol.CmdFileClose());
            string back = null;
            Assert.True(protocol.CmdFileOpen("readme.txt", 3, 0, false));
            Assert.True(protocol.CmdFileRead(ref back));
            Assert.True(protocol.CmdFileClose());
            Assert.Equal(text, back);
        }

        [Fact]
        public void TracesFourVariables()
        {
            Assert.True(protocol.StartTrace(1, 0));
            Thread.Sleep(60);
            List<GesTrace> trace = new List<GesTrace>();
            Assert.True(protocol.Read(1, trace));
            Assert.True(protocol.StopTrace(1));
            // The 60 ms sleep lets samples gather, and the 5 to 12 range allows for timing
            // variation.
            Assert.InRange(trace.Count, 5, 12);
            // Type 0: the variables 0, 1, 2, 3 (Version, Model, Target RPM, Current RPM).
            Assert.Equal(new[] { 0x0102, 0x2066, 1500, 1495 }, trace[0].v);
            // Time stamps grow from one sample to the next.
            Assert.True(trace[1].tStamp > trace[0].tStamp);
            // After StopTrace, a further trace read fails.
            Assert.False(protocol.Read(1, trace));
        }

        [Fact]
        public void ReadsAndWritesIoAndItsConfiguration()
        {
            List<GesIO> di = Enumerable.Range(1, 4).Select(i => new GesIO(i)).ToList();
            List<GesIO> dout = Enumerable.Range(1, 3).Select(i => new GesIO(i, true)).ToList();
            // Inputs and outputs go in one Read, and the values come back in the order of the
            // concatenated list.
            Assert.True(protocol.Read(1, di.Concat(dout)));
            Assert.Equal(new[] { 1, 0, 1, 0, 0, 0, 1 }, di.Concat(dout).Select(i => i.value));
            dout[0].value = 1;
            Assert.True(protocol.Write(1, dout));
            Assert.True(state.DO[1]);

            // Configures output 2 with 5, 1, 0 and 300; of these, 5, 1 and 300 read back below as
            // idFisico, pnp and msfiltro.
            GesConfIOList conf = new GesConfIOList { new GesConfIO(2, true, 5, 1, 0, 300) };
            Assert.True(protocol.CmdSetTheseConfigIO(conf));
            GesConfIOList read = new GesConfIOList { new GesConfIO(2, true), new GesConfIO(3, true) };
            Assert.True(protocol.CmdGetTheseConfigIO(read));
            Assert.Equal(new[] { 5, 1, 300 }, new[] { read[0].idFisico, read[0].pnp, read[0].msfiltro });
            // Output 3 was never configured, so it reads back with idFisico -1.
            Assert.Equal(-1, read[1].idFisico);
        }

        [Fact]
        public void AnUnknownHostFailsTheConnect()
        {
            // Connect returns false instead of throwing for a name that cannot resolve; .invalid
            // is a reserved name that never resolves.
            Assert.False(new PcProtocol(256, 2, 3, 0x10, 500, 0, true).Connect("board.invalid", server.Port, Parity.None, true));
        }

        [Fact]
        public void ClosingOneLinkLeavesAnotherUp()
        {
            var second = new PcProtocol(256, 2, 3, 0x10, 500, 0, true) { destAdd = 1 };
            Assert.True(second.Connect("127.0.0.1", server.Port, Parity.None, true));
            second.Close();
            Assert.True(protocol.Opened);
            // The shared link still answers after the second link has closed.
            Assert.True(protocol.Read(1, out info));
        }

        [Fact]
        public void AReplySplitOverSegmentsIsRead()
        {
            // A relay to the board that hands each reply on in two pieces, 50 ms apart.
            var relay = new TcpListener(IPAddress.Loopback, 0);
            relay.Start();
            // For each chunk from the PC, the relay forwards it, reads one board reply and sends
            // that reply in two halves 50 ms apart; a closed socket ends the thread through the
            // empty catch.
            new Thread(() =>
            {
                try
                {
                    using (TcpClient pc = relay.AcceptTcpClient())
                    using (TcpClient board = new TcpClient("127.0.0.1", server.Port))
                    {
                        NetworkStream p = pc.GetStream(), b = board.GetStream();
                        byte[] buf = new byte[2048];
                        int n;
                        while ((n = p.Read(buf, 0, buf.Length)) > 0)
                        {
                            b.Write(buf, 0, n);
                            n = b.Read(buf, 0, buf.Length);
                            // For a 7-byte reply, 3 bytes go before the pause and 4 after it.
                            p.Write(buf, 0, n / 2);
                            Thread.Sleep(50);
                            p.Write(buf, n / 2, n - n / 2);
                        }
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            var split = new PcProtocol(256, 2, 3, 0x10, 500, 0, true) { destAdd = 1 };
            Assert.True(split.Connect("127.0.0.1", ((IPEndPoint)relay.LocalEndpoint).Port, Parity.None, true));
            // Success here means PcProtocol waits for the rest of a frame instead of failing on
            // its first half.
            Assert.True(split.Read(1, out info));
            Assert.Equal("01.02", info.Version);
            split.Close();
            relay.Stop();
        }

        // The serial transport on a socat pty pair, the test playing the board on the other end. SerCom
        // takes COM names only, so the program's end is a link in the working folder. Mono raises no
        // DataReceived, so the test hands the input to the port's handler as the event does.
        [Fact]
        public void ASerialExchangeIgnoresWhatCameBeforeIt()
        {
            // A fresh GUID for each run keeps the link name unique in the working folder.
            string name = "COM-" + Guid.NewGuid().ToString("N");
            string boardEnd = Path.Combine(Path.GetTempPath(), name);
            Process socat = Process.Start("socat", $"pty,link={Path.GetFullPath(name)},raw,echo=0 pty,link={boardEnd},raw,echo=0");
            try
            {
                // socat creates the links in the background, so the test waits until both exist.
                while (!File.Exists(name) || !File.Exists(boardEnd))
                    Thread.Sleep(50);
                var com = new SerCom(256, 2, 3, 0x10, 500, 0, true);
                Assert.True(com.initSerCom(name, 115200, Parity.None) && com.openCom());
                using (var board = new SerialPort(boardEnd, 115200))
                {
                    board.Open();
                    // Waits 100 ms, then returns every byte the program has written so far.
                    Func<byte[]> sent = () => { Thread.Sleep(100); byte[] f = new byte[board.BytesToRead]; board.Read(f, 0, f.Length); return f; };
                    byte[] getInfo = new byte[256];
                    getInfo[0] = 1;
                    getInfo[1] = 125;
                    // Nothing answers within the 100 ms timeout, so the exchange reports false.
                    Assert.False(com.TxMsgWaitAnsw(ref getInfo, 1, 100, false));
                    byte[] first = sent();
                    // The answer comes after the timeout, then noise is left on the line.
                    board.Write(new byte[] { 2, 1, 0, 1, 125, 0xD7, 3 }, 0, 7);
                    Thread.Sleep(100);
                    // Runs after the late answer has arrived and before the noise is written, so
                    // the port holds both kinds of input before the next exchange.
                    typeof(SerCom).GetMethod("com_rx", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(com, new object[] { null, null });
                    board.Write(new byte[] { 0x55, 0x55, 0x55 }, 0, 3);
                    Thread.Sleep(100);
                    // The next exchange sends the same frame and does not take the late answer as its own.
                    Assert.False(com.TxMsgWaitAnsw(ref getInfo, 1, 100, false));
                    // Identical bytes on the line show the request was not changed by what the
                    // port had received.
                    Assert.Equal(first, sent());
                }
                com.closeCom();
            }
            finally
            {
                // Killing socat removes the ptys; the links are then deleted by name.
                socat.Kill();
                socat.WaitForExit();
                File.Delete(name);
                File.Delete(boardEnd);
            }
        }
    }
}
