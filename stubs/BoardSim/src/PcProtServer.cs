// Stands in for the control board's PcProtocol side over TCP: frames STX [src dst] len cmd data lrc
// ETX (bytes equal to STX/ETX/ESC sent after ESC, lrc = 0xAA xor every byte after STX), answered
// from the BoardState.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using PcProtLibrary;

namespace BoardSim
{
    public class PcProtServer : TcpServer
    {
        const byte READ_PAR = 112, WRITE_PAR = 113, READ_VAR = 114, WRITE_VAR = 115, READ_DI = 116, READ_AI = 117,
            READ_DOUT = 118, WRITE_DOUT = 119, GET_INFO = 125, MONITOR_ON = 128, MONITOR_OFF = 129, SAVE = 130,
            FILE = 131, TRACE = 132, CONF_IO = 133, EXT = 134;
        const byte OK = 1, ERR = 0;
        /// <summary>Largest frame the board takes (reported by GET_INFO).</summary>
        const int MaxBuff = 256;

        readonly BoardState b;
        readonly byte stx, etx, esc, add;
        readonly bool withAdd;

        GesFile openFile;
        List<byte> fileBuf;
        int filePos;
        bool fileWrite;
        int traceType = -1;
        DateTime traceStart, traceLast;
        /// <summary>IO configuration by (input, logical id): physical id, pnp, logic state, filter.</summary>
        Dictionary<Tuple<bool, int>, int[]> confIO = new Dictionary<Tuple<bool, int>, int[]>();
        int extAnswer;
        int[] extPars = new int[0], extParAnswer = new int[0];

        public PcProtServer(BoardState board, byte stx, byte etx, byte esc, byte boardAdd, bool withAdd)
        {
            b = board;
            this.stx = stx;
            this.etx = etx;
            this.esc = esc;
            add = boardAdd;
            this.withAdd = withAdd;
        }

        protected override void Serve(TcpClient c)
        {
            using (c)
            using (NetworkStream s = c.GetStream())
            {
                List<byte> frame = null;
                bool escaped = false;
                byte[] buf = new byte[2048];
                int n;
                try
                {
                    while ((n = s.Read(buf, 0, buf.Length)) > 0)
                        for (int i = 0; i < n; i++)
                        {
                            byte ch = buf[i];
                            if (ch == stx && !escaped)
                                frame = new List<byte>();
                            else if (frame == null)
                                continue;
                            else if (ch == etx && !escaped)
                            {
                                byte[] answer = Answer(frame.ToArray());
                                if (answer != null)
                                    s.Write(answer, 0, answer.Length);
                                frame = null;
                            }
                            else if (ch == esc && !escaped)
                                escaped = true;
                            else
                            {
                                escaped = false;
                                frame.Add(ch);
                            }
                        }
                }
                catch (Exception) { }
            }
        }

        /// <summary>A frame without STX/ETX and escapes; null (no answer) for a bad checksum, a
        /// bad length or another address.</summary>
        byte[] Answer(byte[] f)
        {
            byte lrc = 0xAA;
            foreach (byte x in f)
                lrc ^= x;
            int p = withAdd ? 2 : 0;
            if (lrc != 0 || f.Length < p + 3 || f[p] != f.Length - p - 2 || (withAdd && f[1] != add))
                return null;
            byte[] msg = f.Skip(p + 1).Take(f[p]).ToArray();
            List<byte> data;
            lock (b.Lock)
                data = Handle(msg);
            return Frame(msg[0], data, withAdd ? f[0] : (byte)0);
        }

        byte[] Frame(byte cmd, List<byte> data, byte dst)
        {
            List<byte> body = new List<byte>();
            if (withAdd)
                body.AddRange(new[] { add, dst });
            body.Add((byte)(data.Count + 1));
            body.Add(cmd);
            body.AddRange(data);
            byte lrc = 0xAA;
            foreach (byte x in body)
                lrc ^= x;
            body.Add(lrc);
            List<byte> r = new List<byte> { stx };
            foreach (byte x in body)
            {
                if (x == stx || x == etx || x == esc)
                    r.Add(esc);
                r.Add(x);
            }
            r.Add(etx);
            return r.ToArray();
        }

        static int Word(byte[] m, int i)
        {
            return (m[i] << 8) | m[i + 1];
        }

        static List<byte> Bytes(params int[] v)
        {
            return v.Select(x => (byte)x).ToList();
        }

