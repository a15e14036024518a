/*
 * Exercises the PcProtLibrary classes in three ways: a Board filled from the inline XML
 * dictionary, GesVar value conversions on their own, and PcProtocol exchanges over TCP. The TCP
 * tests run either against the BoardSim PcProtServer, which OnStandIn starts and stops for each
 * test, or against OldBoard, a bare listener thread that answers each incoming frame with the next
 * canned reply. Each TCP test closes its PcProtocol in a finally block, so a failed assertion
 * still frees the link.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using BoardSim;
using PcProtLibrary;
using Xunit;

namespace WMonNet.Tests
{
    public class PcProtLibraryTests
    {
        /// <summary>
        /// The tables hold the cases the loader must handle: a parameter above login level 1 (Id 7,
        /// Level 2), a parameter of unknown type (Id 8), two ioItem entries that share Id 1 with
        /// one of them marked out, and an item with digital false that the tests find in AIList.
        /// </summary>
        const string Dictionary = @"<config>
  <varTable name='Motor'>
    <varItem Id='3'><type>Short</type><value>0</value><descriptor>Speed</descriptor><multiplier>0.5</multiplier></varItem>
  </varTable>
  <parTable name='Setup'>
    <parItem Id='1'><type>UShort</type><value>1500</value><write>yes</write><min>0</min><max>3000</max></parItem>
    <parItem Id='7'><type>Long</type><value>-5</value><write>1</write><Level>2</Level></parItem>
    <parItem Id='8'><type>NoSuchType</type><value>1</value></parItem>
  </parTable>
  <ioTable>
    <ioItem Id='1'><descriptor>Start</descriptor></ioItem>
    <ioItem Id='1'><out>true</out></ioItem>
    <ioItem Id='200'><digital>false</digital></ioItem>
  </ioTable>
  <fileTable><fileItem><add>2</add><fileName>data.log</fileName><type>Record</type></fileItem></fileTable>
</config>";

        /// <summary>
        /// Parses the dictionary from memory at the given login level, then fills the board's lists
        /// from it; the order matters because fillFromDictionary is handed the list that
        /// LoadXmlDataDict just filled.
        /// </summary>
        static Board LoadBoard(int loginLevel)
        {
            Board board = new Board();
            List<GesVar> dict = new List<GesVar>();
            board.LoadXmlDataDict(new MemoryStream(Encoding.ASCII.GetBytes(Dictionary)), dict, loginLevel);
            board.fillFromDictionary(dict, true, true);
            return board;
        }

        [Fact]
        public void DictionaryLoadsTablesAndHidesParametersAboveTheLoginLevel()
        {
            Board board = LoadBoard(1);

            Assert.Single(board.varList);
            Assert.Equal("Motor", board.varList[0].Group);
            Assert.Equal(2, board.parList.Count); // the unknown type is skipped
            GesVar speed = board.parList.Search(1);
            Assert.True(speed.IsWritable && speed.Visible);
            Assert.Equal(1500, speed.value);
            // Id 7 has Level 2, above the login level 1 given to LoadBoard, so it is loaded but is
            // neither writable nor visible, even though its write flag is set.
            GesVar high = board.parList.Search(7);
            Assert.False(high.IsWritable || high.Visible);
            Assert.Equal("data.log", board.FileList[0].FileName);
            Assert.Equal(2, board.FileList[0].Add);
        }

        [Fact]
        public void IoListsComeFromTheDictionaryOnceWhenInfoHasNoCounts()
        {
            Board board = LoadBoard(0);

            // The method is called twice, yet each list still holds one entry, so the second call
            // does not append the dictionary's IO items again.
            board.initBoardInfo();
            board.initBoardInfo();

            // The two Id 1 items are split: the one with a descriptor becomes the single input,
            // and the one marked out becomes the single output.
            Assert.Single(board.DIList);
            Assert.Equal("Start", board.DIList[0].descriptor);
            Assert.Single(board.DOList);
            Assert.Equal(200, Assert.Single(board.AIList).id);
            Assert.Empty(board.AOList);
        }

        [Fact]
        public void IoCountsOfInfoBuildTheListsAndTheDictionaryNamesThem()
        {
            Board board = LoadBoard(0);
            // With a nonzero input count, DIList is built from info: it gets two entries, the
            // first named by the dictionary's Id 1 and the second given a generated name.
            board.info.n_dinput = 2;

            board.initBoardInfo();

            Assert.Equal(new[] { "Start", "Digital IN-2" }, new[] { board.DIList[0].descriptor, board.DIList[1].descriptor });
            // The dictionary's output item adds no DOList entry here, because the lists now follow
            // the counts in info.
            Assert.Empty(board.DOList);
        }

        [Fact]
        public void VariableTextFollowsTypeMultiplierAndFormat()
        {
            // The text is value times Multiplier in the current culture, so -3 * 0.5 shows as
            // -1.5.
            GesVar v = new GesVar(1, -3, TVarDef.TYPE_SHORT) { Multiplier = 0.5 };
            Assert.Equal((-1.5).ToString(), v.strValue);
            v.Format = "F2";
            Assert.Equal((-1.5).ToString("F2"), v.strValue);
            // A plain number as Format sets the width, so the text is padded to 6 characters.
            v.Format = "6";
            Assert.Equal(6, v.strValue.Length);

            // With X4 after the colon, 255 shows as four hex digits, 00FF.
            GesVar u = new GesVar(2, 255, TVarDef.TYPE_USHORT) { Format = ":X4" };
            Assert.Equal("00FF", u.strValue);
        }

        // A typed value is scaled back to the nearest register step (3.3 / 0.1 is 32.99...).
        [Fact]
        public void PrintableValueIsRoundedToTheNearestStep()
        {
            GesVar v = new GesVar(1, 0, TVarDef.TYPE_USHORT) { Multiplier = 0.1 };
            v.setPrintableValue(3.3);
            // The result 33 shows that the quotient is rounded; truncating 32.99... would have
            // stored 32.
            Assert.Equal(33, v.value);
        }

        [Fact]
        public void RegisterValuesAreSignedBySizeAndHighWordFirst()
        {
            GesVar s = new GesVar(1, 0, TVarDef.TYPE_SHORT);
            // A 16-bit signed type reads 0xFFFE as two's complement, which is -2.
            s.setValue(new ushort[] { 0xFFFE }, 0);
            Assert.Equal(-2, s.value);

            GesVar l = new GesVar(2, 0, TVarDef.TYPE_LONG);
            // Offset 1 skips the first register; 0x0001 is the high word and 0x0002 the low word,
            // giving 0x00010002 (65538).
            l.setValue(new ushort[] { 0, 0x0001, 0x0002 }, 1);
            Assert.Equal(0x00010002, l.value);

            // A 32-bit value without its second register keeps its old value.
            l.setValue(new ushort[] { 0x0005 }, 0);
            Assert.Equal(0x00010002, l.value);

            GesVar f = new GesVar(3, 0, TVarDef.TYPE_FLOAT);
            // The two words form the IEEE 754 single 0x3FC00000, which is 1.5.
            f.setValue(new ushort[] { 0x3FC0, 0x0000 }, 0);
            Assert.Equal(1.5f, f.fvalue);
        }

        [Fact]
        public void FloatValuesAreCopiedShownAndSet()
        {
            GesVar f = new GesVar(3, 0, TVarDef.TYPE_FLOAT);
            f.setValue(new ushort[] { 0x3FC0, 0x0000 }, 0);
            // The clone carries fvalue across, not only the integer value.
            Assert.Equal(1.5f, ((GesVar)f.Clone()).fvalue);
            Assert.Equal(1.5.ToString(), f.getValue());
            f.setPrintableValue(2.25);
            // 2.25 reads back exactly through PrintableValue because it is exact in single
            // precision.
            Assert.Equal(2.25, f.PrintableValue);
        }

        [Fact]
        public void UnsignedLongTakesTextAboveTheSignedRange()
        {
            GesVar u = new GesVar(4, 0, TVarDef.TYPE_ULONG);
            // 4000000000 is above int.MaxValue (2147483647) but within 32 unsigned bits
            // (4294967295), and it is kept in full in the long value.
            u.setValue("4000000000");
            Assert.Equal(4000000000L, u.value);
        }

        // PcProtocol over TCP against the board stand-in (address 1, frames with addresses).
        static void OnStandIn(Action<PcProtocol, BoardState> test, byte destAdd = 1)
        {
            // Each call gets a fresh BoardState, so one test's writes never reach another test.
            BoardState state = StandIn.NewState();
            // The server and the client are built with the same 2, 3 and 0x10 framing bytes;
            // Start(0) returns the listening port, which is then passed to Connect.
            PcProtServer server = new PcProtServer(state, 2, 3, 0x10, 1, true);
            PcProtocol protocol = new PcProtocol(256, 2, 3, 0x10, 500, 0, true) { destAdd = destAdd };
            try
            {
                Assert.True(protocol.Connect("127.0.0.1", server.Start(0), Parity.None, true));
                test(protocol, state);
            }
            finally
            {
                // Both calls run even when the test fails, and the client closes before the server
                // stops.
                protocol.Close();
                server.Stop();
            }
        }

        // The stand-in refuses a variable it does not have and a parameter block beyond its own
        // five command parameters (30002..30006).
        [Fact]
        public void WritesTheBoardRefusesAreReported()
        {
            OnStandIn((protocol, state) =>
            {
                GesVar target = new GesVar(2, 1200, TVarDef.TYPE_USHORT);
                GesVar unknown = new GesVar(9999, 1, TVarDef.TYPE_USHORT);
                Assert.False(protocol.Write(1, unknown));
                // A batch that holds an unknown id reports false as a whole, yet the next
                // assertion shows the known value 1200 still reached Input[2].
                Assert.False(protocol.Write(1, new[] { target, unknown }));
                Assert.Equal(1200, state.Input[2]);

                protocol.initGeneralCommand(30000, 6);
                GesCommand clear = new GesCommand(1, 6);
                // ExecuteCommand returns -1 for this block and leaves 1 in answer.
                Assert.Equal(-1, protocol.ExecuteCommand(1, clear));
                Assert.Equal(1, clear.answer);
            });
        }

        [Fact]
        public void AShortFileReadStopsAtTheBytesAskedFor()
        {
            OnStandIn((protocol, state) =>
            {
                Info info;
                // The info read comes first because it also sets the block size that file reads
                // use.
                Assert.True(protocol.Read(1, out info));
                byte[] data = File.ReadAllBytes(Path.Combine(state.FilesFolder, "data.log"));
                Assert.True(protocol.CmdFileOpen("data.log", 1, 0, false));
                byte[] blk = new byte[500];
                // len asks for 10 bytes although blk holds 500, and the read returns exactly 10.
                int len = 10;
                Assert.True(protocol.CmdFileRead(ref blk, ref len));
                Assert.Equal(10, len);
                // len is still 10 from the first call, so this read returns bytes 10 to 19 of the
                // file.
                Assert.True(protocol.CmdFileRead(ref blk, ref len));
                Assert.Equal(data.Skip(10).Take(10), blk.Take(len));
                Assert.True(protocol.CmdFileClose());

                // A file the board lacks gives null, not an empty stream.
                Assert.Null(protocol.Read(1, "nosuch.bin", 9));
            });
        }

        [Fact]
        public void IoIsReadFromTheDeviceAskedFor()
        {
            OnStandIn((protocol, state) =>
            {
                // Four inputs with ids 1 to 4; for this test destAdd is 2, while Read still names
                // 1.
                List<GesIO> di = Enumerable.Range(1, 4).Select(i => new GesIO(i)).ToList();
                Assert.True(protocol.Read(1, di));
                Assert.Equal(new[] { 1, 0, 1, 0 }, di.Select(i => i.value));
            }, 2);
        }

        // An older board: it answers each request (frames without addresses) with the next reply.
        static int OldBoard(params byte[][] replies)
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint after
            // Start.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // This is a background thread, so a test that never connects does not keep the process
            // alive; it serves one client and stops the listener after its last reply.
            new Thread(() =>
            {
                using (TcpClient c = listener.AcceptTcpClient())
                using (NetworkStream s = c.GetStream())
                    foreach (byte[] data in replies)
                    {
                        // Skips the request up to its end byte 3 or the end of the stream; the
                        // byte after an 0x10 escape is read as data, so an escaped 3 does not end
                        // the frame.
                        for (int b = s.ReadByte(); b >= 0 && b != 3; b = s.ReadByte())
                            if (b == 0x10)
                                s.ReadByte();
                        // The body is a length byte that counts the 125 byte and the data, then
                        // the 125 byte, then the data, then an XOR checksum seeded with 0xAA over
                        // all of these; for the 11-byte info, the length byte is 12.
                        List<byte> body = new List<byte> { (byte)(data.Length + 1), 125 };
                        body.AddRange(data);
                        body.Add((byte)body.Aggregate(0xAA, (l, x) => l ^ x));
                        List<byte> frame = new List<byte> { 2 };
                        foreach (byte x in body)
                            frame.AddRange(x == 2 || x == 3 || x == 0x10 ? new byte[] { 0x10, x } : new[] { x });
                        frame.Add(3);
                        s.Write(frame.ToArray(), 0, frame.Count);
                    }
                listener.Stop();
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        // Info of 11 and 12 bytes (the second with the additional-bytes count) carry no buffer
        // size; a trace record read in between leaves other bytes in the receive buffer.
        [Fact]
        public void BoardInfoWithoutBufferSizeKeepsThePacketSize()
        {
            byte[] info11 = { 1, 1, 2, 0, 0, 4, 2, 3, 1, 0, 1 };
            byte[] trace = new byte[21];
            trace[0] = 1;
            trace[13] = 0x20;
            PcProtocol protocol = new PcProtocol(256, 2, 3, 0x10, 500, 0, false) { destAdd = 1 };
            try
            {
                // The replies go out in order: the 11-byte info, the trace record, then the same
                // info with one extra zero byte.
                Assert.True(protocol.Connect("127.0.0.1", OldBoard(info11, trace, info11.Concat(new byte[] { 0 }).ToArray()), Parity.None, true));
                Info first, second;
                Assert.True(protocol.Read(1, out first));
                Assert.True(protocol.CmdReadTrace(new List<GesTrace>()));
                Assert.True(protocol.Read(1, out second));
                // Equal sizes show that neither the 12-byte info nor the bytes left behind by the
                // trace read changed maxPacketSize.
                Assert.Equal(first.maxPacketSize, second.maxPacketSize);
            }
            finally
            {
                protocol.Close();
            }
        }
    }
}
