/*
 * An abstract link to a device over a serial port or TCP, holding the buffers, timeouts and
 * addresses that every request shares. Subclasses open the channel and implement TxMsgWaitAnsw.
 * Received bytes pass one at a time through buildMsgRx, which keeps its decoder state in private
 * fields between calls and restarts at each unescaped STX. A frame is STX, optional sender and
 * receiver addresses, length, command, data, LRC and ETX, with ESC in front of a control byte
 * carried as data.
 */
using System;
using System.Threading;
using System.IO.Ports;
using System.Net.Sockets;


namespace PcProtLibrary
{
    public abstract class GesCom
    {
        public const int ESITO_OK = 1;
        public const int ESITO_ERR = 0;
        public const int ESITO_ERR_TOUT = -1;

        public const int ID_SER_COM = 101;
        public const int ID_TCP_COM = 102;
        /// <summary>
        /// Static, so every instance shares one value.
        /// </summary>
        protected static int idComType = -1;

        public byte CntMsg;

        public int SizeBuff;       // Dimensione BUFFER di TX/RX
        public int HeaderSize;     // Dimemsione dell'Header + lrc finale
        //			- (1) ADD TX    	=> campo non presente se il blocco la gestisce automaticamente
        //			- (1) ADD RX    	=> campo non presente se il blocco la gestisce automaticamente
        //			- (1) Lunghezza 	=> (compresi CMD & PAR) 
        //			- (1) Comanmdo
        //			- lrc (rx/tx)

        public int nBRx;         // Numero di caratteri in ricezione
        public int MsToutRxAnsw; // Atesa in msec, di risposta da parte del'ES		
        /// <summary>
        /// Starts unsignaled; it releases one waiter per Set and then resets.
        /// </summary>
        public AutoResetEvent answere;
        public bool frameRxOk;           // Esiste un frame corretto

        public int MaxBuffSlave;      // Buffer dell'ES
        public int ProtcolVersion;    // Versione del protocollo in uso

        public const int VersProtGesRetry = 2; 	// Da questa versione in poi esiste il meccanismo
        // del Retry	

        public byte[] msgDataTx;       // Buffer Ingresso messaggio verso la periferica (utente compresa)
        public byte[] msgDataRx;       // Buffer Ingresso messaggio verso la periferica (utente compresa)

        public byte Stx;
        public byte Etx;     // Informazioni sul protocollo in uso
        public byte Esc;

        public bool WithAdd;
        public byte MyAdd;


        protected TMsg msgRx;
        public int MaxHeaderEsc; // Numero massimo di carattere duplicati per carattere ESC

        // MODALITA STATO COM
        private int _counterError = 0;
        private bool _isInError = false;


        // variabili private
        bool esc;
        /// <summary>
        /// Decoder state: esc marks a pending escape, lrc is the running XOR, nByteRxMsg counts
        /// data bytes and rxHeader is the current step.
        /// </summary>
        byte lrc;
        int nByteRxMsg = 0;
        int rxHeader = 0;

        // strutture
        public struct TMsg
        {
            public byte stx;
            public byte txAdd;
            public byte rxAdd;
            public byte len;
            public byte cmd;
            /// <summary>
            /// The caller allocates this array; when it is null or full, buildMsgRx resets to wait
            /// for STX.
            /// </summary>
            public byte[] data;
            public byte cntMsg;
            public byte lrc;
            public byte etx;
        };

        /// <summary>
        /// Order matters, since rxHeader++ steps to the next state.
        /// </summary>
        enum RxHeader
        {
            RxStx,
            RxAddTx,
            RxAddRx,
            RxLen,
            RxCmd,
            RxData,
            RxLrc,
            RxEtx
        };


        public abstract bool openCom();
        public abstract void closeCom();
        public abstract string portName();
        public abstract bool isOpenCom();
        public abstract bool TxMsgWaitAnsw(ref byte[] msg, byte dstAdd, int MsTimeout, bool usageProtocolFeature);

        public bool IsComType(int id)
        {
            return idComType == id;
        }

        public abstract bool initSerCom(string comStr, int baudRate, Parity parity);
        public abstract bool initTcpCom(string ipStr, UInt16 port);



        /// <summary>
        /// SizeBuff may shrink later, but both arrays keep sizeBuff bytes.
        /// </summary>
        public GesCom(int sizeBuff, int maxBuffSlave, int headSize, int msToutRx, byte myAdd, bool withAdd)
        {
            SizeBuff = sizeBuff;
            HeaderSize = headSize;
            MsToutRxAnsw = msToutRx;
            MyAdd = myAdd;
            WithAdd = withAdd;

            answere = new AutoResetEvent(false);

            MaxBuffSlave = maxBuffSlave;

            msgDataRx = new byte[sizeBuff];
            msgDataTx = new byte[sizeBuff];
        }

        // Funzioni publiche	
        public int counterError
        {
            get { return _counterError; }
            set { _counterError = value; }
        }

        public bool isInError
        {
            get { return _isInError; }
            set { _isInError = value; }
        }

