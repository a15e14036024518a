/*
 * Drives a board's loader over a serial port with a framed request and answer protocol. Each
 * command builder fills a frame and then flushes pending input, writes the frame and waits for the
 * four-byte answer in mod8_wait_ans. A frame holds three 0xFF preamble bytes, a length byte with
 * the send bit set, unit and sub-unit, a two-byte index, a sub-index, an element count, a payload,
 * and a CRC-16 over everything after the preamble. A file upload opens a remote file, sends each
 * non-empty text line as a chunk, then closes it with the byte total. Open must run before any
 * public command, since they all use the port it stores.
 */
using System;
using System.IO.Ports;
using System.IO;
using System.Windows;
using System.Diagnostics;



namespace Updater
{
    public class Mod8 : IDisposable
    {
        /// <summary>
        /// A nonzero first answer byte is cast straight to this type, so board codes outside 1 to 7
        /// become unnamed values that StrError reports as unknown.
        /// </summary>
        public enum MOD8_ERROR
        {
            NO_ERROR = 0,
            CC_CHK = 1,
            CC_DATA = 2,
            CC_EXEC = 3,
            CC_WRONG_FILE = 4,
            CC_SUB_UNIT = 5,
            CC_UNIT_ERROR = 6,
            CC_NO_RESPONSE = 7,
        }

        /// <summary>
        /// Frames begin with three of these bytes, and the CRC leaves them out.
        /// </summary>
        private const int CHR_PREAMBLE = 0xFF;
        private const int NUM_CHR_PREAMBLE = 3;

        /// <summary>
        /// The top bit of the length byte marks a send frame, so the length itself must fit in the
        /// low seven bits, 0 to 127.
        /// </summary>
        private const int COM_TYPE_MASK = 0x80;
        private const int COM_TYPE_REQ = 0x00;
        private const int COM_TYPE_SEND = 0x80;


        /// <summary>
        /// No answer is read back for commands sent to this unit (see mod8_wait_ans).
        /// </summary>
        internal const int BROADCAST_UNIT = 0xFA;
        internal const int LOADER_UNIT = 0xFF;
        internal const int LOADER_SUBUNIT = 0x00;

        private const int ENUM_INDEX = 0x1100;
        private const int ENUM_START_SUBINDEX = 0x01;
        private const int ENUM_ID_SUBINDEX = 0x02;
        private const int ENUM_STOP_SUBINDEX = 0x04;

        /// <summary>
        /// Every command here uses this index, sent low byte first as 0x00 then 0xF1; the
        /// sub-indices below select the operation.
        /// </summary>
        private const int PROG_INDEX = 0xF100;
        private const int RUN_LOADER_SUBINDEX = 0x01;
        private const int LAST_RES_SUBINDEX = 0x02;
        private const int FLASH_ERASE_SUBINDEX = 0x03;
        private const int FLASH_PRG_SUBINDEX = 0x04;
        private const int RUN_APP_SUBINDEX = 0x05;
        private const int VERIFY_APP_SUBINDEX = 0x06;
        private const int CHANGE_SPEED_SUBINDEX = 0x07;

        private const int CHECK_DATA = 0x7370656C;

        /// <summary>
        /// The port shared by every public command; it is null until Open and again after Close.
        /// </summary>
        private SerialPort fd;

        /// <summary>
        /// Called before each frame is written, so stale or late bytes are not taken as the answer
        /// to the new command.
        /// </summary>
        static void ReadAll(SerialPort fd)
        {
            fd.DiscardInBuffer();

            while (fd.BytesToRead > 0)
                fd.ReadChar();
        }


