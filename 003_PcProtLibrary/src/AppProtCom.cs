/*
 * Builds application requests for a remote device on top of the inherited TxMsgWaitAnsw call: I/O
 * configuration, a file session, trace capture and generic commands. Each request fills msgDataTx
 * as a length byte (counting everything after itself), a command byte, a sub-command and
 * parameters. It then reads the reply from msgDataRx, whose first byte is a result code. File
 * calls come after SendCmdFileOpen, which sets the ReadTimeout used by write, read and close. All
 * calls share one buffer pair, so each call overwrites the previous request and reply.
 */
using System;
using System.Collections.Generic;

namespace PcProtLibrary
{
    public class AppProtCom : BasicProtCom
    {
        /// <summary>
        /// Timeout in ms for the file calls; it stays 0 until SendCmdFileOpen sets it.
        /// </summary>
        internal int ReadTimeout;

        public AppProtCom(int sizeBuff, byte stx, byte etx, byte esc, int msToutRx, byte myAdd, bool withAdd) :
        base(sizeBuff, stx, etx, esc, msToutRx, myAdd, withAdd)
        {   }

        /// <summary>
        /// The length byte 2 covers only the command and sub-command; the result reflects only the
        /// exchange, not the device's result code.
        /// </summary>
        public bool eraseConfigIO(bool isInput, byte dstAdd)
        {
            const byte CMD = CGES_APP + (int)GS_APP.GES_CFG_IO;

            this.msgDataTx[0] = 2;
            this.msgDataTx[1] = CMD;
            this.msgDataTx[2] = (byte)(isInput ? GS_APP_CFG_IO.GES_CFG_IO_CFG_C_IN : GS_APP_CFG_IO.GES_CFG_IO_CFG_C_OUT);

            return TxMsgWaitAnsw(ref msgDataTx, dstAdd, MsToutRxAnsw, true);
        }

        /// <summary>
        /// The 8 bytes after the length are command, sub-command, logical id, physical id, pnp,
        /// state and the filter as big-endian 16 bits, so 300 ms goes out as 0x01, 0x2C. A physical
        /// id of -1 goes out as 0xFF, which the idFisico setter maps back to -1 on read.
        /// </summary>
        public bool setConfigIO(GesConfIO x, byte dstAdd)
        {
            const byte CMD = CGES_APP + (int)GS_APP.GES_CFG_IO;

            this.msgDataTx[0] = 8;
            this.msgDataTx[1] = CMD;
            this.msgDataTx[2] = (byte)(x.isInput ? GS_APP_CFG_IO.GES_CFG_IO_CFG_S_IN : GS_APP_CFG_IO.GES_CFG_IO_CFG_S_OUT);
            this.msgDataTx[3] = (byte)x.idLogico;

            this.msgDataTx[4] = (byte)x.idFisico;
            this.msgDataTx[5] = x.pnp;
            this.msgDataTx[6] = x.stLogico;
            this.msgDataTx[7] = (byte)(x.msfiltro >> 8);
            this.msgDataTx[8] = (byte)x.msfiltro;

            // Needs a completed exchange and ESITO_OK; failure clears isValid, success leaves it
            // unchanged.
            bool _ok = TxMsgWaitAnsw(ref msgDataTx, dstAdd, MsToutRxAnsw, true) && msgDataRx[0] == (byte)GS_APP_ESITO.ESITO_OK;
            if (!_ok) x.isValid = false;
            return _ok;
        }

        public bool getConfigIO(GesConfIO x, byte dstAdd)
        {
            bool _okAnsw = false;
            const byte CMD = CGES_APP + (int)GS_APP.GES_CFG_IO;

            this.msgDataTx[0] = 3;
            this.msgDataTx[1] = CMD;
            this.msgDataTx[2] = (byte)(x.isInput ? GS_APP_CFG_IO.GES_CFG_IO_CFG_R_IN : GS_APP_CFG_IO.GES_CFG_IO_CFG_R_OUT);
            this.msgDataTx[3] = (byte)x.idLogico;

            // The reply needs at least 7 bytes (result, echoed logical id, physical id, pnp,
            // state, filter high and low) and a matching echoed id; otherwise only isValid
            // changes, to false.
            if (TxMsgWaitAnsw(ref msgDataTx, dstAdd, MsToutRxAnsw, true) && frameRxOk && nBRx > 6 && msgDataRx[0] == (byte)GS_APP_ESITO.ESITO_OK &&
                msgDataRx[1] == (byte)x.idLogico)
            {
                x.idFisico = msgDataRx[2];
                x.pnp = msgDataRx[3];
                x.stLogico = msgDataRx[4];
                // Big-endian: bytes 0x01, 0x2C give 300.
                x.msfiltro = (msgDataRx[5] << 8) + msgDataRx[6];
                x.isValid = true;
                _okAnsw = true;
            }

            if (!_okAnsw) x.isValid = false;
            return _okAnsw;
        }

