using System.Linq;
using System.Runtime.InteropServices;


namespace PcProtLibrary
{
	/// <summary>
	/// Front end for the board protocol: builds command payloads in msgDataTx and parses replies
	/// from msgDataRx, while framing and transport are delegated to a SerCom or TcpCom. Commands
	/// need an open port; they return false if it is not open.
	/// </summary>
	public class BasicProtCom
	{

		public const int ID_BASE_PAR = 0;
		/// <summary>
		/// Variable ids begin at this offset, so an id of 10000 or more refers to a variable and
		/// anything lower refers to a parameter.
		/// </summary>
		public const int ID_BASE_VAR = 10000;
		protected const byte READ_PAR = 112;
		protected const byte WRITE_PAR = 113;
		protected const byte READ_VAR = 114;
		protected const byte WRITE_VAR = 115;
		protected const byte READ_DI = 116;
		protected const byte READ_AI = 117;
		protected const byte READ_DOUT = 118;
		protected const byte WRITE_DOUT = 119;
		protected const byte GET_INFO_BOARD = 125;
		protected const byte INIT_COM_PC = 127;
		protected const byte END_COM_PC = 126;
		protected const byte ENTRY_IN_MONITOR = 128;
		protected const byte EXIT_DA_MONITOR = 129;
		protected const byte CMD_DP_SAVE = 130;
		protected const byte CMD_FILE_MANAGE = 131;
		/// <summary>
		/// These sub-codes and the ones that follow are sub-command bytes within CMD_FILE_MANAGE,
		/// CMD_TRACE, CMD_CONF_IO and CMD_EXT, so their values can overlap with each other.
		/// </summary>
		protected const byte CMD_FILE_OPEN = 0;
		protected const byte CMD_FILE_WRITE = 1;
		protected const byte CMD_FILE_READ = 2;
		protected const byte CMD_FILE_SEEK = 3;
		protected const byte CMD_FILE_CLOSE = 4;
		protected const byte CMD_TRACE = 132;
		protected const byte CMD_TRACE_START_TYPE = 0;
		protected const byte CMD_TRACE_READ = 1;
		protected const byte CMD_TRACE_STOP = 2;
		protected const byte CMD_CONF_IO = 133;
		protected const byte CMD_CONF_ERASE_DI = 0;
		protected const byte CMD_CONF_SET_DI = 1;
		protected const byte CMD_CONF_GET_DI = 2;
		protected const byte CMD_CONF_ERASE_DO = 3;
		protected const byte CMD_CONF_SET_DO = 4;
		protected const byte CMD_CONF_GET_DO = 5;
		protected const byte CMD_EXT = 134;
		protected const byte CMD_EXT_EXE = 1;
		protected const byte CMD_EXT_ANSW = 2;

		// AppProtCom's names for the same family: the application commands start at
		// CMD_FILE_MANAGE, and the sub-codes and the result byte are the constants above and
		// GesCom.ESITO_OK/ESITO_ERR.
		protected const byte CGES_APP = CMD_FILE_MANAGE;
		protected enum GS_APP { GES_FILE = CMD_FILE_MANAGE - CGES_APP, GES_TRACE = CMD_TRACE - CGES_APP, GES_CFG_IO = CMD_CONF_IO - CGES_APP, GES_CMD = CMD_EXT - CGES_APP }
		protected enum GS_APP_FILE { GES_FILE = GS_APP.GES_FILE }
		protected enum GS_APP_FOPEN { GES_FILE_OPEN_OPEN = CMD_FILE_OPEN }
		protected enum GS_APP_FREAD { GES_FILE_READ_WRITE = CMD_FILE_WRITE, GES_FILE_READ_READ = CMD_FILE_READ }
		protected enum GS_APP_FCLOSE { GES_FILE_CLOSE_CLOSE = CMD_FILE_CLOSE }
		protected enum GS_APP_TRACE { GES_TRACE_TYPE_R = CMD_TRACE_START_TYPE, GES_TRACE_TYPE_S = CMD_TRACE_READ, GES_TRACE_TYPE_U = CMD_TRACE_STOP }
		protected enum GS_APP_CFG_IO
		{
			GES_CFG_IO_CFG_C_IN = CMD_CONF_ERASE_DI, GES_CFG_IO_CFG_S_IN = CMD_CONF_SET_DI, GES_CFG_IO_CFG_R_IN = CMD_CONF_GET_DI,
			GES_CFG_IO_CFG_C_OUT = CMD_CONF_ERASE_DO, GES_CFG_IO_CFG_S_OUT = CMD_CONF_SET_DO, GES_CFG_IO_CFG_R_OUT = CMD_CONF_GET_DO
		}
		protected enum GS_APP_ESITO { ESITO_ERR = GesCom.ESITO_ERR, ESITO_OK = GesCom.ESITO_OK }
		// GES_CMD_EXEC_BIT (send the command bits only, to poll the answer) has no constant of its
		// own: 0, the sub-code left free below CMD_EXT_EXE, is picked from the pattern.
		protected enum GS_CMD_APP { GES_CMD_EXEC_BIT = 0, GES_CMD_EXEC = CMD_EXT_EXE, GES_CMD_SEND2MASTER = CMD_EXT_ANSW }



