using System.Collections.Generic;
using System.IO;
using System.Text;
using PcProtLibrary;
using Xunit;

namespace WMonNet.Tests
{
    public class PcProtLibraryTests
    {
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
            GesVar high = board.parList.Search(7);
            Assert.False(high.IsWritable || high.Visible);
            Assert.Equal("data.log", board.FileList[0].FileName);
            Assert.Equal(2, board.FileList[0].Add);
        }

        [Fact]
        public void IoListsComeFromTheDictionaryOnceWhenInfoHasNoCounts()
        {
            Board board = LoadBoard(0);

            board.initBoardInfo();
            board.initBoardInfo();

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
            board.info.n_dinput = 2;

            board.initBoardInfo();

            Assert.Equal(new[] { "Start", "Digital IN-2" }, new[] { board.DIList[0].descriptor, board.DIList[1].descriptor });
            Assert.Empty(board.DOList);
        }

        [Fact]
        public void VariableTextFollowsTypeMultiplierAndFormat()
        {
            GesVar v = new GesVar(1, -3, TVarDef.TYPE_SHORT) { Multiplier = 0.5 };
            Assert.Equal((-1.5).ToString(), v.strValue);
            v.Format = "F2";
            Assert.Equal((-1.5).ToString("F2"), v.strValue);
            v.Format = "6";
            Assert.Equal(6, v.strValue.Length);

            GesVar u = new GesVar(2, 255, TVarDef.TYPE_USHORT) { Format = ":X4" };
            Assert.Equal("00FF", u.strValue);
        }

        // A typed value is scaled back to the nearest register step (3.3 / 0.1 is 32.99...).
        [Fact]
        public void PrintableValueIsRoundedToTheNearestStep()
        {
            GesVar v = new GesVar(1, 0, TVarDef.TYPE_USHORT) { Multiplier = 0.1 };
            v.setPrintableValue(3.3);
            Assert.Equal(33, v.value);
        }

        [Fact]
        public void RegisterValuesAreSignedBySizeAndHighWordFirst()
        {
            GesVar s = new GesVar(1, 0, TVarDef.TYPE_SHORT);
            s.setValue(new ushort[] { 0xFFFE }, 0);
            Assert.Equal(-2, s.value);

            GesVar l = new GesVar(2, 0, TVarDef.TYPE_LONG);
            l.setValue(new ushort[] { 0, 0x0001, 0x0002 }, 1);
            Assert.Equal(0x00010002, l.value);

            // A 32-bit value without its second register keeps its old value.
            l.setValue(new ushort[] { 0x0005 }, 0);
            Assert.Equal(0x00010002, l.value);

            GesVar f = new GesVar(3, 0, TVarDef.TYPE_FLOAT);
            f.setValue(new ushort[] { 0x3FC0, 0x0000 }, 0);
            Assert.Equal(1.5f, f.fvalue);
        }
    }
}