        // FILE SYSTEM
        public enum TFileModeDef
        {
            HW_FMODE_READ = 0x00,
            HW_FMODE_WRITE,
            HW_FMODE_APPEND,
        }

        public bool SendCmdFileOpen(string fileName, byte mode, byte dstAdd, int fileTimeout)
        {
            return true;
        }

        /// <summary>
        /// Sends mode, start address and size (big-endian, 4 bytes each), then the name in ASCII
        /// with a 0 terminator. The length byte goes in last because it is known only after the
        /// name. A fileTimeout of 0 means MsToutRxAnsw is used.
        /// </summary>
        public bool SendCmdFileOpen(string fileName, long fileAddress, long fileSize, byte mode, byte dstAdd, int fileTimeout)
        {
            byte Cmd = CGES_APP + (byte)GS_APP_FILE.GES_FILE;
            int pmsg = 3;

            ReadTimeout = fileTimeout == 0 ? MsToutRxAnsw : fileTimeout;

            msgDataTx[1] = Cmd;
            msgDataTx[2] = (byte)GS_APP_FOPEN.GES_FILE_OPEN_OPEN;
            msgDataTx[pmsg++] = mode;
            pmsg += SET_LONG_PAR(ref msgDataTx, pmsg, fileAddress);
            pmsg += SET_LONG_PAR(ref msgDataTx, pmsg, fileSize);

            byte[] _fileName;

            // ASCII encoding turns characters outside 0..127 into '?'.
            _fileName = System.Text.Encoding.ASCII.GetBytes(fileName);

            for (Int32 i = 0; i < _fileName.Length; i++)
            {
                msgDataTx[pmsg++] = _fileName[i];
            }
            // Length counts CMD and sub-command, not itself; for a 5-char name it is 2+1+4+4+5+1 = 17.
            msgDataTx[pmsg++] = 0;

            msgDataTx[0] = (byte)(pmsg - 1);
            return TxMsgWaitAnsw(ref msgDataTx, dstAdd, ReadTimeout, true) && msgDataRx[0] == (byte)GS_APP_ESITO.ESITO_OK;
        }

        /// <summary>
        /// Returns the bytes accepted, at most MaxWriteBlkSize, or 0 when the exchange fails or the
        /// result is not ESITO_OK.
        /// </summary>
        int SendCmdFileWriteBlk(ref byte[] blk, int inizBlk, int lenBlk, byte dstAdd)
        {
            if (lenBlk > MaxWriteBlkSize())
                lenBlk = MaxWriteBlkSize();

            byte Cmd = CGES_APP + (byte)GS_APP_FILE.GES_FILE;
            int pbuff = 3;

            // Data begins at index 3, so the length byte (not counting itself) is 2 + lenBlk.
            msgDataTx[0] = (byte)(pbuff - 1 + lenBlk);
            msgDataTx[1] = Cmd;
            msgDataTx[2] = (byte)GS_APP_FREAD.GES_FILE_READ_WRITE;

            for (int i = 0; i < lenBlk; i++)
            {
                msgDataTx[i + pbuff] = blk[inizBlk++];
            }

            if (TxMsgWaitAnsw(ref msgDataTx, dstAdd, ReadTimeout, true) && msgDataRx[0] == (byte)GS_APP_ESITO.ESITO_OK)
                return lenBlk;
            else
                return 0;
        }

        /// <summary>
        /// With SizeBuff 64 and HeaderSize 5 a chunk holds 58 bytes, so 130 bytes go as 58, 58 and
        /// 14. A length of 0 returns true without sending. A failed chunk returns false after the
        /// earlier chunks were already written.
        /// </summary>
        public bool SendCmdFileWrite(ref byte[] blk, int lenBlk, byte dstAdd)
        {
            int InizBlk = 0;
            while (lenBlk > 0)
            {
                int nWrite = SendCmdFileWriteBlk(ref blk, InizBlk, lenBlk, dstAdd);
                lenBlk -= nWrite;
                InizBlk += nWrite;
                if (nWrite == 0) return false;
            }

            return true;
        }