		//! primitive comunication
		GesCom gesCom;


		/// <summary>
		/// Both arrays are the buffers owned by the current transport and are reassigned whenever a
		/// port is opened. Byte 0 holds the payload length excluding itself, and byte 1 holds the
		/// command.
		/// </summary>
		public byte[] msgDataTx;    //!< transmitted message
		public byte[] msgDataRx;	//!< received message

		int sizeBuff;
		byte stx;
		byte etx;
		byte esc;
		byte myAdd;
		int msToutRx;
		bool withAdd;



		//! constructor that sets the basic port data
		/*!
		  \param _sizeBuff size in byte of the msg buffer
		  \param _stx Start delimeter character
		  \param _etx End delimeter character
		  \param _esc Eschape character
		  \param _msToutRx Message timeout
		*/
		public BasicProtCom(int _sizeBuff, byte _stx, byte _etx, byte _esc, int _msToutRx, byte _myAdd, bool _withAdd)
		{
			sizeBuff = _sizeBuff;
			stx = _stx;
			etx = _etx;
			esc = _esc;
			myAdd = _myAdd;
			msToutRx = _msToutRx;
			withAdd = _withAdd;
		}



		//! open comunication in port serial
		/*!
		  \param comStr Port name, e.g. "COM1"
		  \param baudRate Baud rate of the serial port
		  \param parity Parity of the serial port
		  \return true if successful otherwise it returns false
		*/

		public bool openSerCom(string comStr, int baudRate, System.IO.Ports.Parity parity)
		{
			bool ok = false;



			// The serial transport is created once and then reused, so a later call only changes
			// the port settings. If gesCom is already a TcpCom, initSerCom on it returns false and
			// the open fails.
			if (gesCom == null)
			{
				gesCom = new SerCom(sizeBuff, stx, etx, esc, msToutRx, myAdd, withAdd);
			}
			msgDataTx = gesCom.msgDataTx;
			msgDataRx = gesCom.msgDataRx;
			if (gesCom.initSerCom(comStr, baudRate, parity))
			{
				ok = gesCom.openCom();
			}

			return ok;
		}

		//! open comunication connecting to ip:port specified
		/*!
		  \param ip Ip address of the device
		  \param port In tcp ip port, type ushort: unsigned short int
		  \return true if successful otherwise it returns false
		*/
		public bool openTcpCom(string ip, ushort port)
		{
			bool ok = false;
			if (gesCom != null)
			{
				// A TCP open always throws the old transport away and builds a new one, so any
				// settings made through the properties below are lost.
				gesCom.closeCom();
			}
			gesCom = new TcpCom(sizeBuff, stx, etx, esc, msToutRx, myAdd, withAdd);
			msgDataTx = gesCom.msgDataTx;
			msgDataRx = gesCom.msgDataRx;
			if (gesCom.initTcpCom(ip, port))
			{
				ok = gesCom.openCom();
			}
			return ok;
		}


