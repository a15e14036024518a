using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using PcProtLibrary;

namespace PcProtLibrary
{
    /// <summary>
    /// Serialises board traffic with its own Mux, separate from the one in VariableMonitor, so list
    /// locking and link locking never block each other.
    /// </summary>
    public class PcProtocol : VariableMonitor, IProtocol
    {
        //lock object to synchronize access to the interface 
        private object Mux;
        private int updateDIn;
        private int updateDOut;
        private bool updateAIn;
        public Statistic Statistics { get; }

        public event EventHandler<ConnectionEventArgs> ConnectionChanged;
        public event EventHandler<System.ComponentModel.ProgressChangedEventArgs> ProgressChanged;

        private AppProtCom xCom;
        private GesCommandInfo generalCommand;
        private byte _destAdd;
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sizeBuff">dimesion of the buffer Use to receive message</param>
        /// <param name="stx">STX of the message</param>
        /// <param name="etx">ETX of the message</param>
        /// <param name="esc">ESC of the message</param>
        /// <param name="msToutRx">time out used to receive a messages</param>
        /// <param name="myAdd">maiun address</param>
        /// <param name="withAdd">set TRUE to ivalidate messages with address 255</param>
        public PcProtocol(int sizeBuff, Byte stx, Byte etx, Byte esc, int msToutRx,
            byte myAdd, bool withAdd)
        {
            xCom = new AppProtCom(sizeBuff, stx, etx, esc, msToutRx, myAdd, withAdd);
            Mux = new object();
            updateDIn = 0;
            updateDOut = 0;
            // Default command block: command at 30000, answer at 30001, parameters from 30002 for
            // five parameters.
            initGeneralCommand(30000, 5);
        }
        // Return the general command max number of parameter 
        public int getGeneralCommandNumMaxParameter()
        {
            return generalCommand.nMaxPar;
        }

        // reload the general command with a new structure 
        // INPUT
        //  gCommand : general command 
        public void initGeneralCommand(GesCommandInfo gCommand)
        {
            generalCommand = gCommand;
        }

        // reload the general command with a base address 
        // INPUT
        //  baseAddress : base address of the general command 
        //  npar        : Number of parameters
        public void initGeneralCommand(Int16 baseAddress = 30000, Int16 nMaxPar = 5)
        {
            generalCommand = new GesCommandInfo(baseAddress, nMaxPar);
        }

        public byte destAdd
        {
            get { return _destAdd; }
            set { _destAdd = value; }
        }

        //###################################  GENERAL INFO ###############################
        public bool getInfoBoard(Board board)
        {
            bool rit;
            lock (Mux)
                rit = xCom.GetInfoBoard(ref board.info, (Byte)board.DeviceId);
            return rit;
        }
        //###################################  VARIABLE ###################################
        bool initVar(IList<GesVar> varList, int idVar, int nVar)
        {
            // Reads variables upward from idVar; the loop goes on past idVar+nVar for as long as
            // reads stay valid, and below that bound it also steps over invalid ids.
            bool ret = false;
            bool cond;
            int iTo = idVar + nVar;
            lock (Mux)
                do
                {
                    GesVar var = new GesVar(idVar);
                    xCom.TxRxCmdReadVar(var, destAdd);
                    if (var.isValid)
                    {
                        cond = true;
                        ret = true;
                        varList.Add(var);
                    }
                    else
                        cond = false;
                    idVar++;
                } while (cond || idVar <= (iTo));
            return ret;
        }

        //###################################  COMMUNICATION ###################################


        // OPEN SERIAL  CHANNEL OF COMUNICATION
        public bool openChCom(String comStr, int baudRate, Parity parity)
        {
            return xCom.openSerCom(comStr, baudRate, parity);
        }
        // As in ModbusProtocol, a network link takes the host in comStr and the TCP port in baudRate.
        public bool Connect(String comStr, int baudRate, Parity parity, bool isTcpIp)
        {
            if (isTcpIp ? xCom.openTcpCom(comStr, (UInt16)baudRate) : xCom.openSerCom(comStr, baudRate, parity))
            {
                OnConnectionChanged();
                return true;
            }
            return false;
        }

        private void OnConnectionChanged()
        {
            // Raised both on connect and on close; Connected carries the link state read at that
            // moment.
            if (ConnectionChanged != null) ConnectionChanged(this, new ConnectionEventArgs { Connected = Opened });
        }

