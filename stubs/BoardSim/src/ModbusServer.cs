// Stands in for the control board's Modbus slave: answers a request PDU from the BoardState, and
// serves Modbus TCP (MBAP header) on a loopback port. RTU framing is in SerialBoard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using PcProtLibrary;

namespace BoardSim
{
    public class ModbusServer : TcpServer
    {
        readonly BoardState b;
        public byte Unit;

        public ModbusServer(BoardState board, byte unit)
        {
            b = board;
            Unit = unit;
        }

        protected override void Serve(TcpClient c)
        {
            using (c)
            using (NetworkStream s = c.GetStream())
            {
                try
                {
                    byte[] head = new byte[7];
                    while (Read(s, head, 7))
                    {
                        byte[] pdu = new byte[((head[4] << 8) | head[5]) - 1];
                        if (!Read(s, pdu, pdu.Length))
                            break;
                        if (head[6] != Unit)
                            continue;
                        byte[] answer = Handle(pdu);
                        byte[] frame = new byte[7 + answer.Length];
                        Array.Copy(head, frame, 4);
                        frame[4] = (byte)((answer.Length + 1) >> 8);
                        frame[5] = (byte)(answer.Length + 1);
                        frame[6] = Unit;
                        answer.CopyTo(frame, 7);
                        s.Write(frame, 0, frame.Length);
                    }
                }
                catch (IOException) { }
            }
        }

        static bool Read(Stream s, byte[] buf, int count)
        {
            for (int n = 0, r; n < count; n += r)
                if ((r = s.Read(buf, n, count - n)) <= 0)
                    return false;
            return true;
        }

        static byte[] Exception(byte fc, byte code)
        {
            return new byte[] { (byte)(fc | 0x80), code };
        }

        /// <summary>
        /// FC01/02 coils (DO) and discrete inputs (DI), FC03/06/16 holding registers (parameters
        /// and the command block; AO where no parameter is), FC04 input registers (variables; AI
        /// and AO where no variable is), FC05/15 coils, FC20 file records, FC43/14 device id.
        /// </summary>
        public byte[] Handle(byte[] pdu)
        {
            byte fc = pdu[0];
            int addr = pdu.Length >= 3 ? (pdu[1] << 8) | pdu[2] : 0;
            int count = pdu.Length >= 5 ? (pdu[3] << 8) | pdu[4] : 0;
            lock (b.Lock)
            {
                switch (fc)
                {
                    case 1:
                    case 2:
                        {
                            SortedDictionary<int, bool> bits = fc == 1 ? b.DO : b.DI;
                            bool bit;
                            if (count < 1 || count > 2000)
                                return Exception(fc, 3);
                            byte[] r = new byte[2 + (count + 7) / 8];
                            r[0] = fc;
                            r[1] = (byte)(r.Length - 2);
                            for (int i = 0; i < count; i++)
                                if (bits.TryGetValue(addr + i, out bit) && bit)
                                    r[2 + i / 8] |= (byte)(1 << (i % 8));
                            return r;
                        }
                    case 3:
                    case 4:
                        {
                            // A count outside 1..125 gives exception 2 here, while the Modbus
                            // specification gives exception 3 (illegal data value) for a bad
                            // quantity.
                            if (count < 1 || count > 125 || addr + count > 65536)
                                return Exception(fc, 2);
                            byte[] r = new byte[2 + 2 * count];
                            r[0] = fc;
                            r[1] = (byte)(2 * count);
                            for (int i = 0; i < count; i++)
                            {
                                int v = fc == 3 ? Holding(addr + i) : InputReg(addr + i);
                                r[2 + 2 * i] = (byte)(v >> 8);
                                r[3 + 2 * i] = (byte)v;
                            }
                            return r;
                        }
                    case 5:
                        if (!b.DO.ContainsKey(addr))
                            return Exception(fc, 2);
                        // Only the high byte of the value is checked, so 0xFF00 or any 0xFFxx
                        // means on and everything else off; the specification accepts just 0xFF00
                        // and 0x0000 and answers exception 3 to anything else.
                        b.DO[addr] = pdu[3] == 0xFF;
                        return (byte[])pdu.Clone();
                    case 6:
                        WriteHolding(addr, (ushort)count);
                        return (byte[])pdu.Clone();
                    case 15:
                        // The quantity and byte count are not checked, and coils missing from the
                        // ioTable are skipped without error; the specification limits the quantity
                        // to 1..1968 and answers exception 3 outside that range.
                        for (int i = 0; i < count; i++)
                            if (b.DO.ContainsKey(addr + i))
                                b.DO[addr + i] = (pdu[6 + i / 8] & (1 << (i % 8))) != 0;
                        return new byte[] { fc, pdu[1], pdu[2], pdu[3], pdu[4] };
                    case 16:
                        // As with FC03/04, a bad count gives exception 2 here, where the
                        // specification gives exception 3.
                        if (count < 1 || count > 123 || addr + count > 65536)
                            return Exception(fc, 2);
                        for (int i = 0; i < count; i++)
                            WriteHolding(addr + i, (ushort)((pdu[6 + 2 * i] << 8) | pdu[7 + 2 * i]));
                        return new byte[] { fc, pdu[1], pdu[2], pdu[3], pdu[4] };
                    case 20:
                        return ReadFileRecord(pdu);
                    case 0x2B:
                        if (pdu[1] != 0x0E)
                            return Exception(fc, 1);
                        // The requested object id (pdu[3]) is ignored: every code from 1 to 4 gets
                        // vendor, product code and revision, while in the specification code 4
                        // asks for just the one object named.
                        return DeviceId(pdu[2]);
                    default:
                        return Exception(fc, 1);
                }
            }
        }

