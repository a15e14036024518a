/*
 * Carries the same framed protocol over a TCP socket. initTcpCom stores the host and port and
 * connects at once, and openCom only reports the result. TxMsgWaitAnsw sends a frame, reconnecting
 * first when no connection is held. It then reads the reply on the calling thread with Receive,
 * feeding bytes to buildMsgRx until a frame completes. A socket error closes the connection
 * through Dispose, and the next send connects again.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;




namespace PcProtLibrary
{
    public class TcpCom : GesCom
    {
        /// <summary>
        /// The base buffers and the local Buff all use this fixed 2048 bytes, whatever sizeBuff the
        /// caller passes.
        /// </summary>
        private const ushort SIZE_BUFF = 2048;
        byte[] Buff;

        Socket tcpSynCl;
        /// <summary>
        /// Applied in connect as both the send and the receive timeout, in milliseconds.
        /// </summary>
        static ushort _timeout = 500;
        static ushort _refresh = 10;
        /// <summary>
        /// _connected belongs to this instance, so closing one TcpCom leaves the others connected.
        /// </summary>
        bool _connected = false;

        string _portName;
        string tcpipStr;
        ushort tcpipPort;


        /// <summary>
        /// As in SerCom, the header is 7 bytes with the two address bytes and 5 without.
        /// </summary>
        public TcpCom(int sizeBuff, byte stx, byte etx, byte esc, int msToutRx, byte myAdd, bool withAdd )
            : base(TcpCom.SIZE_BUFF, TcpCom.SIZE_BUFF, withAdd ? 7 : 5, msToutRx, myAdd, withAdd)
        {
	        idComType = ID_TCP_COM;
	        this.MaxHeaderEsc = this.HeaderSize - 2;
	        this.Stx = stx;
	        this.Etx = etx;
	        this.Esc = esc;
            this.MyAdd = myAdd;
            this.WithAdd = withAdd;

            Buff = new byte[TcpCom.SIZE_BUFF];
	        msgRx.data = msgDataRx;
	        this.ProtcolVersion = 1;
	        resetAnswer();
        }

        public override bool initSerCom(string comStr, int baudRate, System.IO.Ports.Parity parity)
        {
            return false;
        }

        /// <summary>
        /// No connection is made here; it only reports what initTcpCom's connect achieved.
        /// </summary>
        public override bool openCom()
        {
		    return _connected;
        }

        public override bool initTcpCom(string ipStr, ushort port)
        {
            tcpipStr = ipStr;
            tcpipPort = port;
            return connect(tcpipStr, tcpipPort);
        }

        public override bool isOpenCom()
        {
            return _connected;
        }

        /// <summary>
        /// Dispose nulls the socket and clears _connected, which makes the next TxMsg reconnect.
        /// </summary>
        public override void closeCom()
        {
            this.Dispose();
        }


        public override string portName()
        {
            return _connected ? _portName : "";
        }

        /// <summary>
        /// Same escaping as the serial path: any delimiter or escape byte gets Esc before it.
        /// </summary>
        protected void insertChBuffTx(byte ch, ref byte[] buff, ref int nByte)
        {
	        if(ch == Stx || ch == Etx || ch == Esc) 
		        buff[nByte++] = this.Esc;
	        buff[nByte++] = ch;
        }
        bool TxMsg(ref byte[] msg, byte dstAdd)
        {
	        // Same XOR checksum seeded with 0xAA as SerCom, so both links produce identical
	        // frames.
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

            for (int i = 0; i <= length; i++)
            {
                insertChBuffTx(msg[i], ref Buff, ref index);
                cks ^= msg[i];
            }

            insertChBuffTx((byte)cks, ref Buff, ref index);
            Buff[index++] = this.Etx;



	        // The reconnect uses the host and port stored by initTcpCom.
	        if(!_connected) /*non ho pi il canale disponibile connetto nuovamente*/
              connect(tcpipStr, tcpipPort);

            if ( _connected )
	        {
                try
                {
                    if (tcpSynCl.Connected)
                    {
                        tcpSynCl.Send(Buff, 0, index, SocketFlags.None);
                        ok = true;
                    }
                }
                catch
                {
                    // A failed send drops the connection, and ok stays false.
                    closeCom();

                }
	        }

	        return ok;
        }


        /// <summary>
        /// This path sends once and appends no counter byte, whatever usageProtocolFeature says.
        /// </summary>
        public override bool TxMsgWaitAnsw(ref byte[] msg, byte dstAdd, int MsTimeout, bool usageProtocolFeature)
        {
	        bool ret = false;
	        TxMsg(ref msg,dstAdd);

            try
            {
                // Receive is called until the reply frame is complete, each call bounded by the
                // 500 ms ReceiveTimeout, so a frame split across segments is completed. MsTimeout
                // is not used.
                int nBuff = tcpSynCl.Receive(Buff);
                // A Receive of 0 bytes means the peer closed the connection, and ret stays false.
                if (nBuff != 0)
	            {
		            resetAnswer();
		            do
		            {
			            // The whole chunk is fed to the parser, including any bytes that follow a
			            // completed frame.
			            for(int i = 0; i < nBuff; i++)
			            {
				            if(buildMsgRx(Buff[i],ref msgRx,ref nBRx,ref frameRxOk))
				            {
					            answere.Set(); // Vado all'applicazione
					            ret = true;
				            }
			            }
		            } while (!ret && (nBuff = tcpSynCl.Receive(Buff)) != 0);
	            }
            }
            catch
            {
                this.closeCom();
            }

	        // The assignment sets isInError when no frame arrived and counts that failure.
	        if(isInError = !ret)
		        counterError++;

	        return ret;
        }



        bool connect(string ip, ushort port)
        {
            _portName = "TCP:" + ip;

            try
            {
                IPAddress tmpIP;
                // Strings that are not IP literals are resolved through DNS, and the first address
                // returned is used. The socket's address family follows that address.
                if (!IPAddress.TryParse(ip, out tmpIP))
                {
                    ip = Dns.GetHostEntry(ip).AddressList[0].ToString();
                }
                tcpSynCl = new Socket(IPAddress.Parse(ip).AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                try
                {
                    tcpSynCl.Connect(new IPEndPoint(IPAddress.Parse(ip), port));
                    // The timeouts are set after Connect, so the connect attempt itself is not
                    // bounded by _timeout.
                    tcpSynCl.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, _timeout);
                    tcpSynCl.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, _timeout);
                    tcpSynCl.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Debug, 1);

                    _connected = tcpSynCl.Connected;
                }
                catch
                {
                    // A failed Connect or option call closes the socket and leaves _connected as
                    // it was.
                    tcpSynCl.Close();
                }
            }
            catch (Exception)
            {
                // Reached when DNS resolution or address parsing fails.
                _connected = false;
            }
            return _connected;
        }

        void Dispose()
        {
            if (tcpSynCl != null )
            {
                // Shutdown is tried only on a connected socket, and its errors are ignored. The
                // socket is closed and released either way.
                if (tcpSynCl.Connected)
                {
                    try
                    {
                        tcpSynCl.Shutdown(SocketShutdown.Both);
                    }
                    catch
                    {
                    }
                }
                tcpSynCl.Close();
		        tcpSynCl = null;
                _connected = false;
	        }
        }
    }
}
