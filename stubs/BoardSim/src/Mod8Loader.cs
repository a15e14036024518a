// Stands in for the control board's firmware loader (the Mod8 frames of 001_Updater's Mod8.cs):
// restart into the loader, change speed, file open, line write, close with size check, run the
// application. The lines received are kept (Lines) and written to a file on close.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace BoardSim
{
    public class Mod8Loader
    {
        public const int BROADCAST_UNIT = 0xFA, LOADER_UNIT = 0xFF, PROG_INDEX = 0xF100;
        const byte NO_ERROR = 0, CC_CHK = 1, CC_DATA = 2, CC_EXEC = 3, CC_SUB_UNIT = 5;

        public byte Unit;
        public bool InLoader, AppRunning;
        public string FileName;
        public List<string> Lines = new List<string>();
        /// <summary>Folder the closed file is written to (its remote name), when set.</summary>
        public string OutFolder;
        /// <summary>Set by a change-speed frame: the line speed to use after the answer.</summary>
        public int NewSpeed;
        public TextWriter Log = Console.Out;
        bool fileOpen;

        public Mod8Loader(byte unit)
        {
            Unit = unit;
        }

        public static ushort CRC16(byte[] buf, int offset, int len)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < len; i++)
            {
                crc ^= buf[offset + i];
                for (int j = 0; j < 8; j++)
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
            }
            return crc;
        }

        /// <summary>Frame length after the preamble: type|length, unit, subunit, index (2),
        /// subindex, count, payload, CRC (2).</summary>
        public static int FrameLength(byte typeLen)
        {
            return 7 + (typeLen & 0x7F) + 2;
        }

        /// <summary>
        /// f is a whole frame after the 0xFF preamble. Returns the answer (status, unit, CRC low
        /// byte first), or null: no answer to a broadcast or to another unit.
        /// </summary>
        public byte[] Handle(byte[] f)
        {
            int len = f[0] & 0x7F;
            int unit = f[1];
            if (unit != Unit && unit != BROADCAST_UNIT && unit != LOADER_UNIT)
                return null;
            byte status = Run(f, len);
            if (unit == BROADCAST_UNIT)
                return null;
            byte[] r = { status, (byte)unit, 0, 0 };
            ushort crc = CRC16(r, 0, 2);
            r[2] = (byte)crc;
            r[3] = (byte)(crc >> 8);
            return r;
        }

        byte Run(byte[] f, int len)
        {
            if (CRC16(f, 0, 7 + len) != (f[7 + len] | f[8 + len] << 8))
                return CC_CHK;
            if (f[2] != 0)
                return CC_SUB_UNIT;
            if ((f[3] | f[4] << 8) != PROG_INDEX || f[6] != 1)
                return CC_EXEC;
            bool tag = len >= 4 && Encoding.ASCII.GetString(f, 7, 4) == "leps";
            switch (f[5])
            {
                case 1: // restart into the loader
                    if (!tag)
                        return CC_DATA;
                    InLoader = true;
                    AppRunning = false;
                    Log.WriteLine("loader: restart");
                    return NO_ERROR;
                case 7: // change speed, 32 bits low byte first
                    NewSpeed = BitConverter.ToInt32(f, 7);
                    Log.WriteLine("loader: speed {0}", NewSpeed);
                    return NO_ERROR;
                case 3: // file open: tag and name
                    if (!tag || len <= 4)
                        return CC_DATA;
                    if (!InLoader)
                        return CC_EXEC;
                    FileName = Encoding.ASCII.GetString(f, 11, len - 4);
                    Lines.Clear();
                    fileOpen = true;
                    Log.WriteLine("loader: open {0}", FileName);
                    return NO_ERROR;
                case 4: // line write: text and a 0
                    if (!fileOpen)
                        return CC_EXEC;
                    if (len < 1 || f[7 + len - 1] != 0)
                        return CC_DATA;
                    Lines.Add(Encoding.ASCII.GetString(f, 7, len - 1));
                    return NO_ERROR;
                case 6: // close: the characters sent, 32 bits low byte first
                    {
                        if (!fileOpen)
                            return CC_EXEC;
                        fileOpen = false;
                        long size = 0;
                        foreach (string l in Lines)
                            size += l.Length;
                        Log.WriteLine("loader: close {0}, {1} lines, {2} characters, {3} announced", FileName, Lines.Count, size, BitConverter.ToUInt32(f, 7));
                        if (OutFolder != null)
                            File.WriteAllLines(Path.Combine(OutFolder, Path.GetFileName(FileName)), Lines);
                        return size == BitConverter.ToUInt32(f, 7) ? NO_ERROR : CC_DATA;
                    }
                case 5: // run the application
                    if (!tag)
                        return CC_DATA;
                    InLoader = false;
                    AppRunning = true;
                    Log.WriteLine("loader: application started");
                    return NO_ERROR;
                default:
                    return CC_EXEC;
            }
        }
    }
}
