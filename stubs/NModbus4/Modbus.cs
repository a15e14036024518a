// Stand-in for the NModbus4 library (namespaces Modbus and Modbus.Utility): the error a slave
// answers with, and the RTU checksum.
using System;

namespace Modbus
{
    /// <summary>
    /// The slave answered with an exception response (function code | 0x80, then the code).
    /// </summary>
    public class SlaveException : Exception
    {
        public byte FunctionCode { get; private set; }
        public byte SlaveExceptionCode { get; private set; }

        public SlaveException(byte functionCode, byte exceptionCode)
            : base(String.Format("Slave exception {0} to function {1}", exceptionCode, functionCode & 0x7F))
        {
            FunctionCode = functionCode;
            SlaveExceptionCode = exceptionCode;
        }
    }
}

namespace Modbus.Utility
{
    public static class ModbusUtility
    {
        /// <summary>
        /// CRC-16/MODBUS (polynomial 0xA001 reflected, start 0xFFFF) of count bytes from offset;
        /// the frame carries it low byte first.
        /// </summary>
        public static ushort CalculateCrc(byte[] data, int offset, int count)
        {
            ushort crc = 0xFFFF;
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= data[i];
                for (int b = 0; b < 8; b++)
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
            }
            return crc;
        }
    }
}
