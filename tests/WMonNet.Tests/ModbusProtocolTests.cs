using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using BoardSim;
using PcProtLibrary;
using Xunit;

namespace WMonNet.Tests
{
    // ModbusProtocol over Modbus TCP against the board stand-in (stubs/BoardSim) on 127.0.0.1.
    public class ModbusProtocolTests : IDisposable
    {
        internal static readonly string BoardDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
            "../../../../../004_WMonNet/Boards/SFD2066-MOT"));
        readonly BoardState state = new BoardState(Path.Combine(BoardDir, "dictionary.xml")) { Log = TextWriter.Null };
        readonly ModbusServer server;
        readonly ModbusProtocol protocol = new ModbusProtocol();
        readonly List<GesVar> dict = new List<GesVar>();
        readonly Board board = new Board();

        public ModbusProtocolTests()
        {
            server = new ModbusServer(state, 1);
            server.Start(0);
            // The TCP connect runs in the background.
            protocol.Connect("127.0.0.1", server.Port, Parity.None, true);
            for (int i = 0; i < 100 && !protocol.Opened; i++)
                Thread.Sleep(20);
            board.LoadXmlDataDict(Path.Combine(BoardDir, "dictionary.xml"), dict);
        }

        public void Dispose()
        {
            protocol.Close();
            server.Stop();
        }

        [Fact]
        public void ConnectsAndReadsTheBoardInfo()
        {
            Info info;
            Assert.True(protocol.Read(1, out info));
            Assert.Equal("SFD2066-MOT", info.Board);
            Assert.Equal("01.02", info.Version);
            Assert.Equal("BoardSim", info.Vendor);
        }

        [Fact]
        public void ReadsEveryParameterAndVariableWithTheTrailing32BitOnes()
        {
            Assert.True(protocol.Read(1, dict));
            // Hours run (48) is a 32-bit parameter, Power (30) the last variable and 32-bit: the
            // block loops used to skip it.
            Assert.Equal(1234, dict.Single(v => v.IsParameter && v.idVar == 48).value);
            Assert.Equal(2047, dict.Single(v => v.IsParameter && v.idVar == 70).value);
            Assert.Equal(1450, dict.Single(v => !v.IsParameter && v.idVar == 30).value);
            Assert.Equal(-12, dict.Single(v => !v.IsParameter && v.idVar == 5).value);
        }

        [Fact]
        public void WritesA16And32BitParameter()
        {
            GesVar maxSpeed = dict.Single(v => v.IsParameter && v.idVar == 2);
            GesVar hours = dict.Single(v => v.IsParameter && v.idVar == 48);
            maxSpeed.setValue(3500);
            hours.setValue(70000);
            Assert.True(protocol.Write(1, new[] { maxSpeed, hours }));
            maxSpeed.setValue(0);
            hours.setValue(0);
            Assert.True(protocol.Read(1, new[] { maxSpeed, hours }));
            Assert.Equal(3500, maxSpeed.value);
            Assert.Equal(70000, hours.value);
        }

        [Fact]
        public void ReadsARecordFile()
        {
            GesFile file = board.FileList.Single(f => f.Type == "Record");
            using (Stream s = protocol.Read(1, file.FileName, file.Add, -1))
                Assert.Equal(File.ReadAllBytes(Path.Combine(BoardDir, "files", file.FileName)), ((MemoryStream)s).ToArray());
        }
    }
}