        bool IsReg(Dictionary<int, GesVar> table, int reg)
        {
            GesVar v;
            return table.ContainsKey(reg) || (table.TryGetValue(reg - 1, out v) && BoardState.Size(v.type) == 4);
        }

        int Holding(int reg)
        {
            if (!IsReg(b.Pars, reg) && b.AO.ContainsKey(reg))
                return b.AO[reg];
            return b.Holding[reg];
        }

        int InputReg(int reg)
        {
            if (!IsReg(b.Vars, reg))
            {
                if (b.AI.ContainsKey(reg))
                    return b.AI[reg];
                if (b.AO.ContainsKey(reg))
                    return b.AO[reg];
            }
            return b.Input[reg];
        }

        void WriteHolding(int reg, ushort value)
        {
            if (!IsReg(b.Pars, reg) && b.AO.ContainsKey(reg))
                b.AO[reg] = value;
            else
                b.WriteHolding(reg, value);
        }

        /// <summary>
        /// Sub-requests of 7 bytes (reference type 6, file number = the fileTable's add, record
        /// number, record count); a record is a word of the file, high byte first, the last one
        /// padded with 0. Records past the end are not returned (an empty sub-response).
        /// </summary>
        byte[] ReadFileRecord(byte[] pdu)
        {
            List<byte> r = new List<byte> { 20, 0 };
            for (int p = 2; p + 7 <= 2 + pdu[1]; p += 7)
            {
                int file = (pdu[p + 1] << 8) | pdu[p + 2];
                int rec = (pdu[p + 3] << 8) | pdu[p + 4];
                int n = (pdu[p + 5] << 8) | pdu[p + 6];
                var f = b.FindFile(file, null);
                if (pdu[p] != 6 || f == null)
                    return Exception(20, 2);
                byte[] data = b.FileData(f);
                int words = Math.Max(0, Math.Min(n, (data.Length + 1) / 2 - rec));
                r.Add((byte)(1 + 2 * words));
                r.Add(6);
                for (int i = 2 * rec; i < 2 * (rec + words); i++)
                    r.Add(i < data.Length ? data[i] : (byte)0);
            }
            if (r.Count > 253)
                return Exception(20, 3);
            r[1] = (byte)(r.Count - 2);
            return r.ToArray();
        }

        /// <summary>Basic identification: vendor, product code (board name), revision "h.l".</summary>
        byte[] DeviceId(byte code)
        {
            if (code < 1 || code > 4)
                return Exception(0x2B, 3);
            string[] objects = { b.Vendor, b.Name, b.Version };
            List<byte> r = new List<byte> { 0x2B, 0x0E, code, 1, 0, 0, (byte)objects.Length };
            for (int i = 0; i < objects.Length; i++)
            {
                byte[] text = Encoding.ASCII.GetBytes(objects[i] ?? "");
                r.Add((byte)i);
                r.Add((byte)text.Length);
                r.AddRange(text);
            }
            return r.ToArray();
        }
    }
}
