// Stand-in for the NModbus4 library (namespace Modbus.Message): the basic device identification
// objects of a FC43/MEI 14 answer.
namespace Modbus.Message
{
    public class ReadDeviceIdentificationData
    {
        /// <summary>Object 0x00.</summary>
        public string VendorName { get; set; }
        /// <summary>Object 0x01.</summary>
        public string ProductCode { get; set; }
        /// <summary>Object 0x02.</summary>
        public string MajorMinorRevision { get; set; }
    }
}