        //OPEN ETHERNET CHANNEL OF COMUNICATION
        public bool openTcpCom(String ip, UInt16 port)
        {
            return xCom.openTcpCom(ip, port);
        }
        public void Close()
        {
            // CLOSE CHANNEL OF COMMUNICATION
            xCom.closeCom();
            OnConnectionChanged();
        }

        public bool Opened { get { return xCom.isOpenCom(); } }
        public String portName()
        {
            return xCom.portName();
        }
        public string ConnectionString { get { return xCom.portName(); } }

        //Return the number of ERROR
        public int counterError()
        {
            return xCom.counterError;
        }
        // Returns true if ther is en ERROR
        public bool isInError()
        {
            return xCom.isInError;
        }
        public bool InError { get { return xCom.isInError; } }
        public int ReadTimeout { get { return xCom.ReadTimeout; } set { xCom.ReadTimeout = value; } }
        public int WriteParamMsDelay { get; set; }

        //###################################  COMMAND ################################### 
        // issue a WRITE ALL BOARD VARIABLE command 
        // INPUT 
        //   vList: List of variables 
        public bool CmdWriteBoardThisList(IEnumerable<GesVar> vList, bool enAutoSavePar = true)
        {
            // Records whether any parameter was written, so one flash save is issued after the
            // whole list instead of one per variable.
            bool hasParameter = false;
            bool ret = true;
            foreach (var var in vList)
            {
                if (var.IsParameter)
                    hasParameter = true;
                // The lock is taken per variable, so other callers can interleave between writes
                // of the same list.
                lock (Mux)
                    if (!xCom.TxRxCmdWriteVar(var, destAdd))
                        ret = false;
            }
            // Runs outside the lock and whatever the individual writes returned; the result is
            // false when any write failed.
            if (hasParameter && enAutoSavePar)
                xCom.SavePermanetVar(destAdd);
            return ret;
        }

        public bool CmdReadBoardThisList(IEnumerable<GesVar> vList)
        {
            bool ret = true;
            lock (Mux)
            {
                foreach (GesVar var in vList)
                    if (!xCom.TxRxCmdReadVar(var, destAdd))
                        ret = false;
            }
            return ret;
        }

        // issue a READ VARIABLE  command 
        // INPUT 
        //   var: Variable to read
        public bool CmdReadBoardThisVar(GesVar var)
        {
            bool ret;
            lock (Mux)
                ret = xCom.TxRxCmdReadVar(var, destAdd);
            return ret;
        }

        // issue a WRITE VARIABLE command 
        // INPUT 
        //   Var  : Variable
        //   enAutomaticSave: Set TRUE to save par into FLASH
        public bool CmdWriteBoardThisVar(GesVar var, bool enAutoSavePar = true)
        {
            bool ret = false;
            lock (Mux)
                if ((ret = xCom.TxRxCmdWriteVar(var, destAdd)) && (var.IsParameter & enAutoSavePar))
                    xCom.SavePermanetVar(destAdd);
            return ret;
        }

        public bool CmdSavePermanentWrite()
        {
            bool ret = false;
            lock (Mux)
                ret = xCom.SavePermanetVar(destAdd);
            return ret;
        }

        public bool CmdSetDeviceInMonitor(bool set)
        {
            bool ret = false;
            lock (Mux)
                ret = xCom.SetDeviceInMonitor(set, destAdd);
            return ret;
        }
        //ISSUE a REFRESH ALL  command 
        // Update all variable and all IO in a list  
        public bool RefreshAll(int deviceId)
        {
            return doRefreshList(deviceId);
        }