		public int counterError
		{
			get
			{
				if (gesCom != null)
					return gesCom.counterError;
				else
					return 0;

			}
			set
			{
				if (gesCom != null)
				{
					gesCom.counterError = value;
				}

			}
		}
		public bool isInError
		{
			get
			{
				return gesCom != null ? gesCom.isInError : false;

			}
			set
			{
				if (gesCom != null)
				{
					gesCom.isInError = value;
				}

			}
		}

		public int MaxBuffSlave
		{
			get
			{
				if (gesCom != null)
					return gesCom.MaxBuffSlave;
				else
					return 0;

			}
			set
			{
				if (gesCom != null)
				{
					gesCom.MaxBuffSlave = value;
				}

			}
		}



		//! Return the name of the port that is in use for the comunication
		/*!
		  \retuns a string with the port name. If there is no comunication it returns an empty string
		*/
		public string portName()
		{
			if (gesCom != null)
				return gesCom.portName();
			else
				return "";
		}



		//! check if comunication is open
		/*!
		  \returns true if the port is open otherwise it returns false
		*/
		public bool isOpenCom()
		{
			return gesCom != null ? gesCom.isOpenCom() : false;
		}



		//! close comunication
		public void closeCom()
		{
			if (gesCom != null)
			{
				gesCom.closeCom();
			}
		}

		public byte CntMsg
		{
			get
			{
				// This is the only wrapper with no null check, so reading it before any open
				// throws.
				return gesCom.CntMsg;
			}
			set
			{
				if (gesCom != null)
				{
					gesCom.CntMsg = value;
				}

			}
		}

		public bool TxMsgWaitAnsw(ref byte[] msg, byte dstAdd, int MsTimeout, bool usageProtocolFeature = true)
		{
			if (gesCom != null)
				return gesCom.TxMsgWaitAnsw(ref msg, dstAdd, MsTimeout, usageProtocolFeature);
			else
				return false;
		}
		public int SET_LONG_PAR(ref byte[] buff, int id, long val)
		{
			if (gesCom != null)
				return gesCom.SET_LONG_PAR(ref buff, id, val);
			else
				return 0;
		}
		public int SizeBuff
		{
			get
			{
				if (gesCom != null)
					return gesCom.SizeBuff;
				else
					return 0;

			}
			set
			{
				if (gesCom != null)
				{
					gesCom.SizeBuff = value;
				}

			}
		}
		public int HeaderSize
		{
			get
			{
				if (gesCom != null)
					return gesCom.HeaderSize;
				else
					return 0;

			}
			set
			{
				if (gesCom != null)
				{
					gesCom.HeaderSize = value;
				}

			}
		}
		public int nBRx
		{
			get
			{
				if (gesCom != null)
					return gesCom.nBRx;
				else
					return 0;

			}
			set
			{
				if (gesCom != null)
				{
					gesCom.nBRx = value;
				}

			}
		}
		public int MsToutRxAnsw
		{
			get
			{
				if (gesCom != null)
					return gesCom.MsToutRxAnsw;
				else
					return 0;

			}
			set
			{
				if (gesCom != null)
				{
					gesCom.MsToutRxAnsw = value;
				}

			}
		}


		public bool frameRxOk
		{
			get
			{
				return gesCom != null ? gesCom.frameRxOk : false;

			}
			set
			{
				if (gesCom != null)
				{
					gesCom.frameRxOk = value;
				}

			}
		}

		public int SetMaxDataProtocolSize(int bufferSlaveSize, int protocolVer)
		{
			if (gesCom != null)
				return gesCom.SetMaxDataProtocolSize(bufferSlaveSize, protocolVer);
			else
				return 0;
		}