        /// <summary>
        /// Reads a four-byte answer: status, unit ID, then CRC low and high bytes. The CRC is
        /// checked before the status and the unit, so a corrupted frame reports CC_CHK rather than
        /// a garbage status.
        /// </summary>
        static Mod8.MOD8_ERROR mod8_wait_ans(SerialPort fd, int unitID)
        {
            byte[] rx = new byte[5];
            int count, len;

            // Broadcast frames get no reply, so the code pauses 20 ms and reports success.
            if (unitID == BROADCAST_UNIT)
            {
                System.Threading.Thread.Sleep (20);
                return Mod8.MOD8_ERROR.NO_ERROR;
            }
                len = 4;

            try
            {
                // Read may return fewer bytes than asked, so this loops until all four arrive.
                // With the 1000 ms ReadTimeout set in Open, a silent board raises
                // TimeoutException, which maps to CC_NO_RESPONSE.
                for (count = 0; count < len; )
                {
                    int read = fd.Read(rx, count, len - count);
                    if (read <= 0)
                        return Mod8.MOD8_ERROR.CC_NO_RESPONSE;

                    count += read;
                }
            }
            catch (TimeoutException)
            {
                return Mod8.MOD8_ERROR.CC_NO_RESPONSE;
            }

            // The CRC covers the status and unit bytes and is compared with bytes 2 and 3.
            if (!mod8_check_crc(rx, 0, 4))
                return Mod8.MOD8_ERROR.CC_CHK;

            if (rx[0] != (int)Mod8.MOD8_ERROR.NO_ERROR)
                return (Mod8.MOD8_ERROR)rx[0];

            // The reply must echo the addressed unit, or the answer came from another board.
            if (unitID != BROADCAST_UNIT && rx[1] != unitID)
                return Mod8.MOD8_ERROR.CC_UNIT_ERROR;

            return Mod8.MOD8_ERROR.NO_ERROR;
        }

        /// <summary>
        /// Bitwise CRC-16 with start value 0xFFFF and the reflected polynomial 0xA001, the Modbus
        /// variant. A length of 0 returns 0xFFFF. Example: an input byte 0x01 gives 0xFFFE; its low
        /// bit is clear, so the first shift gives 0x7FFF.
        /// </summary>
        static ushort CRC16(byte[] buf, int offset, int len)
        {
            int i;
            ushort crc = 0xFFFF;

            for (i = 0; i < len; i++)
            {
                crc ^= buf[offset + i];
                for (int j = 8; j != 0; j--)
                {
                    if ((crc & 0x0001) != 0)
                    {
                        crc >>= 1;
                        crc ^= 0xA001;
                    }
                    else
                        crc >>= 1;
                }
            }

            return crc;
        }

        /// <summary>
        /// The last two bytes of the frame hold the CRC, low byte first, so a CRC of 0x1234 must
        /// appear as 0x34 then 0x12. Frames of two bytes or fewer have no data to check and fail.
        /// </summary>
        static bool mod8_check_crc(byte[] buff, int offset, int len)
        {
            ushort crc;

            if (len <= 2)
                return false;

            crc = CRC16(buff, offset, len - 2);

            return (ushort)(buff[len - 2] | buff[len - 1] << 8) == crc;
        }

        /// <summary>
        /// Asks the loader to start the application. The payload is the four bytes l, e, p, s, and
        /// the answer status is returned.
        /// </summary>
        public static Mod8.MOD8_ERROR SendCmdStartApp(SerialPort fd, int unitID, int subUnitID)
        {
            byte[] tx = new byte[0x64];
            int i;

            for (i = 0; i < NUM_CHR_PREAMBLE; i++)
                tx[i] = CHR_PREAMBLE;

            // The length counts the payload bytes after the element count, here the four check
            // bytes, with the send bit 0x80 ORed in to give 0x84.
            tx[i++] = (byte)(COM_TYPE_SEND | 4); // Length

            tx[i++] = (byte)unitID;
            tx[i++] = (byte)subUnitID;

            // Index
            tx[i++] = (byte)(PROG_INDEX & 0xFF);
            tx[i++] = (byte)((PROG_INDEX >> 8) & 0xFF);

            // Sub Index
            tx[i++] = RUN_APP_SUBINDEX;

            tx[i++] = 1; // Num elemnets

            tx[i++] = (byte)'l';
            tx[i++] = (byte)'e';
            tx[i++] = (byte)'p';
            tx[i++] = (byte)'s';

            // The CRC runs from the length byte to the last payload byte and is appended low byte
            // first.
            ushort crc = CRC16(tx, NUM_CHR_PREAMBLE, i - NUM_CHR_PREAMBLE);
            tx[i++] = (byte)(crc & 0xFF);
            tx[i++] = (byte)((crc >> 8) & 0xFF);

            ReadAll(fd);

            fd.Write(tx, 0, i);

            return mod8_wait_ans(fd, unitID);  
        }


