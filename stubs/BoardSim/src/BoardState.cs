// Stands in for the control board: what the board holds (parameters, variables, IO, files, the
// command block), loaded from a board dictionary.xml with its default values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using PcProtLibrary;

namespace BoardSim
{
    public class BoardState
    {
        /// <summary>Command block, as PcProtocol's and ModbusProtocol's default GesCommandInfo(30000, 5).</summary>
        public const int CmdBase = 30000, CmdNPar = 5;

        public readonly object Lock = new object();
        public string Name, Version, Vendor = "BoardSim";
        /// <summary>Parameters (with the command block) and variables, one 16-bit register each,
        /// 32-bit values high word first in two registers.</summary>
        public ushort[] Holding = new ushort[65536], Input = new ushort[65536];
        public ushort[] SavedHolding;
        public Dictionary<int, GesVar> Pars = new Dictionary<int, GesVar>(), Vars = new Dictionary<int, GesVar>();
        /// <summary>IO of the dictionary's ioTable by id (the Modbus address); PcProtocol counts
        /// them in id order.</summary>
        public SortedDictionary<int, bool> DI = new SortedDictionary<int, bool>(), DO = new SortedDictionary<int, bool>();
        public SortedDictionary<int, ushort> AI = new SortedDictionary<int, ushort>(), AO = new SortedDictionary<int, ushort>();
        public IList<GesFile> Files;
        public string FilesFolder;
        Dictionary<int, byte[]> fileData = new Dictionary<int, byte[]>();
        public bool Monitor;
        public TextWriter Log = Console.Out;

        public BoardState(string dictPath, string filesFolder = null)
        {
            Board board = new Board();
            List<GesVar> list = new List<GesVar>();
            board.LoadXmlDataDict(dictPath, list);
            foreach (GesVar v in list)
            {
                (v.IsParameter ? Pars : Vars)[v.idVar] = v;
                SetValue(v.IsParameter ? Holding : Input, v, v.value);
            }
            Files = board.FileList;
            FilesFolder = filesFolder ?? Path.Combine(Path.GetDirectoryName(Path.GetFullPath(dictPath)), "files");

            XmlDocument doc = new XmlDocument();
            doc.Load(dictPath);
            Name = doc.SelectSingleNode("/config/board/name")?.InnerText;
            Version = doc.SelectSingleNode("/config/board/version")?.InnerText;
            XmlNodeList io = doc.SelectNodes("/config/ioTable/ioItem");
            for (int k = 0; k < board.IOList.Count; k++)
            {
                GesIO i = board.IOList[k];
                int value = io[k]["value"] == null ? 0 : Convert.ToInt32(io[k]["value"].InnerText);
                if (i.isDigital)
                    (i.isOut ? DO : DI)[i.id] = value != 0;
                else
                    (i.isOut ? AO : AI)[i.id] = (ushort)value;
            }
            SavedHolding = (ushort[])Holding.Clone();
        }

        public static int Size(TVarDef type)
        {
            switch (type)
            {
                case TVarDef.TYPE_CHAR: case TVarDef.TYPE_UCHAR: return 1;
                case TVarDef.TYPE_LONG: case TVarDef.TYPE_ULONG: return 4;
                default: return 2;
            }
        }

        public static long GetValue(ushort[] regs, GesVar def)
        {
            int id = def.idVar;
            switch (def.type)
            {
                case TVarDef.TYPE_LONG: return (int)((uint)regs[id] << 16 | regs[id + 1]);
                case TVarDef.TYPE_ULONG: return (uint)regs[id] << 16 | regs[id + 1];
                case TVarDef.TYPE_SHORT: return (short)regs[id];
                case TVarDef.TYPE_CHAR: return (sbyte)regs[id];
                default: return regs[id];
            }
        }

        public static void SetValue(ushort[] regs, GesVar def, long value)
        {
            if (Size(def.type) == 4)
            {
                regs[def.idVar] = (ushort)(value >> 16);
                regs[def.idVar + 1] = (ushort)value;
            }
            else
                regs[def.idVar] = (ushort)value;
        }

        /// <summary>
        /// A holding register write; writing the command register (non-zero) runs the command at
        /// once with the parameters of the block, puts the result in the answer register and
        /// clears the command register (the command is taken).
        /// </summary>
        public void WriteHolding(int reg, ushort value)
        {
            Holding[reg] = value;
            if (reg == CmdBase && value != 0)
            {
                int[] pars = new int[CmdNPar];
                for (int i = 0; i < CmdNPar; i++)
                    pars[i] = (short)Holding[CmdBase + 2 + i];
                int[] parAnswer;
                Holding[CmdBase + 1] = (ushort)Execute(value, pars, out parAnswer);
                Holding[CmdBase] = 0;
            }
        }

        /// <summary>
        /// The sample board's commands: 1 clears Error 1 and Error 2 (variables 10 and 17), 2 sets
        /// Target RPM (variable 2) to the first parameter and answers the previous one. Answer 0 is
        /// done, 2 an unknown command (1 would mean busy).
        /// </summary>
        public int Execute(int bitCmd, int[] pars, out int[] parAnswer)
        {
            parAnswer = new int[0];
            Log.WriteLine("command {0} ({1})", bitCmd, string.Join(", ", pars));
            switch (bitCmd)
            {
                case 1:
                    Input[10] = 0;
                    Input[17] = 0;
                    return 0;
                case 2:
                    parAnswer = new int[] { Input[2] };
                    Input[2] = (ushort)(pars.Length > 0 ? pars[0] : 0);
                    return 0;
                default:
                    return 2;
            }
        }

        /// <summary>The content of the fileTable entry, read from the files folder once; writes
        /// change only this copy.</summary>
        public GesFile FindFile(int add, string name)
        {
            return Files.FirstOrDefault(f => f.Add == add || (!string.IsNullOrEmpty(name) && f.FileName == name));
        }

        public byte[] FileData(GesFile f)
        {
            byte[] data;
            if (!fileData.TryGetValue(f.Add, out data))
            {
                string path = Path.Combine(FilesFolder, f.FileName);
                fileData[f.Add] = data = File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
            }
            return data;
        }

        public void SetFileData(GesFile f, byte[] data)
        {
            fileData[f.Add] = data;
        }
    }
}
