/*
 * One trace record: a timestamp and four values, each a big-endian 32-bit int.
 */
namespace PcProtLibrary
{
    public class GesTrace
    {
        public const int NTRACE_RECORD_VALUE = 4;
        public int tStamp;
        public int[] v;

        public GesTrace()
        {
            v = new int[NTRACE_RECORD_VALUE];
        }

        /// <summary>
        /// Reads 20 bytes from idx; the caller checks that they remain, as readTrace does.
        /// </summary>
        public void fillFromBuffer(byte[] data, int idx)
        {
            tStamp = (data[idx] << 24) + (data[idx + 1] << 16) + (data[idx + 2] << 8) + data[idx + 3];

            for (int i = 0; i < NTRACE_RECORD_VALUE; i++)
            {
                idx += 4;
                v[i] = (data[idx] << 24) + (data[idx + 1] << 16) + (data[idx + 2] << 8) + data[idx + 3];
            }
        }

        /// <summary>
        /// Five 4-byte fields; keep this in step with NTRACE_RECORD_VALUE.
        /// </summary>
        public int recordTraceSize()
        {
            return (5 * 4);
        }
    }
}
