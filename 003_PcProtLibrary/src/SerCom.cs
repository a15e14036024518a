/*
 * Frames protocol messages onto a serial port and waits for the replies. initSerCom sets the name,
 * baud rate and parity, closing an open port first, and openCom then opens it. TxMsgWaitAnsw
 * builds and sends a frame, then blocks on the shared answere event. com_rx sets that event from
 * the SerialPort receive thread once buildMsgRx reports a whole frame. Decoded replies land in
 * msgDataRx, where callers read them.
 */
using System;


namespace PcProtLibrary
{
	public class SerCom : GesCom
	{
		byte[] Buff;

		System.IO.Ports.SerialPort comPort;

		/// <summary>
		/// The header size passed to the base is 7 when frames carry the source and destination
		/// address bytes and 5 without them, a difference of those two bytes.
		/// </summary>
		public SerCom(int sizeBuff, byte stx, byte etx, byte esc, int msToutRx, byte myAdd, bool withAdd) : base(sizeBuff, 64, withAdd ? 7 : 5, msToutRx, myAdd, withAdd)
		{
			idComType = ID_SER_COM;
			this.MaxHeaderEsc = this.HeaderSize - 2;
			this.Stx = stx;
			this.Etx = etx;
			this.Esc = esc;
			Buff = new byte[SizeBuff];
			// Pointing msgRx.data at msgDataRx makes frames decoded by buildMsgRx appear in the
			// array that callers read.
			msgRx.data = msgDataRx;
			this.ProtcolVersion = 1;
			resetAnswer();


			comPort = new System.IO.Ports.SerialPort();
			comPort.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(com_rx);
		}

		public override string portName()
		{
			return isOpenCom() ? comPort.PortName : "";
		}

		public override bool openCom()
		{
			bool ok = false;
			if (comPort.PortName != null)
			{
				try
				{
					comPort.Open();
					ok = isOpenCom();
					isInError = false;
					counterError = 0;
				}
				catch (System.IO.IOException ex)
				{
					Console.WriteLine("{0}: The write operation could not be performed because {1} is locked.", ex.GetType().Name, comPort.PortName);
				}
				catch (Exception ex)
				{
					Console.WriteLine("{0}: ERROR opening {1} ", ex.GetType().Name, comPort.PortName);
				}
			}
			return ok;
		}


		public override bool initTcpCom(string ipStr, ushort port)
		{
			return false;
		}
		public override bool initSerCom(string comStr, int baudRate, System.IO.Ports.Parity parity)
		{
			bool ok = false;
			// Only names starting with "COM" are accepted; anything else, or null, leaves the port
			// settings unchanged and returns false.
			if (comStr != null && comStr.StartsWith("COM"))
			{
				if (isOpenCom())
				{
					closeCom();
				}
				comPort.PortName = comStr;
				comPort.BaudRate = baudRate;
				comPort.Parity = parity;
				ok = true;
			}
			return ok;
		}




		public override bool isOpenCom()
		{
			return comPort.IsOpen;
		}

		public override void closeCom()
		{
			try
			{
				comPort.Close();
			}
			catch { }
		}



		/// <summary>
		/// A payload byte equal to Stx, Etx or Esc is sent with Esc before it, so each such byte
		/// takes two bytes in Buff.
		/// </summary>
		protected void insertChBuffTx(byte ch, ref byte[] buff, ref int nByte)
		{
			if (ch == Stx || ch == Etx || ch == Esc)
				buff[nByte++] = this.Esc;
			buff[nByte++] = ch;
		}
		bool TxMsg(ref byte[] msg, byte dstAdd)
		{
			// The checksum is an XOR seeded with 0xAA over the addresses, the length byte and the
			// payload, and only its low byte is sent. For msg {1, 130} without addresses: 0xAA ^
			// 0x01 = 0xAB, and 0xAB ^ 0x82 = 0x29.
			UInt16 cks = 0xAA;
			int index = 0;
			int length = msg[0];
			bool ok = false;

			Buff[index++] = Stx;

			if (this.WithAdd)
			{
				insertChBuffTx(this.MyAdd, ref Buff, ref index);
				cks ^= this.MyAdd;
				insertChBuffTx(dstAdd, ref Buff, ref index);
				cks ^= dstAdd;

			}

			// The loop runs to i <= length, so it sends the length byte msg[0] plus length payload
			// bytes.
			for (int i = 0; i <= length; i++)
			{
				insertChBuffTx(msg[i], ref Buff, ref index);
				cks ^= msg[i];
			}

			insertChBuffTx((byte)cks, ref Buff, ref index);
			Buff[index++] = this.Etx;


			// Stale input is dropped, and a late reply already signalled is cleared, before the
			// send so that it is not taken as the answer to this frame.
			flush_com_rx();
			answere.Reset();

			try
			{
				if (comPort.IsOpen)
				{
					comPort.Write(Buff, 0, index);
					ok = true;
				}
			}
			catch
			{
			}

			return ok;
		}


		public override bool TxMsgWaitAnsw(ref byte[] msg, byte dstAdd, int MsTimeout, bool usageProtocolFeature)
		{
			int i;

			bool ret;

			// With retries, a counter byte is appended (msg[0] 3 becomes 4 and CntMsg goes to
			// msg[4]), and the frame is sent up to 3 times. Otherwise it is sent once.
			if (usageProtocolFeature)
				if (IsProtocolWithRetray())
				{
					int newLen = msg[0] + 1;
					msg[0] = ((byte)newLen);
					msg[newLen] = CntMsg++;
					i = 3;
				}
				else
					i = 1;
			else
				i = 1;

			do
			{
				TxMsg(ref msg, dstAdd);
				i--;
				ret = answere.WaitOne(MsTimeout);
			} while (i > 0 && !ret);


			// The assignment records whether every attempt failed; counterError grows once per
			// failed call, not once per attempt.
			if (isInError = !ret)
				counterError++;


			return ret;
		}

		private void com_rx(Object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
		{
			int n = comPort.BytesToRead;
			if (n == 0)
				return;

			// At most Buff.Length bytes are taken per event; any beyond that stay in the port
			// buffer.
			if (n > Buff.Length) n = Buff.Length;
			byte[] buffRx = new byte[n];
			comPort.Read(buffRx, 0, n);

			for (int i = 0; i < n; i++)
			{
				if (buildMsgRx(buffRx[i], ref msgRx, ref nBRx, ref frameRxOk))
				{
					answere.Set(); // vado all'applicazione
				}
			}
		}




		private void flush_com_rx()
		{
			try
			{
				if (comPort.IsOpen)
				{
					int n = comPort.BytesToRead;
					if (n != 0)
					{
						comPort.Read(new byte[n], 0, n);
					}
				}
			}
			catch
			{
			}
		}
	}
}