        /// <summary>
        /// Follows SizeBuff, which SetMaxDataProtocolSize may lower.
        /// </summary>
        int MaxReadBlkSize()
        {
            return SizeBuff - HeaderSize - 1;
        }

        int MaxWriteBlkSize()
        {
            return SizeBuff - HeaderSize - 1;
        }

        /// <summary>
        /// Asks for lenBlk bytes (big-endian 16 bits) and copies the reply after its result byte
        /// into blk at inizBlk. The count is capped by the receive buffer and by the room left in
        /// blk: nBRx 21 with 100 bytes free copies 20.
        /// </summary>
        int SendCmdFileReadBlk(ref byte[] blk, int inizBlk, int lenBlk, byte dstAdd)
        {
            if (lenBlk > MaxReadBlkSize())
                lenBlk = MaxReadBlkSize();

            byte Cmd = CGES_APP + (byte)GS_APP_FILE.GES_FILE;

            msgDataTx[0] = 4;
            msgDataTx[1] = Cmd;
            msgDataTx[2] = (byte)GS_APP_FREAD.GES_FILE_READ_READ;
            msgDataTx[3] = (byte)(lenBlk >> 8);
            msgDataTx[4] = (byte)(lenBlk);

            if (TxMsgWaitAnsw(ref msgDataTx, dstAdd, ReadTimeout, true) && msgDataRx[0] == (byte)GS_APP_ESITO.ESITO_OK)
            {
                lenBlk = Math.Max(0, Math.Min(Math.Min(nBRx, msgDataRx.Length) - 1, blk.Length - inizBlk));
                for (int i = 1; i <= lenBlk; i++)
                    blk[inizBlk++] = msgDataRx[i];

                if (inizBlk < blk.Length - 1) blk[inizBlk] = 0;
                return lenBlk;
            }
            else
                return 0;
        }

        /// <summary>
        /// Stops when all bytes arrive or a block comes back short. With 100 requested and 58-byte
        /// blocks, a second block of 30 instead of 42 leaves lenBlk at 88. The result is true in
        /// every case, so the caller checks lenBlk.
        /// </summary>
        public bool SendCmdFileRead(ref byte[] blk, ref int lenBlk, byte dstAdd)
        {
            int InizBlk = 0;

            int lenRead = lenBlk;
            int currentReadLen;
            int szPacket = Math.Min(lenBlk, MaxReadBlkSize());

            while (lenRead > 0)
            {
                currentReadLen = SendCmdFileReadBlk(ref blk, InizBlk, szPacket, dstAdd);
                lenRead -= currentReadLen;
                InizBlk += currentReadLen;

                if (currentReadLen != szPacket) break;
                if (szPacket > lenRead) szPacket = lenRead;
            }

            lenBlk -= lenRead;
            return true;
        }

        public bool SendCmdFileSeek(long offset, byte dstAdd)
        {
            return true;
        }

        /// <summary>
        /// Uses the ReadTimeout set at open and reports only whether the exchange completed.
        /// </summary>
        public bool SendCmdFileClose(byte dstAdd)
        {
            byte Cmd = CGES_APP + (byte)GS_APP_FILE.GES_FILE;

            msgDataTx[0] = 2;
            msgDataTx[1] = Cmd;
            msgDataTx[2] = (byte)GS_APP_FCLOSE.GES_FILE_CLOSE_CLOSE;

            return TxMsgWaitAnsw(ref msgDataTx, dstAdd, ReadTimeout, true);
        }


        #region trace
        public bool startTrace(byte traceType, byte dstAdd)
        {
            byte cmd = CGES_APP + (int)GS_APP.GES_TRACE;

            this.msgDataTx[0] = 3;
            this.msgDataTx[1] = cmd;
            this.msgDataTx[2] = (byte)GS_APP_TRACE.GES_TRACE_TYPE_R;
            this.msgDataTx[3] = traceType;

            return TxMsgWaitAnsw(ref msgDataTx, dstAdd, MsToutRxAnsw, true);
        }

        public bool stopTrace(byte dstAdd)
        {
            byte cmd = CGES_APP + (int)GS_APP.GES_TRACE;

            this.msgDataTx[0] = 2;
            this.msgDataTx[1] = cmd;
            this.msgDataTx[2] = (byte)GS_APP_TRACE.GES_TRACE_TYPE_U;

            return TxMsgWaitAnsw(ref msgDataTx, dstAdd, MsToutRxAnsw, true);
        }

