using System;
using System.IO;
using System.Linq;
using PcProtLibrary;
using Xunit;

namespace WMonNet.Tests
{
    // ModbusProtocol over Modbus TCP against the board stand-in (stubs/BoardSim) on 127.0.0.1.
    public class ModbusProtocolTests : IDisposable
    {
        readonly StandIn sim = new StandIn();
        IProtocol protocol => sim.Board.Protocol;

        public void Dispose() => sim.Dispose();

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
            Assert.True(protocol.Read(1, sim.Dict));
            // Hours run (48) is a 32-bit parameter, Power (30) the last variable and 32-bit: the
            // block loops used to skip it.
            Assert.Equal(1234, sim.Dict.Single(v => v.IsParameter && v.idVar == 48).value);
            Assert.Equal(2047, sim.Dict.Single(v => v.IsParameter && v.idVar == 70).value);
            Assert.Equal(1450, sim.Dict.Single(v => !v.IsParameter && v.idVar == 30).value);
            // The -12 checks that a negative variable comes back signed.
            Assert.Equal(-12, sim.Dict.Single(v => !v.IsParameter && v.idVar == 5).value);
        }

        [Fact]
        public void WritesA16And32BitParameter()
        {
            GesVar maxSpeed = sim.Dict.Single(v => v.IsParameter && v.idVar == 2);
            GesVar hours = sim.Dict.Single(v => v.IsParameter && v.idVar == 48);
            maxSpeed.setValue(3500);
            // 70000 is above 65535, so it only survives the write if both registers of the 32-bit
            // parameter are written.
            hours.setValue(70000);
            Assert.True(protocol.Write(1, new[] { maxSpeed, hours }));
            // The local values are zeroed so the values read back must come from the board.
            maxSpeed.setValue(0);
            hours.setValue(0);
            Assert.True(protocol.Read(1, new[] { maxSpeed, hours }));
            Assert.Equal(3500, maxSpeed.value);
            Assert.Equal(70000, hours.value);
        }

        [Fact]
        public void WritesAndReadsIOWhoseIdsHaveGaps()
        {
            // Coil 2 and register 111 lie in the gaps and are not in the lists.
            sim.State.DO[2] = true;
            sim.State.AO[111] = 3;
            sim.State.AO[112] = 7;
            // Coil 2 (true) and register 111 (3) are set beforehand. They must come through this
            // write unchanged, so the write may not fill the gaps between the listed ids.
            Assert.True(protocol.Write(1, new[] { new GesIO(1, true) { value = 1 }, new GesIO(3, true) { value = 0 },
                new GesIO(110, true, false) { value = 5 }, new GesIO(112, true, false) { value = 9 } }));
            Assert.Equal(new[] { true, true, false }, new[] { sim.State.DO[1], sim.State.DO[2], sim.State.DO[3] });
            Assert.Equal(new ushort[] { 5, 3, 9 }, new[] { sim.State.AO[110], sim.State.AO[111], sim.State.AO[112] });

            var io = new[] { new GesIO(1, true), new GesIO(3, true), new GesIO(1, false), new GesIO(3, false),
                new GesIO(100, false, false), new GesIO(112, true, false) };
            Assert.True(protocol.Read(1, io));
            Assert.Equal(new[] { 1, 0, 1, 1, 512, 9 }, io.Select(i => i.value));
        }

        [Fact]
        public void ReadsARecordFile()
        {
            GesFile file = sim.Board.FileList.Single(f => f.Type == "Record");
            using (Stream s = protocol.Read(1, file.FileName, file.Add, -1))
                Assert.Equal(File.ReadAllBytes(Path.Combine(StandIn.BoardDir, "files", file.FileName)), ((MemoryStream)s).ToArray());
        }
    }
}
