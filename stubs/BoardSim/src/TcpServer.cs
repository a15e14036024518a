// Stands in for the control board's network side: a loopback listener that serves each client on
// its own thread; ModbusServer and PcProtServer say how a client is answered.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace BoardSim
{
    public abstract class TcpServer
    {
        TcpListener listener;

        /// <summary>Port 0 picks a free one; Port tells which.</summary>
        public int Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient c = listener.AcceptTcpClient();
                        new Thread(() => Serve(c)) { IsBackground = true }.Start();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            return Port;
        }

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public void Stop()
        {
            listener.Stop();
        }

        protected abstract void Serve(TcpClient c);
    }
}