        /// <summary>msg[0] is the command, the rest its data; the answer data starts with the
        /// result (1 ok, 0 error).</summary>
        List<byte> Handle(byte[] m)
        {
            switch (m[0])
            {
                case GET_INFO:
                    {
                        int h = 0, l = 0;
                        string[] v = (b.Version ?? "").Split('.');
                        int.TryParse(v[0], out h);
                        if (v.Length > 1)
                            int.TryParse(v[1], out l);
                        // result, version h.l, 2 bytes not read, DI/AI/DO/AO counts, protocol 1.0,
                        // no additional bytes, buffer size.
                        return Bytes(OK, h, l, 0, 0, b.DI.Count, b.AI.Count, b.DO.Count, b.AO.Count, 1, 0, 0, MaxBuff >> 8, MaxBuff);
                    }
                case READ_PAR:
                case READ_VAR:
                    return ReadVar(m[0] == READ_PAR, Word(m, 1));
                case WRITE_PAR:
                case WRITE_VAR:
                    return WriteVar(m[0] == WRITE_PAR, Word(m, 1), Word(m, 3), (TVarDef)m[5], m.Skip(6).ToArray());
                case READ_DI:
                case READ_DOUT:
                    {
                        bool[] bits = (m[0] == READ_DI ? b.DI : b.DO).Values.Skip(16 * Word(m, 1)).Take(16).ToArray();
                        int mask = 0;
                        for (int i = 0; i < bits.Length; i++)
                            if (bits[i])
                                mask |= 1 << i;
                        return Bytes(OK, m[1], m[2], mask >> 8, mask);
                    }
                case WRITE_DOUT:
                    {
                        int[] ids = b.DO.Keys.Skip(16 * Word(m, 1)).Take(16).ToArray();
                        for (int i = 0; i < ids.Length; i++)
                            b.DO[ids[i]] = (Word(m, 3) & (1 << i)) != 0;
                        return Bytes(OK, m[1], m[2]);
                    }
                case READ_AI:
                    {
                        int j = Word(m, 1);
                        if (j >= b.AI.Count)
                            return Bytes(ERR);
                        int v = b.AI.Values.ElementAt(j);
                        return Bytes(OK, m[1], m[2], v >> 8, v);
                    }
                case MONITOR_ON:
                case MONITOR_OFF:
                    b.Monitor = m[0] == MONITOR_ON;
                    return Bytes(OK);
                case SAVE:
                    b.SavedHolding = (ushort[])b.Holding.Clone();
                    b.Log.WriteLine("parameters saved");
                    return Bytes(OK);
                case FILE:
                    return File(m);
                case TRACE:
                    return Trace(m);
                case CONF_IO:
                    return ConfIO(m);
                case EXT:
                    return Ext(m);
                default:
                    return Bytes(ERR);
            }
        }

        /// <summary>Answer: result, value length (2 bytes), id (2 bytes), type, value low byte first.
        /// Ids of the command block read as variables too.</summary>
        List<byte> ReadVar(bool par, int id)
        {
            GesVar def;
            if (id >= BoardState.CmdBase && id < BoardState.CmdBase + 2 + BoardState.CmdNPar)
                def = new GesVar(id, 0, TVarDef.TYPE_SHORT);
            else if (!(par ? b.Pars : b.Vars).TryGetValue(id, out def))
                return Bytes(ERR);
            int size = BoardState.Size(def.type);
            long v = def.idVar >= BoardState.CmdBase ? b.Holding[id] : BoardState.GetValue(par ? b.Holding : b.Input, def);
            List<byte> r = Bytes(OK, size >> 8, size, id >> 8, id, (int)def.type);
            for (int i = 0; i < size; i++)
                r.Add((byte)(v >> (8 * i)));
            return r;
        }

        /// <summary>The value is len bytes, low byte first; a length other than the variable's size
        /// is refused. A write to the command register runs the command.</summary>
        List<byte> WriteVar(bool par, int id, int len, TVarDef type, byte[] value)
        {
            long v = 0;
            for (int i = 0; i < len && i < value.Length; i++)
                v |= (long)value[i] << (8 * i);
            if (id >= BoardState.CmdBase && id < BoardState.CmdBase + 2 + BoardState.CmdNPar)
            {
                b.WriteHolding(id, (ushort)v);
                return Bytes(OK, id >> 8, id);
            }
            GesVar def;
            if (!(par ? b.Pars : b.Vars).TryGetValue(id, out def) || len != BoardState.Size(def.type) || value.Length < len)
                return Bytes(ERR, id >> 8, id);
            BoardState.SetValue(par ? b.Holding : b.Input, def, v);
            return Bytes(OK, id >> 8, id);
        }