        /// <summary>
        /// Variables, digital IO and analog inputs are each refreshed on their own, so a failure in
        /// one part does not stop the others; any failure makes the result false.
        /// </summary>
        public bool doRefreshList(int deviceId)
        {
            bool ret = true;

            // The device address comes from deviceId, not destAdd, so the refresh can target a
            // board other than the one the Cmd methods use.
            lock (Mux)
                foreach (var var in VarsToUpdate)
                    if (!xCom.TxRxCmdReadVar(var, (byte)deviceId))
                        ret = false;
            // updateDIn and updateDOut act as counters; refresh goes on while the count stays
            // above zero.
            if (updateDIn > 0)
                if (!Read(deviceId, DiToUpdate))
                    ret = false;
            if (updateDOut > 0)
                if (!Read(deviceId, DoToUpdate))
                    ret = false;
            if (updateAIn)
            {
                int i = 0;
                lock (Mux)
                    for (int j = 0; j < AiToUpdate.Count; j++)
                    {
                        int x = 0;
                        if (!xCom.TxCmdReadAi(j, ref x, (byte)deviceId))
                        {
                            ret = false;
                            break;
                        }
                        AiToUpdate.updateIdx(i++, (short)(x));
                    }
            }
            return ret;
        }
        // ISSUEA and EXECUTE COMAND ON BOARDCommand
        // Input:
        // gCommand    : command to execute
        public int CmdExecuteBoardThisCommand(GesCommand gesCmd)
        {
            // extendedCmd picks between the variable-based handshake and the protocol's own
            // extended command message.
            if (!generalCommand.extendedCmd)
                return _CmdExecuteBoardThisCommand(gesCmd);
            else
                return _CmdExecuteBoardThisExtCommand(gesCmd);
        }
        private int _CmdExecuteBoardThisCommand(GesCommand gesCmd)
        {
            int ret = -1;
            bool flagOk = true;
            lock (Mux)
            {
                // WRITE PAREMETERS (typed as Long: an untyped GesVar writes no value bytes)
                for (int j = 0; j < gesCmd.nPAr; j++)
                {
                    GesVar vPar = new GesVar(generalCommand.idPar[j], gesCmd.parValue[j], TVarDef.TYPE_LONG);
                    if (!xCom.TxRxCmdWriteVar(vPar, destAdd))
                    {
                        flagOk = false;
                        break;
                    }
                }

                // WRITE the command, only when every parameter went through
                GesVar vCmd = new GesVar(generalCommand.idCmd, gesCmd.bitCmd, TVarDef.TYPE_LONG);
                flagOk = flagOk && xCom.TxRxCmdWriteVar(vCmd, destAdd);
                // The answer variable starts at 1 so the poll runs at least once; the board is
                // taken as busy while it reads 1.
                GesVar vAns = new GesVar(generalCommand.idAnswer, 1L);
                // No timeout: the loop ends only when the answer changes or a read fails, polling
                // every 5 ms. A failed write skips the poll.
                while (flagOk && vAns.value == 1)
                {
                    Thread.Sleep(5);
                    if (!xCom.TxRxCmdReadVar(vAns, destAdd))
                    {
                        flagOk = false;
                        break;
                    }
                }
                // Stores the last answer read even when a write or the polling failed, in which
                // case it is still 1.
                gesCmd.answer = (int)vAns.value;
            }
            gesCmd.nParAnswer = 0; // not use in this version of the protocol
            if (flagOk)
                ret = 1;
            return ret;
        }
        private int _CmdExecuteBoardThisExtCommand(GesCommand gesCmd)
        {
            int ret = -1;
            lock (Mux)
            {
                // Write the extend command
                if (xCom.ExecuteExtCommand(gesCmd, true, destAdd))
                {
                    // read the answer
                    bool flagOk = true;
                    // Same busy convention as the plain command: the board reports 1 while the
                    // command runs, so answer is polled until it changes.
                    while (gesCmd.answer == 1)
                    {
                        Thread.Sleep(5);
                        if (!xCom.ExecuteExtCommand(gesCmd, false, destAdd))
                        {
                            flagOk = false;
                            break;
                        }
                    }
                    if (flagOk)
                        ret = 1;

                }
            }
            return ret;
        }