        /// <summary>
        /// Builds the same frame as SendCmdStartApp, but with RUN_LOADER_SUBINDEX.
        /// </summary>
        static MOD8_ERROR SendCmdRestart(SerialPort fd, int unitID, int subUnitID)
        {
            byte[] tx = new byte[0x64];
            int i;

            for (i = 0; i < NUM_CHR_PREAMBLE; i++)
                tx[i] = CHR_PREAMBLE;

            tx[i++] = (byte)(COM_TYPE_SEND | 4); // Length

            tx[i++] = (byte)unitID;
            tx[i++] = (byte)subUnitID;

            // Index
            tx[i++] = (byte)(PROG_INDEX & 0xFF);
            tx[i++] = (byte)((PROG_INDEX >> 8) & 0xFF);

            // Sub Index
            tx[i++] = RUN_LOADER_SUBINDEX;

            tx[i++] = 1; // Num elemnets

            tx[i++] = (byte)'l';
            tx[i++] = (byte)'e';
            tx[i++] = (byte)'p';
            tx[i++] = (byte)'s';

            ushort crc = CRC16(tx, NUM_CHR_PREAMBLE, i - NUM_CHR_PREAMBLE);
            tx[i++] = (byte)(crc & 0xFF);
            tx[i++] = (byte)((crc >> 8) & 0xFF);

            ReadAll(fd);

            fd.Write(tx, 0, i);

            return mod8_wait_ans(fd, unitID);
        }

        /// <summary>
        /// Sends the new baud rate as a four-byte little-endian payload; for example, 115200
        /// (0x0001C200) goes out as 00 C2 01 00. Only the board is told, and the local port keeps
        /// its current speed.
        /// </summary>
        static MOD8_ERROR SendCmdChangeSpeed(SerialPort fd, int unitID, int subUnitID, int speed)
        {
            byte[] tx = new byte[0x64];
            int i;

            for (i = 0; i < NUM_CHR_PREAMBLE; i++)
                tx[i] = CHR_PREAMBLE;

            tx[i++] = (byte)(COM_TYPE_SEND | 4); // Length

            tx[i++] = (byte)unitID;
            tx[i++] = (byte)subUnitID;

            // Index
            tx[i++] = (byte)(PROG_INDEX & 0xFF);
            tx[i++] = (byte)((PROG_INDEX >> 8) & 0xFF);

            // Sub Index
            tx[i++] = CHANGE_SPEED_SUBINDEX;

            tx[i++] = 1; // Num elemnets

            tx[i++] = (byte)(speed & 0xFF);
            tx[i++] = (byte)((speed >> 8) & 0xFF);
            tx[i++] = (byte)((speed >> 16) & 0xFF);
            tx[i++] = (byte)((speed >> 24) & 0xFF);

            ushort crc = CRC16(tx, NUM_CHR_PREAMBLE, i - NUM_CHR_PREAMBLE);
            tx[i++] = (byte)(crc & 0xFF);
            tx[i++] = (byte)((crc >> 8) & 0xFF);

            ReadAll(fd);

            fd.Write(tx, 0, i);

            return mod8_wait_ans(fd, unitID);

        }

