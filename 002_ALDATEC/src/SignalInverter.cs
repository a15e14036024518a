/*
 * Inverter variant for the "SFD2066-MOT" and "PDM2115" boards. It turns the Derating, Error1 and
 * Error2 variables into readable text and reports a fixed password. It also exposes the status
 * variable and the two speed-limit parameters straight from the board's lists.
 */
using System;
using PcProtLibrary;
using WMonNet;

namespace ALDATEC
{
    class SignalInverter : Inverter
    {
        internal SignalInverter(TBoard dscBoard, Board board)
            : base(dscBoard, board)
        {
        }

        /// <summary>
        /// Derating is a bit mask taken from the printable value truncated to an integer. Bits are
        /// tested from 0x01 upward and only the first set one is named, so 0x0A (bits 0x02 and
        /// 0x08) gives "Temperature IGBT". A zero mask, bits above 0x40 alone, or a missing
        /// variable give an empty string.
        /// </summary>
        internal override String Derating
        {
            get
            {
                var item = this.Find(IDVars.Derating);

                if (item == null)
                    return String.Empty;

                var derating = (Int32) item.PrintableValue;
                
                if ((derating & 0x01) != 0)
                    return "Temperature motor";
                
                if ((derating & 0x02) != 0)
                    return "Temperature IGBT";

                if ((derating & 0x04) != 0)
                    return "Temperature CPU";

                if ((derating & 0x08) != 0)
                    return "Max power";

                if ((derating & 0x10) != 0)
                    return "Max current";

                if ((derating & 0x20) != 0)
                    return "Voltage";

                if ((derating & 0x40) != 0)
                    return "Speed derating";

                return String.Empty;
            }
        }

        /// <summary>
        /// Both Error1 and Error2 must be in the variable list, since their lookups are read
        /// without a null check. Error1 picks a group and Error2 the detail within it, e.g. Error1
        /// 4 with Error2 114 gives "Motor overheating". An empty string means no error: Error1 0,
        /// or group 4 with detail 0.
        /// </summary>
        internal override String Error
        {
            get
            {
                var error1 = (Int32) Find(IDVars.Error1).PrintableValue;

                var error2 = (Int32)Find(IDVars.Error2).PrintableValue;

                switch (error1)
                {
                    case 0:
                        return String.Empty;
                    case 1:
                        switch (error2)
                        {
                            case 0:
                                return "Generic error";

                            case 1:
                                return "CPU Communication error";

                            default:
                                return "Unknown";
                        }

                     // Group 2 reports a short circuit for every detail except 1.
                     case 2:
                        switch (error2)
                        {
                            case 0:
                                return "Short circuit";

                            case 1:
                                return "Over current";

                            default:
                                return "Short circuit";
                        }

                    case 3:
                        switch (error2)
                        {
                            case 0:
                                return "Motor synchronization lost";

                            case 1:
                                return "Startup Motor synchronization lost";

                            // Detail 2 has no case in this group and falls to "Unknown".
                            case 3:
                                return "Software error";

                            default:
                                return "Unknown";
                        }

                    case 4:
                        switch (error2)
                        {
                            case 0:
                                return String.Empty;

                            case 32:
                                return "Supply voltage too high";

                            case 33:
                                return "Supply voltage too low";

                            case 64:
                                return "Vibration threshold exceeded";

                            case 113:
                                return "Electronics overheating";

                            case 114:
                                return "Motor overheating";

                            case 115:
                                return "Short circuit PT100 motor";

                            case 116:
                                return "CPU overheating";

                            case 117:
                                return "Electronics overheating blocked";

                            case 118:
                                return "Motor overheating blocked";

                            case 119:
                                return "CPU overheating blocked";
                            
                            case 1131:
                                return "Wrong IGBT assembly";

                            default:
                                return "Unknown";
                        }

                }

                // Reached for any Error1 outside 0 to 4.
                return "Unknown";
            }
        }

        /// <summary>
        /// Always the same five-character string; BeforeUpdateParameter writes it into the password
        /// parameter.
        /// </summary>
        internal override String Password
        {
            get
            {
                var password = "00000";
                return password;
            }
        }

        internal override GesVar Status
        {
            get { return this.Find(IDVars.Status); }
        }

        /// <summary>
        /// These lookups return null when the board or the entry is missing, and
        /// BeforeWriteParameter then leaves the speed value as requested.
        /// </summary>
        internal override GesVar LimitMinSpeed
        {
            get { return this.Find(IDPars.LimitMinSpeed); }
        }
        internal override GesVar LimitMaxSpeed
        {
            get { return this.Find(IDPars.LimitMaxSpeed); }
        }
    }
}