		//! transmit a request to read a variable of the device
		/*!
		  \param x variable that has to be read
		  \returns true if transmission is successful
		*/
		bool TxCmdReadVar(GesVar x, byte dstAdd)
		{
			if (!isOpenCom())
				return false;

			int addr;
			byte cmdProt = (x.IsParameter) ? READ_PAR : READ_VAR;

			addr = x.idVar;

			// The length of 3 covers the command byte plus the two id bytes. For example, id 10005
			// goes out as 0x27 then 0x15, high byte first.
			msgDataTx[0] = 3;                             //!< init the length of the msg that has to be trasmitted
			msgDataTx[1] = cmdProt;                       //!< CMD assignment

			msgDataTx[2] = (byte)(addr >> 8);             //!< Address of the first byte of the var 
			msgDataTx[3] = (byte)(addr);                  //!< Start address MSB first

			return TxMsgWaitAnsw(ref msgDataTx, dstAdd, MsToutRxAnsw);
		}



		public bool TxRxCmdReadVar(GesVar x, byte dstAdd)
		{
			bool ret = false;
			if (TxCmdReadVar(x, dstAdd))
			{
				// A reply counts only if byte 0 is 1 and there are more than 6 bytes. Bytes 3 and
				// 4 carry the echoed id, byte 5 the type, and the value starts at byte 6.
				if (gesCom.frameRxOk && gesCom.nBRx > 6 && msgDataRx[0] == GesCom.ESITO_OK)
				{
					int id = (msgDataRx[3] << 8) + msgDataRx[4];
					x.memoVar((TVarDef)msgDataRx[5], gesCom.nBRx - 6, msgDataRx.Skip(6).ToArray());
					ret = true;
				}
				// inError is set only when the frame went out and came back but was rejected. A
				// transmit failure leaves the flag untouched.
				if (!ret)
					x.inError = true;
			}
			return ret;
		}

		//! transmit a request to write a variable of the device
		/*!
		  \param x variable that has to be written
		  \returns true if transmission is successful
		*/
		bool TxCmdWriteVar(GesVar x, byte dstAdd)
		{
			if (!isOpenCom())
				return false;

			int addr;
			byte cmdProt = (x.IsParameter) ? WRITE_PAR : WRITE_VAR;

			addr = x.idVar;

			// The header is 7 bytes (length, command, two id bytes, two length bytes, type)
			// followed by the value. With x.len = 4 that makes 11 bytes, and byte 0 is 10.
			int nByte = 7 + x.len;

			msgDataTx[0] = (byte)(nByte - 1);                    //!< init the length of the msg that has to be trasmitted
			msgDataTx[1] = cmdProt;                       //!< CMD assignment

			msgDataTx[2] = (byte)(addr >> 8);             //!< Address of the first byte of the var 
			msgDataTx[3] = (byte)(addr);                  //!< Start address MSB first

			msgDataTx[4] = (byte)(x.len >> 8);
			msgDataTx[5] = (byte)(x.len);

			msgDataTx[6] = (byte)(x.type);


			x.fillBuff(msgDataTx, 7);

			return TxMsgWaitAnsw(ref msgDataTx, dstAdd, MsToutRxAnsw);
		}



		public bool TxRxCmdWriteVar(GesVar x, byte dstAdd)
		{
			bool ret = false;
			if (TxCmdWriteVar(x, dstAdd))
			{
				// As for reads, the frame must be valid and the status byte in msgDataRx[0] 1.
				if (frameRxOk && msgDataRx[0] == GesCom.ESITO_OK)
				{
					ret = true;
				}
			}
			return ret;
		}


		bool TxCmdGetInfoBoard(byte dstAdd)
		{
			byte cmdProt = GET_INFO_BOARD;

			if (!isOpenCom())
				return false;

			// The two bytes after the command are fixed at 0 and 2, and the message counter is
			// added here by hand. The send passes usageProtocolFeature false so the transport does
			// not append a second counter.
			msgDataTx[0] = 4;   //!< init the length of the msg that has to be trasmitted
			msgDataTx[1] = cmdProt; //!< CMD assignment
			msgDataTx[2] = 0;   //!< Address of the first byte of the var 
			msgDataTx[3] = 2;   //!< Start address MSB first
			msgDataTx[4] = CntMsg++;

			return TxMsgWaitAnsw(ref msgDataTx, dstAdd, MsToutRxAnsw, false);
		}