        /// <summary>
        /// SizeBuff 256, HeaderSize 6, slave 128, MaxHeaderEsc 4 and version 2 give 128 - 6 = 122
        /// as SizeBuff and 4 - 2 = 2 escapes, so 120 is returned. Lowering SizeBuff also lowers the
        /// file block limits.
        /// </summary>
        public int SetMaxDataProtocolSize(int bufferSlaveSize, int protocolVer)
        {
            int maxHeaderEsc = this.MaxHeaderEsc;
            this.ProtcolVersion = protocolVer;
            bufferSlaveSize -= this.HeaderSize;

            if (this.SizeBuff > bufferSlaveSize)// E' piu piccolo il buffer dello slave
                this.SizeBuff = bufferSlaveSize;
            else
                bufferSlaveSize = this.SizeBuff;	// Uniformo le dimensioni

            if (ProtcolVersion >= VersProtGesRetry)	// Siil protocollo viene gestito  dalla versione 2
                maxHeaderEsc -= 2;

            return bufferSlaveSize - maxHeaderEsc;
        }


        /// <summary>
        /// Big-endian from index 0 only: 00 00 01 00 gives 256.
        /// </summary>
        public long GET_LONG_PAR(ref byte[] buff)
        {
            return (((long)buff[0]) << 24) + (((long)buff[1]) << 16) + (((long)buff[2]) << 8) + ((long)buff[3]);
        }

        public int GET_WORD_PAR(ref byte[] buff)
        {
            return (buff[0] << 8) + buff[1];
        }

        /// <summary>
        /// Returns 4 so callers advance their index by it.
        /// </summary>
        public int SET_LONG_PAR(ref byte[] buff, int id, long val)
        {
            buff[id] = (byte)(val >> 24);
            id++;
            buff[id] = (byte)(val >> 16);
            id++;
            buff[id] = (byte)(val >> 8);
            id++;
            buff[id] = (byte)val;
            return (4);
        }

        /// <summary>
        /// Writes at indexes 0 and 1, big-endian.
        /// </summary>
        public int SET_WORD_PAR(ref byte[] buff, int val)
        {
            buff[0] = (byte)(val >> 8);
            buff[1] = (byte)val;
            return (2);
        }

        /// <summary>
        /// With the seed 0xAA, a frame passes when its LRC byte equals 0xAA XOR each decoded byte
        /// before it.
        /// </summary>
        protected void resetAnswer()
        {
            esc = false;
            lrc = 0xAA;
            nByteRxMsg = 0;
            rxHeader = (int)RxHeader.RxStx;
        }

        protected bool IsProtocolWithRetray()
        {
            return this.ProtcolVersion >= VersProtGesRetry;	// Si protocollo Retry
        }


        /// <summary>
        /// Returns true when the message ends: at an unescaped ETX, or at any other unescaped byte
        /// where ETX is due. frameOk is true only when the XOR, which includes the LRC byte, is 0.
        /// Bytes before STX are ignored, and an escaped STX, ETX or ESC is stored as data.
        /// </summary>
        protected bool buildMsgRx(byte chRx, ref TMsg msgOut, ref int lenMsgOut, ref bool frameOk)
        {
            bool isMsgOk = false;

            frameOk = false;

            if ((chRx == Stx) && (!esc))	// Inizio di un nuovo messaggio
                resetAnswer();

            if (rxHeader == (int)RxHeader.RxStx)
            {
                if (chRx == Stx)				//STX
                    rxHeader = WithAdd ? (int)RxHeader.RxAddTx : (int)RxHeader.RxLen;
            }
            else
            {
                if ((chRx == Etx) && (!esc))		// ETX
                {
                    isMsgOk = true;
                    frameOk = lrc == 0;
                }
                else if ((!esc) && (chRx == Esc))	// ESC
                    esc = true;
                else
                {
                    esc = false;
                    switch (rxHeader)
                    {
                        case (int)RxHeader.RxAddTx:
                            {
                                msgOut.txAdd = chRx;
                                rxHeader++;
                            }
                            break;

                        case (int)RxHeader.RxAddRx:
                            {
                                msgOut.rxAdd = chRx;
                                rxHeader++;
                            }
                            break;

                        case (int)RxHeader.RxLen:
                            {
                                msgOut.len = chRx;
                                nByteRxMsg = 0;
                                rxHeader++;
                            }
                            break;

                        case (int)RxHeader.RxCmd:
                            {
                                msgOut.cmd = chRx;
                                rxHeader++;
                            }
                            break;

                        case (int)RxHeader.RxData:
                            {
                                if (msgOut.data == null || nByteRxMsg >= msgOut.data.Length)
                                {
                                    resetAnswer();
                                    break;
                                }
                                msgOut.data[nByteRxMsg++] = chRx;
                                // len counts the command and data, so len 5 means 4 data bytes.
                                if (nByteRxMsg >= (msgOut.len - 1))
                                    rxHeader++;
                            }
                            break;

                        case (int)RxHeader.RxLrc:
                            {
                                msgOut.lrc = chRx;
                                rxHeader++;
                            }
                            break;

                        default:
                            {
                                isMsgOk = true;
                            }
                            break;
                    };
                    // STX, ETX and the ESC prefix never reach this XOR.
                    lrc ^= chRx;
                }
            }

            // Data bytes stored so far, even mid-message.
            lenMsgOut = nByteRxMsg;

            return isMsgOk;
        }
    }
}