        //###################################  IO ################################### 
        // ISSUE a WRITE IO command 
        [Obsolete]
        public bool CmdWriteDIOThisList(IEnumerable<GesVar> vList, bool enAutoSavePar = true)
        {
            return CmdWriteBoardThisList(vList, enAutoSavePar);
        }
        // ISSUE a READ IO command 
        // INPUT 
        //  vList: list to contein the value read
        public bool CmdReadDInThisList(IList<GesIO> vList, byte? dstAdd = null)
        {
            lock (Mux)
            {
                // Each read returns one 16-bit word, so inputs are fetched in groups of 16; for
                // example 20 inputs need words 0 and 1.
                int len = vList.Count, i = 0, cont = 0;
                while (i < len)
                {
                    int buff = 0;
                    if (!xCom.TxCmdReadDi(cont, ref buff, dstAdd ?? destAdd))
                        return false;
                    vList.updateDI(cont++, (Int16)buff);
                    i += 16;
                }
            }
            return true;
        }
        public bool CmdReadDOutThisList(IList<GesIO> vList, byte? dstAdd = null)
        {
            lock (Mux)
            {
                int len = vList.Count, i = 0, cont = 0;
                while (i < len)
                {
                    int buff = 0;
                    if (!xCom.TxCmdReadDOut(cont, ref buff, dstAdd ?? destAdd))
                        return false;
                    // Outputs are updated through updateDI, the same routine used for inputs.
                    vList.updateDI(cont++, (Int16)buff);
                    i += 16;
                }
            }
            return true;
        }
        //ISSUE a WRITE IO command 
        // INPUT 
        //  vList: list of the outputs to write
        public bool CmdWriteDOutThisList(IList<GesIO> vList)
        {
            lock (Mux)
            {
                int len = vList.Count, i = 0, cont = 0;
                while (i < len)
                {
                    // Packs up to 16 outputs of word cont into one mask, so each output word is
                    // written in a single message.
                    int mask = vList.fillImageDO(cont);
                    if (!xCom.TxCmdWriteDOut(cont, mask, destAdd))
                        return false;
                    i += 16;
                    cont++;
                }
            }
            return true;
        }
        //###################################  REFRESH ########################## 

        // STOP THE REFRESH OF digital inputs or outputs
        // INPUT:
        //  isOut: TRUE for outputs
        public void stopIORefresh(bool isOut)
        {
            lock (Mux)
            {
                // Counters only go down here and nothing stops them going below zero, so stop
                // calls need to match the starts.
                if (isOut)
                    updateDOut--;
                else
                    updateDIn--;
            }
        }

        // STOP THE REFRESH of analog inputs
        public void stopAnalogRefresh()
        {
            lock (Mux)
                updateAIn = false;
        }

        //###################################  TRACE ###################################
        // Issue the START TRACE command 
        public bool CmdStartTrace(Byte traceType)
        {
            return xCom.startTrace(traceType, destAdd);
        }

        // Issue the STOP TRACE command 
        public bool CmdStopTrace()
        {
            return xCom.stopTrace(destAdd);
        }
        public bool StartTrace(int deviceId, int traceType)
        {
            return xCom.startTrace((byte)traceType, (byte)deviceId);
        }

        // Issue the STOP TRACE command 
        public bool StopTrace(int deviceId)
        {
            return xCom.stopTrace((byte)deviceId);
        }

        // Issue the READ TRACE command 
        public bool CmdReadTrace(IList<GesTrace> trace)
        {
            return xCom.readTrace(trace, destAdd);
        }
        public bool Read(int deviceId, IList<GesTrace> trace)
        {
            return xCom.readTrace(trace, (byte)deviceId);
        }
        //###################################  CONFIGURATION ############## 
        // Issue the eraseConfigIO
        bool CmdEraseConfigIO(bool isInput)
        {
            bool ret = false;
            lock (Mux)
                ret = xCom.eraseConfigIO(isInput, destAdd);
            return ret;
        }

        // Issue the setConfigIO: CONFIGURE a LIST OF INPUTS and OUTPUTS
        public bool CmdSetTheseConfigIO(GesConfIOList cList)
        {
            bool ret = true;
            bool flagInput = false;
            bool flagOutput = false;
            foreach (var cfio in cList)
            {
                if (cfio.isInput)
                {
                    if (!flagInput)
                        flagInput = CmdEraseConfigIO(true);
                    // The erase is tried again on every item until it succeeds, and each failed
                    // erase makes the result false.
                    if (!flagInput) ret = false;
                }
                else
                {
                    if (!flagOutput)
                        flagOutput = CmdEraseConfigIO(false);
                    if (!flagOutput) ret = false;
                }
                // Each item is still written when its erase failed.
                lock (Mux)
                    if (!xCom.setConfigIO(cfio, destAdd))
                        ret = false;
            }
            return ret;
        }

        // Issue the getConfigIO :  GET the CONFIGURATION a LIST of INPUTS and/or OUTPUTS.     
        public bool CmdGetTheseConfigIO(GesConfIOList cList)
        {
            bool ret = true;
            foreach (var cfio in cList)
                lock (Mux)
                    if (!xCom.getConfigIO(cfio, destAdd))
                        ret = false;
            return ret;
        }
        //#################################### FILE TRANSFER ###########################################  
        public bool CmdFileOpen(string fileName, long fileAddress, long fileSize, bool modeWr, int fileTimeout = 0)
        {
            return xCom.SendCmdFileOpen(fileName, fileAddress, fileSize,
                modeWr ? (byte)AppProtCom.TFileModeDef.HW_FMODE_WRITE : (byte)AppProtCom.TFileModeDef.HW_FMODE_READ, destAdd, fileTimeout);
        }

