/*
 * Event data whose Connected flag reports the connection state.
 */
using System;

namespace PcProtLibrary
{
    public class ConnectionEventArgs : EventArgs
    {
        public bool Connected { get; set; }
    }
}
