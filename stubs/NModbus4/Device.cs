// Stand-in for the NModbus4 library (namespace Modbus.Device): a Modbus master over RTU (serial,
// CRC16) or TCP (MBAP header), with the requests that PcProtLibrary's ModbusProtocol sends.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using System.Text;
using Modbus.Message;
using Modbus.Utility;

namespace Modbus.Device
{
    public abstract class ModbusDevice : IDisposable
    {
        public enum ReadDeviceIDcode : byte { Basic = 1, Regular = 2, Extended = 3, Specific = 4 }

        public ModbusTransport Transport { get; protected set; }

        public void Dispose()
        {
            if (Transport != null)
                Transport.Dispose();
            Transport = null;
        }
    }

    /// <summary>
    /// Sends one request PDU (function code and data) to a unit and returns the answer PDU; one
    /// transaction at a time.
    /// </summary>
    public abstract class ModbusTransport : IDisposable
    {
        /// <summary>Times a request is sent again after a timeout or a bad frame.</summary>
        public int Retries { get; set; }
        /// <summary>Least pause between the end of an answer and the next request.</summary>
        public int InterleavePacketsMilliseconds { get; set; }
        private readonly Stopwatch sinceLast = Stopwatch.StartNew();

        public byte[] Request(byte unit, byte[] pdu)
        {
            lock (this)
            {
                // Retries starts at 0 in this stub, so a timed-out request is sent only once
                // unless Retries is set; NModbus4's transport starts it at 3.
                for (int attempt = 0; ; attempt++)
                {
                    int wait = InterleavePacketsMilliseconds - (int)sinceLast.ElapsedMilliseconds;
                    if (wait > 0)
                        System.Threading.Thread.Sleep(wait);
                    try
                    {
                        byte[] answer = Transact(unit, pdu);
                        if ((answer[0] & 0x7F) != pdu[0])
                            throw new IOException("Answer to another function: " + answer[0]);
                        if ((answer[0] & 0x80) != 0)
                            throw new SlaveException(answer[0], answer[1]);
                        return answer;
                    }
                    catch (Exception e) when ((e is TimeoutException || e is IOException) && attempt < Retries)
                    {
                    }
                    finally
                    {
                        sinceLast.Restart();
                    }
                }
            }
        }

        protected abstract byte[] Transact(byte unit, byte[] pdu);
        public abstract void Dispose();

        /// <summary>
        /// read is the port's or the stream's Read (which throw TimeoutException or IOException
        /// when nothing comes in time).
        /// </summary>
        protected static void ReadExactly(Func<byte[], int, int, int> read, byte[] buf, int offset, int count)
        {
            while (count > 0)
            {
                int n = read(buf, offset, count);
                if (n <= 0)
                    throw new IOException("Connection closed");
                offset += n;
                count -= n;
            }
        }
    }

    /// <summary>
    /// Frame: unit, PDU, CRC16 low byte first. The answer length follows from its function code.
    /// </summary>
    class RtuTransport : ModbusTransport
    {
        private readonly SerialPort port;

        public RtuTransport(SerialPort port)
        {
            this.port = port;
        }

        protected override byte[] Transact(byte unit, byte[] pdu)
        {
            byte[] frame = new byte[pdu.Length + 3];
            frame[0] = unit;
            Array.Copy(pdu, 0, frame, 1, pdu.Length);
            ushort crc = ModbusUtility.CalculateCrc(frame, 0, pdu.Length + 1);
            frame[pdu.Length + 1] = (byte)crc;
            frame[pdu.Length + 2] = (byte)(crc >> 8);
            port.DiscardInBuffer();
            port.Write(frame, 0, frame.Length);

            List<byte> rx = new List<byte>();
            Func<int, byte[]> take = n => { byte[] b = new byte[n]; ReadExactly(port.Read, b, 0, n); rx.AddRange(b); return b; };
            take(2);
            byte fc = rx[1];
            if ((fc & 0x80) != 0)
                take(1);
            else if (fc == 5 || fc == 6 || fc == 15 || fc == 16)
                take(4);
            else if (fc == 0x2B)
            {
                // MEI type, id code, conformity, more follows, next object, object count; then
                // each object as id, length, text.
                byte[] head = take(6);
                for (int i = 0; i < head[5]; i++)
                    take(take(2)[1]);
            }
            else
                take(take(1)[0]);
            take(2);
            byte[] all = rx.ToArray();
            crc = ModbusUtility.CalculateCrc(all, 0, all.Length - 2);
            if (all[all.Length - 2] != (byte)crc || all[all.Length - 1] != (byte)(crc >> 8))
                throw new IOException("CRC error");
            if (all[0] != unit)
                throw new IOException("Answer from unit " + all[0]);
            byte[] answer = new byte[all.Length - 3];
            Array.Copy(all, 1, answer, 0, answer.Length);
            return answer;
        }