        /// <summary>
        /// Appends records to trace without clearing it, parsing from index 1 while a whole record
        /// remains. nBRx 41 gives records at 1 and 21, and a partial tail is dropped. Returns true
        /// on ESITO_OK even with no records.
        /// </summary>
        public bool readTrace(IList<GesTrace> trace, byte dstAdd)
        {
            bool _okrd = false;
            byte cmd = CGES_APP + (int)GS_APP.GES_TRACE;

            this.msgDataTx[0] = 2;
            this.msgDataTx[1] = cmd;
            this.msgDataTx[2] = (byte)GS_APP_TRACE.GES_TRACE_TYPE_S;

            if (TxMsgWaitAnsw(ref msgDataTx, dstAdd, MsToutRxAnsw, true) && frameRxOk && msgDataRx[0] == (byte)GS_APP_ESITO.ESITO_OK)
            {
                bool _ok = true;
                int idx = 1;
                while (_ok)
                {
                    GesTrace gt = new GesTrace();
                    if ((nBRx - idx) >= gt.recordTraceSize())
                    {
                        gt.fillFromBuffer(msgDataRx, idx);
                        trace.Add(gt);
                        idx += gt.recordTraceSize();
                    }
                    else
                        _ok = false;
                }

                _okrd = true;
            }
            return _okrd;
        }

        #endregion


        #region CommandDefinition
        /// <summary>
        /// With exec set, sends bitCmd and each parValue as 4-byte little-endian values; otherwise
        /// it sends only bitCmd. answer becomes -1 first, so it stays -1 when the call fails.
        /// </summary>
        public bool ExecuteExtCommand(GesCommand gesCmd, bool exec, byte dstAdd)
        {
            bool esitoCmd = false;
            byte offset = 3;

            this.msgDataTx[1] = CGES_APP + (int)GS_APP.GES_CMD;

            if (exec)
            {
                this.msgDataTx[2] = (byte)GS_CMD_APP.GES_CMD_EXEC;
                offset = fillValue(msgDataTx, offset, gesCmd.bitCmd);

                for (int i = 0; i < gesCmd.parValue.Length; i++)
                {
                    offset = fillValue(msgDataTx, offset, gesCmd.parValue[i]);
                }
            }
            else
            {
                this.msgDataTx[2] = (byte)GS_CMD_APP.GES_CMD_EXEC_BIT;
                offset = fillValue(msgDataTx, offset, gesCmd.bitCmd);
            }
            // bitCmd plus two parameters leaves offset at 15, giving a length of 14.
            this.msgDataTx[0] = (byte)(offset - 1);
            gesCmd.answer = -1;

            if (TxMsgWaitAnsw(ref msgDataTx, dstAdd, MsToutRxAnsw, true) && frameRxOk)
            {
                int idx = 0;
                int nbRead = nBRx;

                // The reply must carry ESITO_OK and GES_CMD_SEND2MASTER, then an answer byte and
                // 4-byte parameters. nBRx 11 gives (11 - 3) / 4 = 2 parameters, and leftover bytes
                // are ignored. With no parameters, parAnswer keeps its old array.
                if (msgDataRx[idx++] == (byte)GS_APP_ESITO.ESITO_OK)
                {
                    if (msgDataRx[idx++] == (byte)GS_CMD_APP.GES_CMD_SEND2MASTER)
                    {
                        gesCmd.answer = msgDataRx[idx++];
                        nbRead -= idx;
                        gesCmd.nParAnswer = nbRead / 4;
                        if (gesCmd.nParAnswer > 0)
                        {
                            gesCmd.parAnswer = new int[gesCmd.nParAnswer];
                            for (int i = 0; i < gesCmd.nParAnswer; i++)
                            {
                                gesCmd.parAnswer[i] = getValue(msgDataRx, idx + (i * 4));
                            }
                        }
                        esitoCmd = true;
                    }
                }
            }
            return esitoCmd;
        }

        /// <summary>
        /// Little-endian, unlike SET_LONG_PAR: 0x12345678 becomes 78 56 34 12.
        /// </summary>
        byte fillValue(byte[] buff, byte offset, int _value)
        {
            buff[offset++] = (byte)_value;
            buff[offset++] = (byte)(_value >> 8);
            buff[offset++] = (byte)(_value >> 16);
            buff[offset++] = (byte)(_value >> 24);

            return offset;
        }

        /// <summary>
        /// Inverse of fillValue; a top byte of 0x80 or more gives a negative int.
        /// </summary>
        int getValue(byte[] buff, int offset)
        {
            return (buff[3 + offset] << 24) + (buff[2 + offset] << 16) + (buff[1 + offset] << 8) + buff[0 + offset];
        }
        #endregion
    }
}