		public bool GetInfoBoard(ref Info x, byte dstAdd)
		{
			bool ret = false;
			if (TxCmdGetInfoBoard(dstAdd) && frameRxOk)
			{
				int i = 0;
				int nb = nBRx;
				// Reply layout: status, then the software version high and low bytes, then two
				// skipped bytes, then optional counts and the protocol version. Any field beyond
				// nBRx reads as 0, which keeps short replies from older boards valid.
				if (msgDataRx[i++] == GesCom.ESITO_OK)
				{
					x.vers_sw_h = msgDataRx[i++];
					x.vers_sw_l = msgDataRx[i++];
					i++;
					i++;
					x.n_dinput = i < nb ? msgDataRx[i++] : 0;      /*> numero ingressi digitali */
					x.n_ainput = i < nb ? msgDataRx[i++] : 0;      /*> numero ingressi analogici */
					x.n_doutput = i < nb ? msgDataRx[i++] : 0;     /*> numero uscite digitali */
					x.n_aoutput = i < nb ? msgDataRx[i++] : 0;     /*> numero uscite analogiche */
					x.ver_prot_h = i < nb ? msgDataRx[i++] : 0;     /*> versione protocollo */
					x.ver_prot_l = i < nb ? msgDataRx[i++] : 0;
					x.additionalBytes = i < nb ? msgDataRx[i++] : 0;

					// The slave buffer size (bytes 12 and 13) is taken from the reply only when the
					// frame holds them; otherwise the current MaxBuffSlave is kept. For example,
					// bytes 0x01 0x00 give 256.
					int maxBuffSlave = (nb > 13) ? ((msgDataRx[i++]) << 8) + (msgDataRx[i++]) : MaxBuffSlave;


					// The protocol version is combined into a single number, so version 1.2
					// becomes 0x0102, which is 258.
					x.maxPacketSize = SetMaxDataProtocolSize(maxBuffSlave, ((x.ver_prot_h) << 8) + x.ver_prot_l);

					ret = true;
				}
			}
			return ret;
		}



		//! transmit and receive a request to read a digital input
		/*!
		  \param idGrp number of the group digital input to be read
		  \param val returned value
		  \returns true if the response is correct
		*/
		public bool TxCmdReadDi(int idGrp, ref int val, byte dstAdd)
		{
			bool ret = false;
			byte cmdProt = READ_DI;

			if (!isOpenCom())
				return false;

			msgDataTx[0] = 3; // Length of the frame that has to be trasmitted
			msgDataTx[1] = cmdProt; // CMD assignment
			msgDataTx[2] = (byte)(idGrp >> 8); // Address of the first byte of the var 
			msgDataTx[3] = (byte)(idGrp); // Start address MSB first

			if (TxMsgWaitAnsw(ref msgDataTx, dstAdd, MsToutRxAnsw) && frameRxOk && msgDataRx[0] == GesCom.ESITO_OK)
			{
				// The value comes back big-endian in bytes 3 and 4, giving a range of 0 to 65535.
				val = ((msgDataRx[3]) << 8) + (msgDataRx[4]);
				ret = true;
			}

			return ret;
		}

		//! transmit and receive a request to read a digital output
		/*!
		  \param idGrp number of the group digital output to be read
		  \param val returned value
		  \returns true if the response is correct
		*/
		public bool TxCmdReadDOut(int idGrp, ref int val, byte dstAdd)
		{
			bool ret = false;
			byte cmdProt = READ_DOUT;

			if (!isOpenCom())
				return false;

			msgDataTx[0] = 3; // Length of the frame that has to be trasmitted
			msgDataTx[1] = cmdProt; // CMD assignment
			msgDataTx[2] = (byte)(idGrp >> 8); // Address of the first byte of the var 
			msgDataTx[3] = (byte)(idGrp); // Start address MSB first

			if (TxMsgWaitAnsw(ref msgDataTx, dstAdd, MsToutRxAnsw) && frameRxOk && msgDataRx[0] == GesCom.ESITO_OK)
			{
				val = ((msgDataRx[3]) << 8) + (msgDataRx[4]);
				ret = true;
			}

			return ret;
		}