        /// <summary>
        /// Disposing the master leaves the serial port open in this stub, unlike NModbus4, where
        /// disposing the master also disposes the serial port it wraps.
        /// </summary>
        public override void Dispose()
        {
            // The port belongs to the caller, which closes it.
        }
    }

    /// <summary>
    /// Frame: MBAP header (transaction id, protocol 0, length of unit + PDU, unit), then the PDU.
    /// </summary>
    class TcpTransport : ModbusTransport
    {
        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private ushort transactionId;

        public TcpTransport(TcpClient client)
        {
            this.client = client;
            stream = client.GetStream();
            stream.ReadTimeout = 1000;
            stream.WriteTimeout = 1000;
        }

        protected override byte[] Transact(byte unit, byte[] pdu)
        {
            transactionId++;
            byte[] frame = new byte[pdu.Length + 7];
            frame[0] = (byte)(transactionId >> 8);
            frame[1] = (byte)transactionId;
            frame[4] = (byte)((pdu.Length + 1) >> 8);
            frame[5] = (byte)(pdu.Length + 1);
            frame[6] = unit;
            Array.Copy(pdu, 0, frame, 7, pdu.Length);
            stream.Write(frame, 0, frame.Length);

            byte[] head = new byte[7];
            byte[] answer;
            // Late answers to earlier requests that timed out are read and dropped.
            do
            {
                ReadExactly(stream.Read, head, 0, 7);
                answer = new byte[((head[4] << 8) | head[5]) - 1];
                ReadExactly(stream.Read, answer, 0, answer.Length);
            }
            while (((head[0] << 8) | head[1]) != transactionId);
            return answer;
        }

        public override void Dispose()
        {
            client.Close();
        }
    }

    public class ModbusMaster : ModbusDevice
    {
        protected ModbusMaster(ModbusTransport transport)
        {
            Transport = transport;
        }

        private byte[] Request(byte slaveAddress, params int[] pdu)
        {
            byte[] bytes = new byte[pdu.Length];
            for (int i = 0; i < pdu.Length; i++)
                bytes[i] = (byte)pdu[i];
            return Transport.Request(slaveAddress, bytes);
        }

        /// <summary>
        /// Unlike NModbus4's ModbusMaster, which throws ArgumentException when numberOfPoints is
        /// outside its allowed range (1 to 2000 for coils and inputs), this stub sends the request
        /// unchecked.
        /// </summary>
        private bool[] ReadBits(byte fc, byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            byte[] answer = Request(slaveAddress, fc, startAddress >> 8, startAddress, numberOfPoints >> 8, numberOfPoints);
            bool[] bits = new bool[numberOfPoints];
            for (int i = 0; i < numberOfPoints; i++)
                bits[i] = (answer[2 + i / 8] & (1 << (i % 8))) != 0;
            return bits;
        }

        /// <summary>
        /// Unlike NModbus4, which throws ArgumentException when numberOfPoints is outside 1 to 125
        /// for register reads, this stub does not check it.
        /// </summary>
        private ushort[] ReadWords(byte fc, byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            byte[] answer = Request(slaveAddress, fc, startAddress >> 8, startAddress, numberOfPoints >> 8, numberOfPoints);
            ushort[] words = new ushort[numberOfPoints];
            for (int i = 0; i < numberOfPoints; i++)
                words[i] = (ushort)((answer[2 + 2 * i] << 8) | answer[3 + 2 * i]);
            return words;
        }

        /// <summary>FC01</summary>
        public bool[] ReadCoils(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return ReadBits(1, slaveAddress, startAddress, numberOfPoints);
        }

        /// <summary>FC02</summary>
        public bool[] ReadInputs(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return ReadBits(2, slaveAddress, startAddress, numberOfPoints);
        }

        /// <summary>FC03</summary>
        public ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return ReadWords(3, slaveAddress, startAddress, numberOfPoints);
        }