        /// <summary>
        /// Opens the remote file by sending FLASH_ERASE_SUBINDEX with the four check bytes and then
        /// the name's characters, each cut to one byte. A null or empty name returns CC_DATA before
        /// the port is touched.
        /// </summary>
        static MOD8_ERROR SendCmdFileOpen(SerialPort fd, int unitID, int subUnitID, string fname)
        {
            byte[] tx = new byte[0x64];

            if (string.IsNullOrEmpty(fname))
                return Mod8.MOD8_ERROR.CC_DATA;

            int i;

            for (i = 0; i < NUM_CHR_PREAMBLE; i++)
                tx[i] = CHR_PREAMBLE;

            // The length covers the check bytes plus the name, so a 10-character name gives 0x80 |
            // 14 = 0x8E.
            tx[i++] = (byte)(COM_TYPE_SEND | (4 + fname.Length)); // Length

            tx[i++] = (byte)unitID;
            tx[i++] = (byte)subUnitID;

            // Index
            tx[i++] = (byte)(PROG_INDEX & 0xFF);
            tx[i++] = (byte)((PROG_INDEX >> 8) & 0xFF);

            // Sub Index
            tx[i++] = FLASH_ERASE_SUBINDEX;

            tx[i++] = 1; // Num elemnets

            tx[i++] = (byte)'l';
            tx[i++] = (byte)'e';
            tx[i++] = (byte)'p';
            tx[i++] = (byte)'s';

            for (int k = 0; k < fname.Length; k++)
            {
                tx[i++] = (byte)fname[k];
                // Stops once the name would leave fewer than two bytes of the buffer for the CRC.
                if (i > tx.Length - 2)
                    return Mod8.MOD8_ERROR.CC_DATA;
            }

            ushort crc = CRC16(tx, NUM_CHR_PREAMBLE, i - NUM_CHR_PREAMBLE);
            tx[i++] = (byte)(crc & 0xFF);
            tx[i++] = (byte)((crc >> 8) & 0xFF);

            ReadAll(fd);

            fd.Write(tx, 0, i);

            return mod8_wait_ans(fd, unitID);  
        }

        /// <summary>
        /// Sends one text chunk under FLASH_PRG_SUBINDEX: its characters as single bytes and then a
        /// zero terminator, with no check bytes.
        /// </summary>
        static MOD8_ERROR SendCmdFileWrite(SerialPort fd, int unitID, int subUnitID, string data)
        {
            byte[] tx = new byte[160];
            int i;

            for (i = 0; i < NUM_CHR_PREAMBLE; i++)
                tx[i] = CHR_PREAMBLE;

            // The length counts the text plus the terminating zero byte; it must stay below the
            // frame-type bit.
            if (data.Length + 1 >= COM_TYPE_MASK)
                return Mod8.MOD8_ERROR.CC_DATA;
            tx[i++] = (byte)(COM_TYPE_SEND | (data.Length + 1)); // Length
            tx[i++] = (byte)unitID;
            tx[i++] = (byte)subUnitID;

            // Index
            tx[i++] = (byte)(PROG_INDEX & 0xFF);
            tx[i++] = (byte)((PROG_INDEX >> 8) & 0xFF);

            // Sub Index
            tx[i++] = FLASH_PRG_SUBINDEX;

            tx[i++] = 1; // Num elemnets

            for (int k = 0; k < data.Length; k++)
            {
                tx[i++] = (byte)data[k];
                // Keeps three bytes free for the terminator and the two CRC bytes.
                if (i > tx.Length - 3)
                    return Mod8.MOD8_ERROR.CC_DATA;
            }

            // EOL
            tx[i++] = 0;

            ushort crc = CRC16(tx, NUM_CHR_PREAMBLE, i - NUM_CHR_PREAMBLE);
            tx[i++] = (byte)(crc & 0xFF);
            tx[i++] = (byte)((crc >> 8) & 0xFF);

            ReadAll(fd);

            fd.Write(tx, 0, i);

            return mod8_wait_ans(fd, unitID);
        }

        /// <summary>
        /// Closes the remote file by sending the total byte count under VERIFY_APP_SUBINDEX,
        /// little-endian like the speed.
        /// </summary>
        static MOD8_ERROR SendCmdFileClose(SerialPort fd, int unitID, int subUnitID, uint size)
        {
            byte[] tx = new byte[0x64];
            int i;

            for (i = 0; i < NUM_CHR_PREAMBLE; i++)
                tx[i] = CHR_PREAMBLE;

            tx[i++] = (byte)(COM_TYPE_SEND | 4); // Length

            tx[i++] = (byte)unitID;
            tx[i++] = (byte)subUnitID;

            // Index
            tx[i++] = (byte)(PROG_INDEX & 0xFF);
            tx[i++] = (byte)((PROG_INDEX >> 8) & 0xFF);

            // Sub Index
            tx[i++] = VERIFY_APP_SUBINDEX;

            tx[i++] = 1; // Num elemnets

            tx[i++] = (byte)(size & 0xFF);
            tx[i++] = (byte)((size >> 8) & 0xFF);
            tx[i++] = (byte)((size >> 16) & 0xFF);
            tx[i++] = (byte)((size >> 24) & 0xFF);

            ushort crc = CRC16(tx, NUM_CHR_PREAMBLE, i - NUM_CHR_PREAMBLE);
            tx[i++] = (byte)(crc & 0xFF);
            tx[i++] = (byte)((crc >> 8) & 0xFF);

            ReadAll(fd);

            fd.Write(tx, 0, i);

            return mod8_wait_ans(fd, unitID); 
        }

