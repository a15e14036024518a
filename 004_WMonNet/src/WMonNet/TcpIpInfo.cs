using System;

namespace WMonNet
{
    /// <summary>
    /// Address of a board reached over TCP; FormTcpIp fills it and sets isValid on OK.
    /// </summary>
    public class TcpIpInfo
    {
        public string ip = "127.0.0.1";
        public UInt16 port = 502;
        public bool isValid;
    }
}