        /// <summary>FC04</summary>
        public ushort[] ReadInputRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return ReadWords(4, slaveAddress, startAddress, numberOfPoints);
        }

        /// <summary>FC05: 0xFF00 for on, 0x0000 for off.</summary>
        public void WriteSingleCoil(byte slaveAddress, ushort coilAddress, bool value)
        {
            Request(slaveAddress, 5, coilAddress >> 8, coilAddress, value ? 0xFF : 0, 0);
        }

        /// <summary>FC06</summary>
        public void WriteSingleRegister(byte slaveAddress, ushort registerAddress, ushort value)
        {
            Request(slaveAddress, 6, registerAddress >> 8, registerAddress, value >> 8, value);
        }

        /// <summary>FC15: bits packed low bit first.</summary>
        public void WriteMultipleCoils(byte slaveAddress, ushort startAddress, bool[] data)
        {
            int[] pdu = new int[6 + (data.Length + 7) / 8];
            int[] head = { 15, startAddress >> 8, startAddress, data.Length >> 8, data.Length, pdu.Length - 6 };
            head.CopyTo(pdu, 0);
            for (int i = 0; i < data.Length; i++)
                if (data[i])
                    pdu[6 + i / 8] |= 1 << (i % 8);
            Request(slaveAddress, pdu);
        }

        /// <summary>FC16</summary>
        public void WriteMultipleRegisters(byte slaveAddress, ushort startAddress, ushort[] data)
        {
            int[] pdu = new int[6 + 2 * data.Length];
            int[] head = { 16, startAddress >> 8, startAddress, data.Length >> 8, data.Length, 2 * data.Length };
            head.CopyTo(pdu, 0);
            for (int i = 0; i < data.Length; i++)
            {
                pdu[6 + 2 * i] = data[i] >> 8;
                pdu[7 + 2 * i] = data[i];
            }
            Request(slaveAddress, pdu);
        }

        /// <summary>
        /// FC43/MEI 14 from object 0; asks again from the next object while the answer says more
        /// follows (0xFF).
        /// </summary>
        public ReadDeviceIdentificationData ReadDeviceIdentification(byte slaveAddress, ReadDeviceIDcode code)
        {
            Dictionary<int, string> objects = new Dictionary<int, string>();
            int next = 0;
            byte[] answer;
            do
            {
                answer = Request(slaveAddress, 0x2B, 0x0E, (int)code, next);
                int p = 7;
                for (int i = 0; i < answer[6]; i++)
                {
                    objects[answer[p]] = Encoding.ASCII.GetString(answer, p + 2, answer[p + 1]);
                    p += 2 + answer[p + 1];
                }
                next = answer[5];
            }
            while (answer[4] == 0xFF);
            string vendor, product, revision;
            objects.TryGetValue(0, out vendor);
            objects.TryGetValue(1, out product);
            objects.TryGetValue(2, out revision);
            return new ReadDeviceIdentificationData { VendorName = vendor, ProductCode = product, MajorMinorRevision = revision };
        }

        /// <summary>
        /// FC20, one sub-request of reference type 6; returns the record words as bytes, high byte
        /// first (empty when the slave returns no record).
        /// </summary>
        public byte[] ReadFileRecord(byte slaveAddress, ushort fileNumber, ushort startingAddress, ushort numberOfRecords)
        {
            byte[] answer = Request(slaveAddress, 0x14, 7, 6, fileNumber >> 8, fileNumber,
                startingAddress >> 8, startingAddress, numberOfRecords >> 8, numberOfRecords);
            byte[] data = new byte[answer[2] - 1];
            Array.Copy(answer, 4, data, 0, data.Length);
            return data;
        }
    }

    public class ModbusSerialMaster : ModbusMaster
    {
        private ModbusSerialMaster(SerialPort port) : base(new RtuTransport(port)) { }

        public static ModbusSerialMaster CreateRtu(SerialPort serialPort)
        {
            return new ModbusSerialMaster(serialPort);
        }
    }

    public class ModbusIpMaster : ModbusMaster
    {
        private ModbusIpMaster(TcpClient client) : base(new TcpTransport(client)) { }

        public static ModbusIpMaster CreateIp(TcpClient tcpClient)
        {
            return new ModbusIpMaster(tcpClient);
        }
    }
}