		//! transmit a request to write a digital output
		/*!
		  \param val value to be written
		  \returns true if the response is correct
		*/
		public bool TxCmdWriteDOut(int idGrp, int val, byte dstAdd)
		{
			byte cmdProt = WRITE_DOUT;

			if (!isOpenCom())
				return false;

			msgDataTx[0] = 5;   //!< init the length of the msg that has to be trasmitted
			msgDataTx[1] = cmdProt; //!< CMD assignment
			msgDataTx[2] = (byte)(idGrp >> 8); //!< Address of the first byte of the var 
			msgDataTx[3] = (byte)(idGrp); //!< Start address MSB first

			// Only the low 16 bits of val are sent, so for example 0x12345 goes out as 0x23 0x45.
			msgDataTx[4] = (byte)(val >> 8);
			msgDataTx[5] = (byte)val;

			return TxMsgWaitAnsw(ref msgDataTx, dstAdd, MsToutRxAnsw) && frameRxOk && msgDataRx[0] == GesCom.ESITO_OK;
		}

		//! transmit a request to save variables permanent
		/*!
		  \returns true if transmission is successful
		*/
		bool TxCmdSavePermanent(byte dstAdd)
		{
			byte cmdProt = CMD_DP_SAVE;

			if (!isOpenCom())
				return false;

			// A length of 1 means the payload is just the command byte.
			msgDataTx[0] = 1;   //!< init the length of the msg that has to be trasmitted
			msgDataTx[1] = cmdProt; //!< CMD assignment


			return TxMsgWaitAnsw(ref msgDataTx, dstAdd, MsToutRxAnsw);
		}






		//! transmit a request to monitor or not monitor the device
		/*!
		 \param set may be true to set monitor activity of false to unset it 
		  \returns true if transmission is successful
		*/
		public bool SetDeviceInMonitor(bool set, byte dstAdd)
		{
			byte cmdProt = (set) ? ENTRY_IN_MONITOR : EXIT_DA_MONITOR;

			if (!isOpenCom())
				return false;

			msgDataTx[0] = 1;   //!< init the length of the msg that has to be trasmitted
			msgDataTx[1] = cmdProt; //!< CMD assignment


			return TxMsgWaitAnsw(ref msgDataTx, dstAdd, MsToutRxAnsw);
		}


		public bool SavePermanetVar(byte dstAdd)
		{
			bool ret = false;
			if (TxCmdSavePermanent(dstAdd) && frameRxOk)
			{
				if (msgDataRx[0] == GesCom.ESITO_OK)
				{
					ret = true;
				}
			}
			return ret;
		}
		//! transmit and receive a request to read analog input
		/*!
		  \param idAn id of the analog input that has to be read. In this design the first AI has id = 0, the second id = 1 and so on.
		  \param val pointer to the buffer that has to be used to return the value read
		  \returns true if the response is correct
		*/
		public bool TxCmdReadAi(int idAn, ref int val, byte dstAdd)
		{
			bool ret = false;
			byte cmdProt = READ_AI;

			if (!isOpenCom())
				return false;

			msgDataTx[0] = 3; // Length of the frame that has to be trasmitted
			msgDataTx[1] = cmdProt; // CMD assignment
			msgDataTx[2] = (byte)(idAn >> 8); // Address of the first byte of the var 
			msgDataTx[3] = (byte)(idAn); // Start address MSB first

			if (TxMsgWaitAnsw(ref msgDataTx, dstAdd, MsToutRxAnsw) && frameRxOk && msgDataRx[0] == GesCom.ESITO_OK)
			{
				val = ((msgDataRx[3]) << 8) + (msgDataRx[4]);
				ret = true;
			}
			return ret;
		}

	}
}
