// Stands in for the control board's serial line: Modbus RTU (unit, PDU, CRC16 low byte first) and
// the Mod8 loader frames (three 0xFF first) on the same port, e.g. the stand-in end of the pty pair
// of stubs/serial (run with LD_PRELOAD=stubs/serial/libptyioctl.so so Mono's SerialPort opens it).
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using Modbus.Utility;

namespace BoardSim
{
    public class SerialBoard
    {
        readonly ModbusServer modbus;
        public readonly Mod8Loader Loader;
        SerialPort port;
        Thread thread;
        volatile bool running;

        public SerialBoard(ModbusServer modbus, Mod8Loader loader)
        {
            this.modbus = modbus;
            Loader = loader;
        }

        public void Start(string path, int speed = 115200)
        {
            port = new SerialPort(path, speed);
            port.ReadTimeout = 50;
            port.Open();
            running = true;
            thread = new Thread(Run) { IsBackground = true };
            thread.Start();
        }

        public void Stop()
        {
            running = false;
            thread.Join();
            port.Close();
        }

        void Run()
        {
            List<byte> buf = new List<byte>();
            byte[] rx = new byte[512];
            while (running)
            {
                try
                {
                    int n = port.Read(rx, 0, rx.Length);
                    for (int i = 0; i < n; i++)
                        buf.Add(rx[i]);
                }
                catch (TimeoutException)
                {
                    // A pause on the line: what is left is no whole frame.
                    buf.Clear();
                    continue;
                }
                while (buf.Count > 0)
                {
                    int len = FrameLength(buf);
                    if (len < 0 || buf.Count < len)
                        break;
                    byte[] f = buf.GetRange(0, len).ToArray();
                    buf.RemoveRange(0, len);
                    byte[] answer = f[0] == 0xFF ? Mod8(f) : Rtu(f);
                    if (answer != null)
                        port.Write(answer, 0, answer.Length);
                    if (Loader.NewSpeed != 0)
                    {
                        Thread.Sleep(20);
                        port.BaudRate = Loader.NewSpeed;
                        Loader.NewSpeed = 0;
                    }
                }
            }
        }

        /// <summary>Bytes of the frame that starts buf, or -1 while too few are in to tell.</summary>
        static int FrameLength(List<byte> buf)
        {
            if (buf[0] == 0xFF)
            {
                int p = 0;
                while (p < buf.Count && buf[p] == 0xFF)
                    p++;
                return p < buf.Count ? p + Mod8Loader.FrameLength(buf[p]) : -1;
            }
            if (buf.Count < 3)
                return -1;
            switch (buf[1])
            {
                case 15:
                case 16:
                    return buf.Count < 7 ? -1 : 9 + buf[6];
                case 20:
                    return 5 + buf[2];
                case 0x2B:
                    return 7;
                default:
                    return 8;
            }
        }

        byte[] Mod8(byte[] f)
        {
            int p = 0;
            while (f[p] == 0xFF)
                p++;
            byte[] frame = new byte[f.Length - p];
            Array.Copy(f, p, frame, 0, frame.Length);
            return Loader.Handle(frame);
        }

        /// <summary>No answer to a bad CRC, to another unit or to the broadcast unit 0.</summary>
        byte[] Rtu(byte[] f)
        {
            ushort crc = ModbusUtility.CalculateCrc(f, 0, f.Length - 2);
            if (f[f.Length - 2] != (byte)crc || f[f.Length - 1] != (byte)(crc >> 8))
                return null;
            if (f[0] != modbus.Unit && f[0] != 0)
                return null;
            byte[] pdu = new byte[f.Length - 3];
            Array.Copy(f, 1, pdu, 0, pdu.Length);
            byte[] answer = modbus.Handle(pdu);
            if (f[0] == 0)
                return null;
            byte[] r = new byte[answer.Length + 3];
            r[0] = f[0];
            answer.CopyTo(r, 1);
            crc = ModbusUtility.CalculateCrc(r, 0, r.Length - 2);
            r[r.Length - 2] = (byte)crc;
            r[r.Length - 1] = (byte)(crc >> 8);
            return r;
        }
    }
}