        /// <summary>
        /// Receives the amount sent so far and the total stream length.
        /// </summary>
        private delegate void ProgressCallback(int cur, int max);

        /// <summary>
        /// Opens the local file for reading and disposes of it once the upload returns or throws.
        /// </summary>
        static MOD8_ERROR SendSxFile(SerialPort fd, int unitID, int subUnitID, string fname, string fname_remote, ProgressCallback pBar)
        {
            using (var fs = new FileStream(fname, FileMode.Open, FileAccess.Read))
                return SendSxFile(fd, unitID, subUnitID, fs, fname_remote, pBar);
        }

        /// <summary>
        /// Uploads a text stream line by line. A failed open, write or close is thrown as an
        /// exception with StrError's text, so a normal return is NO_ERROR. Disposing the reader
        /// also closes the passed stream.
        /// </summary>
        static MOD8_ERROR SendSxFile(SerialPort fd, int unitID, int subUnitID, Stream stream, string fname_remote, ProgressCallback pBar)
        {
            MOD8_ERROR err = MOD8_ERROR.NO_ERROR;

            int i;
            uint size = 0;
            long pos = 0;
            int npause = 0;
            // Rewinds a seekable stream so the whole content is sent even if the caller has
            // already read from it.
            if (stream.CanSeek)
                stream.Position = 0;

            using (var reader = new StreamReader(stream))
            {
                if (pBar != null)
                    pBar((int)reader.BaseStream.Position, (int)reader.BaseStream.Length);

                npause++;

                if ((err = SendCmdFileOpen(fd, unitID, subUnitID, fname_remote)) != MOD8_ERROR.NO_ERROR)
                    throw new Exception(string.Format("Error opening remote file {0}: {1}\n", fname_remote, StrError(err)));



                try
                {
                    while (!reader.EndOfStream)
                    {
                        string line = reader.ReadLine();
                        // Trimmed lines are sent. Blank or whitespace-only lines are skipped but
                        // still advance the progress count.
                        string text = line.Trim();
                        // The reader buffers ahead, so its base stream position is not how far the
                        // lines have been sent: count the characters read plus a line end instead.
                        pos += line.Length + 1;

                        if (!string.IsNullOrEmpty(text))
                        {
                            var sw = Stopwatch.StartNew();

                            for (i = 1; i < npause; i++)
                            {
                                if (mod8_wait_ans(fd, unitID) != MOD8_ERROR.NO_ERROR)
                                    break;
                            }

                            if ((err = SendCmdFileWrite(fd, unitID, subUnitID, text)) != MOD8_ERROR.NO_ERROR)
                                throw new Exception(string.Format("Error sending chunk of file {0}: {1}\n", fname_remote, StrError(err)));


                            // Counts trimmed characters only, not terminators; this total is what
                            // the close command reports.
                            size += (uint)text.Length;

                            sw.Stop();
                        }

                        // Progress is capped at the stream length, because the added line end can
                        // overshoot on the last line.
                        if (pBar != null)
                            pBar((int)Math.Min(pos, reader.BaseStream.Length), (int)reader.BaseStream.Length);

                    }

                    if (pBar != null)
                        pBar((int)reader.BaseStream.Position, (int)reader.BaseStream.Length);
                }
                finally
                {
                    // Close file; a chunk error already thrown is kept as the cause.
                    MOD8_ERROR errClose = SendCmdFileClose(fd, unitID, subUnitID, size);
                    // The close command is sent even when a write failed, so the remote file is
                    // not left open.
                    if (errClose != MOD8_ERROR.NO_ERROR && err == MOD8_ERROR.NO_ERROR)
                        throw new Exception(string.Format("Error closing remote file {0}: {1}\n", fname_remote, StrError(errClose)));
                
                }
            }

            return err;
        }