        /// <summary>
        /// Open: mode, address (the fileTable's add), size, name ending in 0 (a name or an address
        /// selects the file); write appends, read gives the next bytes (as many as fit a frame),
        /// close stores a written file in the board's memory.
        /// </summary>
        List<byte> File(byte[] m)
        {
            switch (m[1])
            {
                case 0:
                    {
                        int address = (m[3] << 24) | (m[4] << 16) | (m[5] << 8) | m[6];
                        int end = Array.IndexOf(m, (byte)0, 11);
                        string name = Encoding.ASCII.GetString(m, 11, (end < 0 ? m.Length : end) - 11);
                        openFile = b.FindFile(address, name);
                        if (openFile == null)
                            return Bytes(ERR);
                        fileWrite = m[2] != 0;
                        fileBuf = m[2] == 1 ? new List<byte>() : b.FileData(openFile).ToList();
                        filePos = 0;
                        return Bytes(OK);
                    }
                case 1:
                    if (openFile == null || !fileWrite)
                        return Bytes(ERR);
                    fileBuf.AddRange(m.Skip(2));
                    return Bytes(OK);
                case 2:
                    {
                        if (openFile == null || fileWrite)
                            return Bytes(ERR);
                        int n = Math.Min(Math.Min(Word(m, 2), fileBuf.Count - filePos), 253);
                        List<byte> r = Bytes(OK);
                        r.AddRange(fileBuf.Skip(filePos).Take(n));
                        filePos += n;
                        return r;
                    }
                case 4:
                    if (openFile == null)
                        return Bytes(ERR);
                    if (fileWrite)
                        b.SetFileData(openFile, fileBuf.ToArray());
                    openFile = null;
                    return Bytes(OK);
                default:
                    return Bytes(ERR);
            }
        }

        /// <summary>
        /// Start (type t samples the variables t*4 .. t*4+3 of the varTable, in id order), read (the
        /// samples of every 10 ms since the last read, at most 12 a frame: time in ms and 4 values,
        /// 4 bytes each high byte first), stop.
        /// </summary>
        List<byte> Trace(byte[] m)
        {
            switch (m[1])
            {
                case 0:
                    traceType = m[2];
                    traceStart = traceLast = DateTime.Now;
                    return Bytes(OK);
                case 1:
                    {
                        if (traceType < 0)
                            return Bytes(ERR);
                        GesVar[] vars = b.Vars.Values.OrderBy(v => v.idVar).Skip(4 * traceType).Take(4).ToArray();
                        List<byte> r = Bytes(OK);
                        for (int k = 0; k < 12 && (DateTime.Now - traceLast).TotalMilliseconds >= 10; k++)
                        {
                            traceLast = traceLast.AddMilliseconds(10);
                            List<int> rec = new List<int> { (int)(traceLast - traceStart).TotalMilliseconds };
                            for (int i = 0; i < 4; i++)
                                rec.Add(i < vars.Length ? (int)BoardState.GetValue(b.Input, vars[i]) : 0);
                            foreach (int x in rec)
                                r.AddRange(Bytes(x >> 24, x >> 16, x >> 8, x));
                        }
                        return r;
                    }
                case 2:
                    traceType = -1;
                    return Bytes(OK);
                default:
                    return Bytes(ERR);
            }
        }

        /// <summary>Erase, set and get the configuration of inputs (sub-codes 0-2) and outputs
        /// (3-5); an unconfigured point answers physical id 0xFF.</summary>
        List<byte> ConfIO(byte[] m)
        {
            bool input = m[1] < 3;
            switch (m[1] % 3)
            {
                case 0:
                    foreach (var k in confIO.Keys.Where(k => k.Item1 == input).ToList())
                        confIO.Remove(k);
                    return Bytes(OK);
                case 1:
                    confIO[Tuple.Create(input, (int)m[2])] = new int[] { m[3], m[4], m[5], Word(m, 6) };
                    return Bytes(OK);
                default:
                    {
                        int[] c;
                        if (!confIO.TryGetValue(Tuple.Create(input, (int)m[2]), out c))
                            c = new int[] { 0xFF, 0, 0, 0 };
                        return Bytes(OK, m[2], c[0], c[1], c[2], c[3] >> 8, c[3]);
                    }
            }
        }

        /// <summary>
        /// Extended command: exec (sub-code 1: command bits and parameters, 4 bytes each low byte
        /// first) takes the command and answers 1 (busy); the poll (sub-code 0, the command bits)
        /// runs it and answers its result and answer parameters.
        /// </summary>
        List<byte> Ext(byte[] m)
        {
            int[] v = new int[(m.Length - 2) / 4];
            for (int i = 0; i < v.Length; i++)
                v[i] = BitConverter.ToInt32(m, 2 + 4 * i);
            List<byte> r = Bytes(OK, 2);
            if (m[1] == 1)
            {
                extPars = v.Skip(1).ToArray();
                extAnswer = -1;
                r.Add(1);
                return r;
            }
            if (extAnswer < 0)
                extAnswer = b.Execute(v[0], extPars, out extParAnswer);
            r.Add((byte)extAnswer);
            foreach (int x in extParAnswer)
                r.AddRange(BitConverter.GetBytes(x));
            return r;
        }
    }
}
