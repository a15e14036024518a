/*
 * Adapts the generic Inverter to Keld frequency converters. The limit properties resolve board
 * parameters through the inherited Find lookup. Error reads two error variables and turns their
 * integer values into a readable fault message. Derating and Status have nothing to report and
 * return an empty string and null.
 */
using System;
using WMonNet;
using PcProtLibrary;

namespace ALDATEC
{
    /// <summary>Класс, представляющий преобразователь частоты Keld</summary>
    class KeldInverter : Inverter
    {
        /// <summary>
        /// Passes both board objects straight to the base class; no model-specific setup is done.
        /// </summary>
        internal KeldInverter(TBoard dscBoard, Board board)
            : base(dscBoard, board)
        {

        }

        /// <summary>Пароль для управления</summary>
        internal override string Password { get { return "64758"; } }

        /// <summary>
        /// Returns an empty string, so this model reports no derating text.
        /// </summary>
        internal override string Derating
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// This model provides no status variable, so callers get null.
        /// </summary>
        internal override GesVar Status
        {
            get
            {
                return null;
            }
        }

        internal override GesVar LimitMinSpeed
        {
            get
            {
                return Find(IDPars.LimitMinSpeed);
            }
        }

        internal override GesVar LimitMaxSpeed
        {
            get
            {
                return Find(IDPars.LimitMaxSpeed);
            }
        }

        internal override string Error
        {
            get
            {
                // Both codes are read on every access, but the second is consulted only when the
                // first equals 4.
                int ie1 = (int)Find(IDVars.Error1).PrintableValue;
                int ie2 = (int)Find(IDVars.Error2).PrintableValue;

                // The primary code selects the message: 0 means no error, 1 to 3 map directly, 4
                // defers to the secondary code, and any other value falls out of the switch to the
                // final Unknown.
                switch (ie1)
                {
                    case 0:
                        return string.Empty;
                    case 1:
                        return "Memory error";
                    case 2:
                        return "Short circuit";
                    case 3:
                        return "Motor synchronization lost";
                    case 4:
                        // The secondary code details group 4. For example, ie2 = 32 gives DC-BUS
                        // over voltage, 0 gives an empty string, and an unlisted value such as 40
                        // gives Unknown.
                        switch (ie2)
                        {
                            case 0:
                                return string.Empty;
                            case 1:
                                return "Supply voltage out of range";
                            case 32:
                                return "DC-BUS over voltage";
                            case 33:
                                return "DC-BUS under voltage";
                            case 34:
                                return "FLY RESTART fail";
                            case 49:
                                return "U phase voltage missing/disconnected";
                            case 50:
                                return "V phase voltage missing/disconnected";
                            case 51:
                                return "W phase voltage missing/disconnected";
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
                            default:
                                return "Unknown";
                        }
                }
                // Reached only for primary codes outside 0 to 4, for example ie1 = 5.
                return "Unknown";

            }
        }
    }
}