        public bool CmdFileWrite(ref Byte[] blk, int lenBlk)
        {
            return xCom.SendCmdFileWrite(ref blk, lenBlk, destAdd);
        }
        public bool CmdFileWrite(string str)
        {
            Byte[] blk = System.Text.Encoding.ASCII.GetBytes(str);
            return xCom.SendCmdFileWrite(ref blk, blk.Length, destAdd);
        }
        // return a block if read with succeful 
        // return TRUE of if read is succesful also if end of file
        public bool CmdFileRead(ref Byte[] blk, ref int lenBlk)
        {
            return xCom.SendCmdFileRead(ref blk, ref lenBlk, destAdd);
        }
        public bool CmdFileRead(ref string str)
        {
            int cnt = 500;
            Byte[] blk = new Byte[cnt];
            // The board sends at most 500 bytes per block; a block shorter than 500 marks the end
            // of the file. A file whose length is an exact multiple of 500 needs one more, empty
            // read.
            while (cnt == 500)
            {
                if (!xCom.SendCmdFileRead(ref blk, ref cnt, destAdd))
                    return false;
                // The text is appended to whatever str already holds.
                str += System.Text.Encoding.ASCII.GetString(blk, 0, cnt);
            }
            return true;
        }
        public bool CmdFileClose()
        {
            return xCom.SendCmdFileClose(destAdd);
        }

        //###################################  PROTOCOL INTERFACE ###################################
        public bool Read(int deviceId, out Info info)
        {
            Board board = new Board();
            board.DeviceId = deviceId;
            bool ret = getInfoBoard(board);
            info = board.info;
            info.Address = deviceId;
            return ret;
        }
        // Reads the whole file in blocks of 500 bytes (a short block is the end of file), or its
        // first maxLength bytes when maxLength is not negative; null when the open fails.
        public System.IO.Stream Read(int deviceId, string filename, int addFile, int maxLength = -1)
        {
            if (!CmdFileOpen(filename, addFile, 0, false))
                return null;
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            Byte[] blk = new Byte[500];
            int cnt = blk.Length;
            while (cnt == blk.Length && (maxLength < 0 || ms.Length < maxLength))
            {
                CmdFileRead(ref blk, ref cnt);
                ms.Write(blk, 0, maxLength < 0 ? cnt : (int)Math.Min(cnt, maxLength - ms.Length));
            }
            CmdFileClose();
            ms.Position = 0;
            return ms;
        }
        public bool Read(int deviceId, IEnumerable<GesIO> dio)
        {
            bool ret = true;
            // The IO is split by direction and read from deviceId.
            if (!CmdReadDInThisList(dio.Where(i => !i.isOut).ToList(), (byte)deviceId))
                ret = false;
            if (!CmdReadDOutThisList(dio.Where(i => i.isOut).ToList(), (byte)deviceId))
                ret = false;
            return ret;
        }
        public bool Read(int deviceId, IEnumerable<GesVar> vars)
        {
            return CmdReadBoardThisList(vars);
        }
        public bool Read(int deviceId, GesVar var)
        {
            return CmdReadBoardThisVar(var);
        }
        public bool Write(int deviceId, IEnumerable<GesIO> dio)
        {
            return CmdWriteDOutThisList(dio.Where(i => i.isOut).ToList());
        }
        public bool Write(int deviceId, GesIO dio)
        {
            IList<GesIO> dioList = new List<GesIO>();
            dioList.Add(dio);
            return CmdWriteDOutThisList(dioList.Where(i => i.isOut).ToList());
        }
        public bool Write(int deviceId, IEnumerable<GesVar> vars)
        {
            return CmdWriteBoardThisList(vars, true);
        }
        public bool Write(int deviceId, GesVar var)
        {
            return CmdWriteBoardThisVar(var, true);
        }
        public int ExecuteCommand(int deviceId, GesCommand cmd)
        {
            return CmdExecuteBoardThisCommand(cmd);
        }
        public bool SetDeviceInMonitor(int deviceId, bool monitor)
        {
            return CmdSetDeviceInMonitor(monitor);
        }
    }
}