        /// <summary>
        /// Turns a status into text for exception messages. Negative values map to a serial-write
        /// message.
        /// </summary>
        static string StrError(MOD8_ERROR err)
        {
            if ((int)err < 0)
                return "unable to write to serial port";

            switch (err)
            {
                case Mod8.MOD8_ERROR.CC_NO_RESPONSE:
                    return "no response";
                case Mod8.MOD8_ERROR.NO_ERROR:
                    return "no error";
                case Mod8.MOD8_ERROR.CC_CHK:
                    return "wrong checksum";
                case Mod8.MOD8_ERROR.CC_DATA:
                    return "wrong data received";
                case Mod8.MOD8_ERROR.CC_EXEC:
                    return "execution error";
                case Mod8.MOD8_ERROR.CC_WRONG_FILE:
                    return "wrong file name";
                case Mod8.MOD8_ERROR.CC_SUB_UNIT:
                    return "wrong CPU unit";
                case Mod8.MOD8_ERROR.CC_UNIT_ERROR:
                    return "wrong BOARD unit";
                default:
                    return "unknown";
            }
        }

        #region Public interface
        public Mod8()
        {
        }

        public void Close()
        {
            if (fd != null)
            {
                fd.Close();
                fd = null;
            }
        }

        /// <summary>
        /// Any earlier port is closed first, so repeated calls replace it. The 1000 ms read timeout
        /// limits how long each answer wait lasts.
        /// </summary>
        public void Open(string serial, int speed = 115200)
        {
            Close();

            fd = new SerialPort(serial, speed);
            fd.ReadTimeout = 1000;

            fd.Open();

        }

        public bool IsOpened 
        {
            // True only after Open succeeded and before Close.
            get { return fd != null && fd.IsOpen; }
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// Opens the local file and disposes of it once the upload ends.
        /// </summary>
        public int SendSxFile(int unitID, int subUnitID, string fname, string fname_remote, EventHandler<ProgressEventArgs> Progress)
        {
            using (var fs = new FileStream(fname, FileMode.Open, FileAccess.Read))
                return SendSxFile(unitID, subUnitID, fs, fname_remote, Progress);
        }

        public int SendSxFile(int unitID, int subUnitID, Stream stream, string fname_remote, EventHandler<ProgressEventArgs> Progress)
        {
            // Converts progress to a percentage tagged with the remote name; for example, 512 of
            // 2048 bytes gives 25.0.
            Mod8.ProgressCallback cb = (int cur, int max) => { if (Progress != null) Progress(this, new ProgressEventArgs(fname_remote, (float)(cur * 100.0 / max))); };
            // When no handler is given, a null callback skips every progress report.
            Mod8.MOD8_ERROR OpRes = SendSxFile(fd, unitID, subUnitID, stream, fname_remote, Progress == null ? null : cb);

            // Returns 0 on success; every failure surfaces as an exception.
            if (OpRes == Mod8.MOD8_ERROR.NO_ERROR)
                return (int)Mod8.MOD8_ERROR.NO_ERROR;

            throw new Exception(string.Format("Unable to update the board: {0}", StrError(OpRes)));
        }


        /// <summary>
        /// Returns the status as an int, where 0 means success. The command goes to the stored
        /// port, so Open must have been called first.
        /// </summary>
        public int ChangeSpeed(int unitID, int subUnitID, int speed)
        {
            return (int)SendCmdChangeSpeed(fd, unitID, subUnitID, speed);
        }

        /// <summary>
        /// Sends RUN_LOADER_SUBINDEX to the addressed board and returns its answer status.
        /// </summary>
        public int Restart(int unitID, int subUnitID)
        {
            return (int)SendCmdRestart(fd, unitID, subUnitID);
        }

        public int StartApplication(int unitID, int subUnitID)
        {
            return (int)Mod8.SendCmdStartApp(fd, unitID, subUnitID);
        }

        #endregion
  
    }
}
