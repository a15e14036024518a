/*
 * Turns a binary log into text, one line per 8-byte record. Each record holds a little-endian
 * 32-bit timestamp, an hour byte, a minute byte, a cause code and one ignored byte. Records whose
 * timestamp is 0xFFFFFFFF, or that are zero in every read field, are skipped, and the cause code
 * becomes a short label.
 */
using System;
using System.IO;
using System.Text;
using WMonNet.Controller;

namespace ALDATEC
{
    public class FileFormater : IPluginFileFormatter
    {
        public StringBuilder FormatFile(Stream stream)
        {
            var sb = new StringBuilder();

            // Disposing the reader also closes the caller's stream. The stream must be seekable,
            // since Position and Length are read on each pass. A length that is not a multiple of
            // 8 ends in an EndOfStreamException on the short last record.
            using (var br = new BinaryReader(stream))
            {
                var newLine = String.Empty;

                while (br.BaseStream.Position < br.BaseStream.Length)
                {
                    var timestamp = br.ReadUInt32();
                    var h = br.ReadByte();
                    var m = br.ReadByte();
                    var cause = br.ReadByte();
                    br.ReadByte();

                    if(timestamp == 0xFFFFFFFF)
                        continue;

                    if(timestamp == 0 && h == 0 && m == 0 && cause == 0)
                        continue;

                    // Cause codes outside 1 to 11 leave the label empty.
                    var txt = String.Empty;

                    switch (cause)
                    {
                        case 1:
                            txt = "FOC duration";
                            break;
                        case 2:
                            txt = "overvoltage";
                            break;
                        case 3:
                            txt = "motor temperature";
                            break;
                        case 4:
                            txt = "CPU temperature";
                            break;
                        case 5:
                            txt = "IGBT temperature";
                            break;
                        case 6:
                            txt = "motor under temperature";
                            break;
                        case 7:
                            txt = "startup";
                            break;
                        case 8:
                            txt = "speed feedback";
                            break;
                        case 9:
                            txt = "short circuit";
                            break;
                        case 10:
                            txt = "sw error";
                         break;
                        case 11:
                            txt = "accelerometer";
                            break;
                    }

                    // The separator goes before every line but the first, so the text has no
                    // trailing newline. D4 pads the timestamp to four digits: timestamp 12, hour
                    // 3, minute 7 and cause 2 give "0012:03:07 overvoltage".
                    sb.Append(newLine);
                    sb.AppendFormat("{0,4:D4}:{1,2:D2}:{2,2:D2} {3}", timestamp, h, m, txt);

                    newLine = "\n";
                }
            }

            return sb;
        }
    }
} 
