using System.Collections.Generic;
using System.IO.Ports;

namespace Updater
{
    public class COMPortInfo
    {
        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Equal by name, so a port picked from one list selects the same port in a fresh list.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as COMPortInfo;
            return other != null && other.Name == Name;
        }

        public override int GetHashCode()
        {
            return Name == null ? 0 : Name.GetHashCode();
        }

        public static List<COMPortInfo> GetCOMPortsInfo()
        {
            var list = new List<COMPortInfo>();
            foreach (var name in SerialPort.GetPortNames())
                list.Add(new COMPortInfo { Name = name });
            return list;
        }
    }
}
