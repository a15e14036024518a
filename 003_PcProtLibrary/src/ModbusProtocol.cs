/*
 * Acts as a Modbus master, over a serial RTU link or a TCP link, through the NModbus library.
 * Connect creates the master, and for serial also the port. Close clears them, and until the next
 * Connect every request returns false at once. Reads and writes copy the shared master field to a
 * local before sending. Each request adds to Statistics, and a failed request makes the method
 * return false rather than throw. Variables are split by IsParameter into holding registers and
 * input registers and read in blocks of up to 125 registers. I/O points map to coils, discrete
 * inputs and input registers. ExecuteCommand, RefreshAll and the file download are built on these
 * same request paths, and the file download reports ProgressChanged.
 */
using Modbus;
using Modbus.Device;
using Modbus.Message;
using Modbus.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.IO.Ports;
using System.ComponentModel;
using System.Net.Sockets;

namespace PcProtLibrary
{
    /// <summary>
    /// Протокол ModbusMaster (на основе библиотеки NModbus)
    /// </summary>
    public class ModbusProtocol : VariableMonitor, IProtocol
    {
        /// <summary>
        /// Имя файла лога Modbus-команд
        /// </summary>
        public const string LOG_FILE = "data.log";

        #region Events & properties

        /// <summary>
        /// Null means no connection. Connect sets it; on TCP this happens later, on a background
        /// task. Close sets it back to null. Request methods copy it to a local first, so a Close
        /// that nulls the field does not change the instance used by a request already past its
        /// check.
        /// </summary>
        private ModbusMaster master;
        /// <summary>
        /// Connect replaces this with a fresh instance each time it succeeds, so the counters cover
        /// one connection only. Every request adds one success or one error here.
        /// </summary>
        public Statistic Statistics { get; private set; }
        /// <summary>
        /// The file download raises this with a percentage estimated from the record number
        /// reached.
        /// </summary>
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        /// <summary>
        /// This is raised after a connection is made, and on Close when a master existed. Connected
        /// is read from Opened at the moment the event is raised.
        /// </summary>
        public event EventHandler<ConnectionEventArgs> ConnectionChanged;

        /// <summary>
        /// Пауза после записи параметра (мсек)
        /// </summary>
        public int WriteParamMsDelay { get; set; }

        /// <summary>
        /// This is set only for a serial link and stays null on TCP. ConnectionString, ReadTimeout
        /// and the file download's frame-pause choice all depend on that.
        /// </summary>
        private SerialPort com;
        public SerialPort COM { get { return com; } }

        /// <summary>
        /// This gives the port name only when both a master and a serial port exist. On a TCP link
        /// it gives an empty string, because com is null there.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                if (master == null || com == null)
                    return String.Empty;
                else
                    return com.PortName;
            }
        }

        /// <summary>
        /// This always reports no error, whatever the state of the link.
        /// </summary>
        public bool InError { get { return false; } }

        /// <summary>
        /// Таймаут (мсек)
        /// </summary>
        public int ReadTimeout
        {
            // -1 means no serial port is open, for example on TCP or before Connect.
            get
            {
                if (com != null)
                    return com.ReadTimeout;
                else
                    return -1;
            }
            // Applies only to a serial link; ignored for a network link and before Connect.
            set
            {
                if (com != null)
                    com.ReadTimeout = value;
            }
        }

        /// <summary>
        /// This holds the background TCP connect. A new TCP Connect starts another one only when
        /// none exists or the previous one has finished.
        /// </summary>
        private Task taskConnection;

        #endregion

        #region Connection

        /// <summary>
        /// For serial, comStr is the port name and baudRate the baud rate. For TCP, comStr is the
        /// host and baudRate carries the TCP port. The serial path returns true only after the port
        /// is open and the master is built; any exception gives false. The TCP path returns true as
        /// soon as the connect task is started, or while one is still pending. Whether it connected
        /// is known only from ConnectionChanged or Opened, because a failure inside the task is
        /// swallowed.
        /// </summary>
        public bool Connect(string comStr, int baudRate, Parity parity, bool isTcpIp = false)
        {
            if (!isTcpIp)
            {
                try
                {
                    // The SerialPort(name, baud, parity) constructor leaves 8 data bits and one
                    // stop bit. The read and write timeouts are then set to 1 s before Open.
                    com = new SerialPort(comStr, baudRate, parity);
                    com.ReadTimeout = 1000;
                    com.WriteTimeout = 1000;
                    com.Open();
                    master = ModbusSerialMaster.CreateRtu(com);
                    // With no retries, each request is sent once. A timeout or bad reply reaches
                    // the caller's catch blocks straight away.
                    master.Transport.Retries = 0;
                    // The pause between frames depends on the speed: 400 ms at 1200 and 2400 baud,
                    // 20 ms at 115200 and the three higher listed rates, and 200 ms for anything
                    // else. For example, 9600 or 57600 baud fall to the default and get 200 ms.
                    switch (baudRate)
                    {
                        case 1200:
                        case 2400:
                            master.Transport.InterleavePacketsMilliseconds = 400;
                            break;
                        case 115200:
                            master.Transport.InterleavePacketsMilliseconds = 20;
                            break;
                        case 230400:
                        case 460800:
                        case 921600:
                            master.Transport.InterleavePacketsMilliseconds = 20;
                            break;
                        default:
                            master.Transport.InterleavePacketsMilliseconds = 200;
                            break;
                    }

                    Statistics = new Statistic();

                    if (com != null && master != null)
                    {
                        // Opened is true at this point, so subscribers receive Connected = true.
                        OnConnectionChanged();
                        return true;
                    }
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                try
                {
                    // A second TCP Connect while the first is still connecting starts nothing new
                    // and still returns true.
                    if ((taskConnection == null) || (taskConnection.IsCompleted))
                    {
                        taskConnection = Task.Factory.StartNew(() =>
                        {

                            try
                            {
                                Int32 port = baudRate; // Должно указываться в 2-м параметре
                                // The constructor connects synchronously on the task thread. If it
                                // throws, the empty catch below swallows the error: master keeps
                                // its previous value and no event is raised.
                                TcpClient client = new TcpClient(comStr, port);
                                // создается для tcp клиента и предоставляет методы для чтения и записи
                                master = ModbusIpMaster.CreateIp(client);
                                master.Transport.Retries = 0;
                                // A network link always gets a fixed 20 ms pause between frames,
                                // whatever value came in baudRate.
                                master.Transport.InterleavePacketsMilliseconds = 20;

                                Statistics = new Statistic();

                                if (master != null)
                                {
                                    OnConnectionChanged();
                                }
                            }
                            catch
                            {

                            }

                        });
                    }
                    // True here means only that a connect attempt is running or was started, not
                    // that the link is up.
                    return true;
                }
                catch
                {
                    return false;
                }
            }

            // This is reached only when the serial branch's final check does not hold.
            return false;
        }

        /// <summary>
        /// Возвращает true, если соединение открыто
        /// </summary>
        public bool Opened
        {
            get
            {
                // Reading the field once keeps both checks on the same instance even if Close
                // nulls master meanwhile.
                ModbusMaster lMaster = master;
                return (lMaster != null) && (lMaster.Transport != null);
            }
        }

        /// <summary>
        /// The order matters. The master is nulled first, so new requests fail at their null check.
        /// The event then reports Connected = false, since Opened already sees null. Disposal waits
        /// one second on a background task, so a request already holding its local copy has that
        /// long before the transport goes away. The serial port, by contrast, is closed at once.
        /// </summary>
        public void Close()
        {
            ModbusMaster tmpMaster = master;
            Clear();
            master = null;

            if (tmpMaster != null)
            {
                OnConnectionChanged();

                // Disposal runs on a pool thread and Close does not wait for it. Close returns
                // straight away.
                Task.Factory.StartNew(() =>
                {
                    System.Threading.Thread.Sleep(1000);
                    tmpMaster.Dispose();
                });
            }
            // On TCP, com is null and nothing is closed here. The TCP client is released only
            // through the delayed Dispose of the master.
            if (com != null)
            {
                com.Close();
                com = null;
            }

        }

        #endregion

        #region Read/Write

        /// <summary>
        /// Command block in holding registers, as PcProtocol's default: command 30000, answer
        /// 30001, parameters 30002..30006.
        /// </summary>
        private GesCommandInfo generalCommand = new GesCommandInfo(30000, 5);

        /// <summary>
        /// Выполнение команды: PcProtocol's handshake over holding registers, one 16-bit register
        /// each. Parameters go to idPar, the command bits to idCmd, then idAnswer is polled every
        /// 5 ms while it reads 1 (no timeout); 1 is returned when the polling ended on an answer,
        /// -1 when a write or read failed.
        /// </summary>
        public int ExecuteCommand(int deviceId, GesCommand cmd)
        {
            // Write sends each parameter as its own request, in list order. Because the command
            // word is added last, it goes out only after all parameter values are written.
            List<GesVar> vars = new List<GesVar>();
            for (int j = 0; j < cmd.nPAr; j++)
                vars.Add(new GesVar(generalCommand.idPar[j], cmd.parValue[j]) { IsParameter = true });
            vars.Add(new GesVar(generalCommand.idCmd, cmd.bitCmd) { IsParameter = true });
            bool flagOk = Write(deviceId, vars);
            // The answer variable starts at 1, so after a successful write the loop reads it at
            // least once. Each read overwrites value with what the device returns.
            GesVar vAns = new GesVar(generalCommand.idAnswer, 1L) { IsParameter = true };
            // If the write fails, the loop is skipped. cmd.answer then stays 1 and the method
            // returns -1. If a read fails mid-poll, the last value read, still 1, becomes the
            // answer and the result is -1.
            while (flagOk && vAns.value == 1)
            {
                System.Threading.Thread.Sleep(5);
                flagOk = ReadParameters(deviceId, new[] { vAns });
            }
            cmd.answer = (int)vAns.value;
            // No answer parameters are read back, so the count is always reported as zero.
            cmd.nParAnswer = 0;
            return flagOk ? 1 : -1;
        }

        /// <summary>
        /// Общее чтение переменных
        /// </summary>
        public bool Read(int deviceId, IEnumerable<GesVar> vars)
        {
            // Holding-register parameters are read first and input-register variables second. A
            // failure in the first step skips the second entirely.
            if (!ReadParameters(deviceId, vars))
                return false;
            if (!ReadVars(deviceId, vars))
                return false;

            return true;
        }

        /// <summary>
        /// Чтение параметров
        /// </summary>
        private bool ReadParameters(int deviceId, IEnumerable<GesVar> vars)
        {
            // With no connection it returns false before Statistics is touched.
            if (master == null)
                return false;

            // Sorting by id lets the block loop below walk register addresses upward.
            // Non-parameter variables are left for ReadVars.
            List<GesVar> paramVars = vars.Where(i => i.IsParameter).OrderBy(i => i.idVar).ToList();
            if (!paramVars.IsEmpty())
            {
                // Worked example: ids 10, 20 and 200, each one register wide. The first block
                // starts at 10; only ids ending by 134 qualify, so it ends at 20 and reads 11
                // registers. The next search starts at 21 and finds 200, so the second block is
                // just register 200. Then iStart becomes 201, which passes iMax, and the loop
                // stops.
                int iStart = paramVars.Min(i => i.idVar);
                int iMax = paramVars.Max(i => i.idVar);
                do
                {
                    // The block starts at the lowest parameter id not yet covered by an earlier
                    // block.
                    int startReg = paramVars.Where(i => i.idVar >= iStart).Min(i => i.idVar);
                    // Chooses the highest register within startReg+124, the second word of a
                    // 32-bit variable included. Ids missing inside a block are still read, and
                    // their values are dropped.
                    int endReg = paramVars.Where(i => i.idVar + i.nModbusRegister - 1 <= (startReg + 124)).Max(i => i.idVar + i.nModbusRegister - 1);
                    #region Read

                    try
                    {
                        ModbusMaster lMaster = master;
                        if ((lMaster == null) || (lMaster.Transport == null))
                            return false;
                        // A block holds at most 125 registers (endReg - startReg + 1 with endReg ≤
                        // startReg + 124). That is the Modbus limit for one holding-register read.
                        // For example, a 32-bit variable at 134 with startReg 10 would end at 135,
                        // so it is left for the next block, which starts at 134.
                        ushort[] data = lMaster.ReadHoldingRegisters((byte)deviceId, (ushort)startReg, (ushort)(endReg - startReg + 1));

                        for (int i = 0; i < data.Length; i++)
                        {
                            // Each register offset is matched to a variable by exact id. setValue
                            // gets the whole array and the variable's offset, so offsets with no
                            // variable, such as the second word of a 32-bit value, are skipped
                            // here.
                            GesVar var = paramVars.Find(v => v.idVar == startReg + i);
                            if (var != null)
                                var.setValue(data, i);
                        }
                        // One success is counted per block, not per variable.
                        Statistics.ReadSuccess++;
                    }
                    catch (SlaveException)
                    {
                        // Any failure ends the whole read at this block. Variables in earlier
                        // blocks keep the values just read; variables in later blocks keep their
                        // old values.
                        Statistics.ReadErrors++;
                        return false;
                    }
                    catch (TimeoutException)
                    {
                        Statistics.ReadErrors++;
                        return false;
                    }
                    catch (IOException)
                    {
                        Statistics.ReadErrors++;
                        return false;
                    }
                    catch (NotImplementedException)
                    {
                        Statistics.ReadErrors++;
                        return false;
                    }
                    catch (InvalidOperationException)
                    {
                        Statistics.ReadErrors++;
                        return false;
                    }
                    catch (Exception)
                    {
                        Statistics.ReadErrors++;
                        return false;
                    }

                    #endregion Read
                    // The next block searches from just past this block's last register. A
                    // variable ending beyond the cut is therefore picked up as the next start.
                    iStart = endReg + 1;
                }
                while (iStart <= iMax);
            }
            return true;
        }

        /// <summary>
        /// Чтение переменных
        /// </summary>
        private bool ReadVars(int deviceId, IEnumerable<GesVar> vars)
        {
            if (master == null)
                return false;

            // This mirrors ReadParameters: it takes the variables with IsParameter false and reads
            // them with the input-register function. Block limits and the failure handling are the
            // same.
            List<GesVar> inputVars = vars.Where(i => !i.IsParameter).OrderBy(i => i.idVar).ToList();
            if (!inputVars.IsEmpty())
            {
                int iStart = inputVars.Min(i => i.idVar);
                int iMax = inputVars.Max(i => i.idVar);
                do
                {
                    int startReg = inputVars.Where(i => i.idVar >= iStart).Min(i => i.idVar);
                    // The block ends at the last register of its highest variable. Example: id 60
                    // with nModbusRegister 2 ends it at 61.
                    int endReg = inputVars.Where(i => i.idVar + i.nModbusRegister - 1 <= (startReg + 124)).Max(i => i.idVar + i.nModbusRegister - 1);
                    #region Read

                    try
                    {
                        ModbusMaster lMaster = master;
                        if ((lMaster == null) || (lMaster.Transport == null))
                            return false;
                        // The count follows the same 125-register limit as the holding-register
                        // path, applied here to input registers.
                        ushort[] data = lMaster.ReadInputRegisters((byte)deviceId, (ushort)startReg, (ushort)(endReg - startReg + 1));
                        for (int i = 0; i < data.Length; i++)
                        {
                            // Variables are looked up in the sorted list by register address. A
                            // null result means that offset belongs to no variable and is skipped.
                            GesVar var = inputVars.Search(startReg + i);
                            if (var != null)
                                var.setValue(data, i);
                        }
                        Statistics.ReadSuccess++;
                    }
                    catch (SlaveException)
                    {
                        Statistics.ReadErrors++;
                        return false;
                    }
                    catch (TimeoutException)
                    {
                        Statistics.ReadErrors++;
                        return false;
                    }
                    catch (IOException)
                    {
                        Statistics.ReadErrors++;
                        return false;
                    }
                    catch (NotImplementedException)
                    {
                        Statistics.ReadErrors++;
                        return false;
                    }
                    catch (InvalidOperationException)
                    {
                        Statistics.ReadErrors++;
                        return false;
                    }
                    catch (Exception)
                    {
                        Statistics.ReadErrors++;
                        return false;
                    }

                    #endregion Read
                    iStart = endReg + 1;
                }
                while (iStart <= iMax);
            }

            return true;
        }

        /// <summary>
        /// Чтение осциллограммы
        /// </summary>
        public bool Read(int deviceId, IList<GesTrace> trace)
        {
            // Trace reading is not implemented here. The call always returns false and sends
            // nothing.
            return false;
        }

        /// <summary>
        /// Чтение переменной
        /// </summary>
        public bool Read(int deviceId, GesVar var)
        {
            // One variable goes through the same parameter-then-input path as a group of one.
            IList<GesVar> vars = new List<GesVar>();
            vars.Add(var);
            return Read(deviceId, vars);
        }

        /// <summary>
        /// Чтение дискретных/аналоговых входов/выходов
        /// </summary>
        public bool Read(int deviceId, IEnumerable<GesIO> dio)
        {
            // The && short-circuits: a failed discrete-input read skips coils and analogs, and a
            // failed coil read skips analogs.
            return ReadInputs(deviceId, dio)
                && ReadOutputs(deviceId, dio)
                && ReadAnalogs(deviceId, dio);
        }

        private bool ReadOutputs(int deviceId, IEnumerable<GesIO> dio)
        {
            if (master == null)
                return false;

            // The whole span from the lowest to the highest coil id is read in one request, gaps
            // included, and gap values are dropped. For example, ids 3, 5 and 9 read 7 coils from
            // 3 and take data[0], data[2] and data[6].
            List<GesIO> outputs = dio.Where(i => i.isOut && i.isDigital).OrderBy(i => i.id).ToList();
            if (!outputs.IsEmpty())
            {
                #region Read
                try
                {
                    int iMin = outputs.Min(i => i.id);
                    int iMax = outputs.Max(i => i.id);

                    ModbusMaster lMaster = master;
                    if ((lMaster == null) || (lMaster.Transport == null))
                        return false;
                    // The count is iMax - iMin + 1. Duplicate ids take the same slot, and a true
                    // coil gives 1.
                    bool[] data = lMaster.ReadCoils((byte)deviceId, (ushort)iMin, (ushort)(iMax - iMin + 1));
                    // Each value is taken at its id's offset from iMin.
                    for (int i = 0; i < outputs.Count; i++)
                        outputs[i].value = Convert.ToInt32(data[outputs[i].id - iMin]);
                    Statistics.ReadSuccess++;
                }
                catch (SlaveException)
                {
                    Statistics.ReadErrors++;
                    return false;
                }
                catch (TimeoutException)
                {
                    Statistics.ReadErrors++;
                    return false;
                }
                catch (IOException)
                {
                    Statistics.ReadErrors++;
                    return false;
                }
                catch (NotImplementedException)
                {
                    Statistics.ReadErrors++;
                    return false;
                }
                catch (InvalidOperationException)
                {
                    Statistics.ReadErrors++;
                    return false;
                }
                catch (Exception)
                {
                    Statistics.ReadErrors++;
                    return false;
                }
                #endregion Read
            }

            return true;
        }

        private bool ReadInputs(int deviceId, IEnumerable<GesIO> dio)
        {
            if (master == null)
                return false;

            // Discrete inputs are digital points that are not outputs. They are read the same way
            // as coils, over one span from iMin.
            List<GesIO> inputs = dio.Where(i => !i.isOut && i.isDigital).OrderBy(i => i.id).ToList();
            if (!inputs.IsEmpty())
            {
                #region Read
                try
                {
                    int iMin = inputs.Min(i => i.id);
                    int iMax = inputs.Max(i => i.id);

                    ModbusMaster lMaster = master;
                    if ((lMaster == null) || (lMaster.Transport == null))
                        return false;
                    // This is the discrete-input read function; each bool becomes 0 or 1 in value.
                    bool[] data = lMaster.ReadInputs((byte)deviceId, (ushort)iMin, (ushort)(iMax - iMin + 1));
                    for (int i = 0; i < inputs.Count; i++)
                        inputs[i].value = Convert.ToInt32(data[inputs[i].id - iMin]);
                    Statistics.ReadSuccess++;
                }
                catch (SlaveException)
                {
                    Statistics.ReadErrors++;
                    return false;
                }
                catch (TimeoutException)
                {
                    Statistics.ReadErrors++;
                    return false;
                }
                catch (IOException)
                {
                    Statistics.ReadErrors++;
                    return false;
                }
                catch (NotImplementedException)
                {
                    Statistics.ReadErrors++;
                    return false;
                }
                catch (InvalidOperationException)
                {
                    Statistics.ReadErrors++;
                    return false;
                }
                catch (Exception)
                {
                    Statistics.ReadErrors++;
                    return false;
                }
                #endregion Read
            }

            return true;
        }

        private bool ReadAnalogs(int deviceId, IEnumerable<GesIO> dio)
        {
            if (master == null)
                return false;

            // This covers every non-digital point, input or output alike. One span from the lowest
            // to the highest id is read; for example, ids 2 and 4 read 3 registers starting at 2.
            List<GesIO> analogs = dio.Where(i => !i.isDigital).OrderBy(i => i.id).ToList();
            if (!analogs.IsEmpty())
            {
                #region Read
                try
                {
                    int iMin = analogs.Min(i => i.id);
                    int iMax = analogs.Max(i => i.id);

                    ModbusMaster lMaster = master;
                    if ((lMaster == null) || (lMaster.Transport == null))
                        return false;
                    // Registers land in value unsigned, from 0 to 65535, with no sign or scaling
                    // applied.
                    ushort[] data = lMaster.ReadInputRegisters((byte)deviceId, (ushort)iMin, (ushort)(iMax - iMin + 1));
                    // Each value is taken at its id's offset from iMin, AI and AO alike.
                    for (int i = 0; i < analogs.Count; i++)
                        analogs[i].value = data[analogs[i].id - iMin];
                    Statistics.ReadSuccess++;
                }
                catch (SlaveException)
                {
                    Statistics.ReadErrors++;
                    return false;
                }
                catch (TimeoutException)
                {
                    Statistics.ReadErrors++;
                    return false;
                }
                catch (IOException)
                {
                    Statistics.ReadErrors++;
                    return false;
                }
                catch (NotImplementedException)
                {
                    Statistics.ReadErrors++;
                    return false;
                }
                catch (InvalidOperationException)
                {
                    Statistics.ReadErrors++;
                    return false;
                }
                catch (Exception)
                {
                    Statistics.ReadErrors++;
                    return false;
                }
                #endregion Read
            }

            return true;
        }


        /// <summary>
        /// Чтение основной информации об устройстве
        /// </summary>
        public bool Read(int deviceId, out Info info)
        {
            // The device-identification request is tried first; on success it fills the version,
            // vendor and board and returns true. If it fails for any reason, an error is counted
            // and the method falls back to reading variables 0 and 1. The result is true only when
            // one of the two steps succeeds.
            info = new Info();
            info.Address = deviceId;
            #region ModbusReadDeviceID
            try
            {
                ModbusMaster lMaster = master;
                if ((lMaster == null) || (lMaster.Transport == null))
                    return false;

                // This asks for the Basic category of Modbus Read Device Identification.
                ReadDeviceIdentificationData result = lMaster.ReadDeviceIdentification((byte)deviceId, ModbusDevice.ReadDeviceIDcode.Basic);
                // The revision string is split on dots. For example, "2.5.1" gives high 2, low 5
                // and revision 1. A single "2" sets none of these fields. A part that does not
                // parse gives 0, because TryParse writes 0 on failure.
                if (!String.IsNullOrEmpty(result.MajorMinorRevision))
                {
                    string[] vers = result.MajorMinorRevision.Split('.');
                    if (vers.Length >= 2)
                    {
                        Int32.TryParse(vers[0], out info.vers_sw_h);
                        Int32.TryParse(vers[1], out info.vers_sw_l);
                        if (vers.Length >= 3)
                            Int32.TryParse(vers[2], out info.vers_sw_revision);
                    }
                }
                info.Vendor = result.VendorName;
                // The board is taken from ProductCode on this path. The fallback path puts
                // variable 1's text here instead.
                info.Board = result.ProductCode;

                Statistics.ReadSuccess++;
                return true;
            }
            catch (SlaveException)
            {
                Statistics.ReadErrors++;
            }
            catch (TimeoutException)
            {
                Statistics.ReadErrors++;
            }
            catch (IOException)
            {
                Statistics.ReadErrors++;
            }
            catch (Exception)
            {
                Statistics.ReadErrors++;
            }
            #endregion
            #region Custom var
            try
            {
                IList<GesVar> commonVars = new List<GesVar>();
                commonVars.Add(new GesVar(0, 0, TVarDef.TYPE_USHORT)); // Версия
                commonVars.Add(new GesVar(1, 0, TVarDef.TYPE_USHORT)); // Тип варианта
                commonVars[1].Format = ":X";
                // Read reports library errors as false rather than throwing. On success, the
                // version and board come from the two variables' text. Vendor and the numeric
                // version fields are then left unset by this path.
                if (Read(deviceId, commonVars))
                {
                    info.Version = commonVars[0].strValue;
                    info.Board = commonVars[1].strValue;
                    return true;
                }
            }
            catch (SlaveException) 
            {
            }
            catch (TimeoutException)
            {
            }
            catch (IOException)
            {
            }
            catch (Exception) 
            {
            }
            #endregion
            // On failure, info still carries the address, plus whatever the identification step
            // filled before it threw.
            return false;
        }

        /// <summary>
        /// Запись переменной
        /// </summary>
        public bool Write(int deviceId, GesVar var)
        {
            IList<GesVar> vars = new List<GesVar>();
            vars.Add(var);
            return Write(deviceId, vars);
        }

        /// <summary>
        /// Запись группы переменных
        /// </summary>
        public bool Write(int deviceId, IEnumerable<GesVar> vars)
        {
            // With oneCommand false, the grouping branch below is never entered and multipleCount
            // stays 0. Every parameter therefore takes the last branch: one request each, in the
            // caller's order (not sorted by id), with WriteParamMsDelay after each.
            bool oneCommand = false;
            if (master == null)
                return false;
            // Only parameters are written. Variables with IsParameter false are dropped without a
            // request, and that does not make the result false.
            List<GesVar> parameters = vars.Where(i => i.IsParameter).ToList();
            if (!parameters.IsEmpty())
            {
                int multipleCount = 0;
                int firstIdx = 0;
                for (int i = 0; i < parameters.Count; i++)
                {
                    // When oneCommand is true, a run of consecutive ids counts up here. It is
                    // flushed as one multi-register write at the first element whose successor is
                    // not consecutive.
                    if (oneCommand && ((i < parameters.Count - 1) && (parameters[i].idVar + 1 == parameters[i + 1].idVar)))
                        multipleCount++;
                    else if (multipleCount > 0)
                    {
                        // The buffer holds the run from firstIdx, multipleCount + 1 values, each
                        // cut to 16 bits.
                        ushort[] data = new ushort[multipleCount + 1];
                        for (int j = 0; j < data.Length; j++)
                            data[j] = (ushort)parameters[j + firstIdx].value;
                        #region Write
                        try
                        {
                            ModbusMaster lMaster = master;
                            if ((lMaster == null) || (lMaster.Transport == null))
                                return false;
                            lMaster.WriteMultipleRegisters((byte)deviceId, (ushort)parameters[firstIdx].idVar, data);
                            Statistics.WriteSuccess++;
                        }
                        catch (SlaveException)
                        {
                            Statistics.WriteErrors++;
                            return false;
                        }
                        catch (TimeoutException)
                        {
                            Statistics.WriteErrors++;
                            return false;
                        }
                        catch (IOException)
                        {
                            Statistics.WriteErrors++;
                            return false;
                        }
                        catch (Exception)
                        {
                            Statistics.WriteErrors++;
                            return false;
                        }
                        #endregion
                        firstIdx = i + 1;
                        multipleCount = 0;
                    }
                    else
                    {
                        #region Write
                        try
                        {
                            ModbusMaster lMaster = master;
                            if ((lMaster == null) || (lMaster.Transport == null))
                                return false;
                            // 32-bit types go into two registers, high word first at idVar and low
                            // word at idVar + 1. For example, 0x00012345 is sent as 0x0001 then
                            // 0x2345.
                            if (parameters[i].type == TVarDef.TYPE_LONG || parameters[i].type == TVarDef.TYPE_ULONG)
                            {
                                ushort[] data = new ushort[2];
                                data[0] = (ushort)(parameters[i].value >> 16);
                                data[1] = (ushort)(parameters[i].value);
                                lMaster.WriteMultipleRegisters((byte)deviceId, (ushort)parameters[i].idVar, data);
                            }
                            else
                                lMaster.WriteSingleRegister((byte)deviceId, (ushort)parameters[i].idVar, (ushort)parameters[i].value);
                            Statistics.WriteSuccess++;

                            // The pause follows only a successful write. A failure returns at
                            // once, and the parameters after it are not written.
                            if (WriteParamMsDelay > 0)
                                System.Threading.Thread.Sleep(WriteParamMsDelay);
                        }
                        catch (SlaveException)
                        {
                            Statistics.WriteErrors++;
                            return false;
                        }
                        catch (TimeoutException)
                        {
                            Statistics.WriteErrors++;
                            return false;
                        }
                        catch (IOException)
                        {
                            Statistics.WriteErrors++;
                            return false;
                        }
                        catch (Exception)
                        {
                            Statistics.WriteErrors++;
                            return false;
                        }
                        #endregion
                        firstIdx = i + 1;
                        multipleCount = 0;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Запись группы входов/выходов
        /// </summary>
        public bool Write(int deviceId, IEnumerable<GesIO> dio)
        {
            // Coils are written first and analog registers second; a failed coil write skips the
            // analogs. Points that are not outputs are filtered out inside both methods.
            return WriteOutputs(deviceId, dio)
                && WriteAnalogs(deviceId, dio);
        }

        /// <summary>
        /// Запись входа/выхода
        /// </summary>
        public bool Write(int deviceId, GesIO dio)
        {
            // A point that is not an output falls through the isOut filter. The call then returns
            // true without sending a request.
            IList<GesIO> dioList = new List<GesIO>();
            dioList.Add(dio);
            if (dio.isDigital)
                return WriteOutputs(deviceId, dioList);
            else
                return WriteAnalogs(deviceId, dioList);
        }

        private bool WriteOutputs(int deviceId, IEnumerable<GesIO> dio)
        {
            if (master == null)
                return false;

            // The span check compares the id range with the count. Ids 4, 5 and 6 give 6 - 4 + 1 =
            // 3, equal to the count, so they go in one multi-coil request. Ids 4 and 6, or 4, 4
            // and 5, do not match, so they are written one by one. That one-by-one path stops at
            // the first failure because All short-circuits.
            List<GesIO> outputs = dio.Where(i => i.isOut && i.isDigital).OrderBy(i => i.id).ToList();
            if (!outputs.IsEmpty())
            {
                #region Write
                // One coil uses the single-coil request; several with consecutive ids use one
                // multi-coil request starting at the lowest id; with gaps each is written alone.
                if (outputs.Count == 1)
                {
                    try
                    {
                        ModbusMaster lMaster = master;
                        if ((lMaster == null) || (lMaster.Transport == null))
                            return false;
                        // Any nonzero value sets the coil on, and 0 clears it.
                        lMaster.WriteSingleCoil((byte)deviceId, (ushort)outputs[0].id, outputs[0].value != 0);
                        Statistics.WriteSuccess++;
                    }
                    catch (SlaveException)
                    {
                        Statistics.WriteErrors++;
                        return false;
                    }
                    catch (TimeoutException)
                    {
                        Statistics.WriteErrors++;
                        return false;
                    }
                    catch (IOException)
                    {
                        Statistics.WriteErrors++;
                        return false;
                    }
                    catch (Exception)
                    {
                        Statistics.WriteErrors++;
                        return false;
                    }
                }
                else if (outputs[outputs.Count - 1].id - outputs[0].id + 1 != outputs.Count)
                    return outputs.All(o => WriteOutputs(deviceId, new[] { o }));
                else
                {
                    int iMin = outputs.Min(i => i.id);
                    // Values are packed by list position from iMin; the ids here follow each
                    // other without gaps.
                    bool[] data = new bool[outputs.Count];
                    for (int i = 0; i < outputs.Count; i++)
                        data[i] = outputs[i].value != 0;
                    try
                    {
                        ModbusMaster lMaster = master;
                        if ((lMaster == null) || (lMaster.Transport == null))
                            return false;
                        lMaster.WriteMultipleCoils((byte)deviceId, (ushort)iMin, data);
                        Statistics.WriteSuccess++;
                    }
                    catch (SlaveException)
                    {
                        Statistics.WriteErrors++;
                        return false;
                    }
                    catch (TimeoutException)
                    {
                        Statistics.WriteErrors++;
                        return false;
                    }
                    catch (IOException)
                    {
                        Statistics.WriteErrors++;
                        return false;
                    }
                    catch (Exception)
                    {
                        Statistics.WriteErrors++;
                        return false;
                    }
                }
                #endregion Write
            }

            return true;
        }

        private bool WriteAnalogs(int deviceId, IEnumerable<GesIO> dio)
        {
            if (master == null)
                return false;

            // Only analog points marked as outputs are written, grouped as for coils. For example,
            // ids 10, 11 and 12 go in one write from 10, while 10 and 12 are written separately
            // and stop at the first failure.
            List<GesIO> outputs = dio.Where(i => i.isOut && !i.isDigital).OrderBy(i => i.id).ToList();
            if (!outputs.IsEmpty())
            {
                #region Write
                // One register uses the single-register request; several with consecutive ids are
                // sent as one block from the lowest id; with gaps each is written alone.
                if (outputs.Count == 1)
                {
                    try
                    {
                        ModbusMaster lMaster = master;
                        if ((lMaster == null) || (lMaster.Transport == null))
                            return false;
                        // The value is cut to 16 bits, so 70000 is sent as 4464.
                        lMaster.WriteSingleRegister((byte)deviceId, (ushort)outputs[0].id, (ushort)outputs[0].value);
                        Statistics.WriteSuccess++;
                    }
                    catch (SlaveException)
                    {
                        Statistics.WriteErrors++;
                        return false;
                    }
                    catch (TimeoutException)
                    {
                        Statistics.WriteErrors++;
                        return false;
                    }
                    catch (IOException)
                    {
                        Statistics.WriteErrors++;
                        return false;
                    }
                    catch (Exception)
                    {
                        Statistics.WriteErrors++;
                        return false;
                    }
                }
                else if (outputs[outputs.Count - 1].id - outputs[0].id + 1 != outputs.Count)
                    return outputs.All(o => WriteAnalogs(deviceId, new[] { o }));
                else
                {
                    int iMin = outputs.Min(i => i.id);
                    // The ids here are consecutive too; each value is cut to 16 bits.
                    ushort[] data = new ushort[outputs.Count];
                    for (int i = 0; i < outputs.Count; i++)
                        data[i] = (ushort)outputs[i].value;
                    try
                    {
                        ModbusMaster lMaster = master;
                        if ((lMaster == null) || (lMaster.Transport == null))
                            return false;
                        lMaster.WriteMultipleRegisters((byte)deviceId, (ushort)iMin, data);
                        Statistics.WriteSuccess++;
                    }
                    catch (SlaveException)
                    {
                        Statistics.WriteErrors++;
                        return false;
                    }
                    catch (TimeoutException)
                    {
                        Statistics.WriteErrors++;
                        return false;
                    }
                    catch (IOException)
                    {
                        Statistics.WriteErrors++;
                        return false;
                    }
                    catch (Exception)
                    {
                        Statistics.WriteErrors++;
                        return false;
                    }
                }
                #endregion Write
            }

            return true;
        }

        #endregion

        #region Unsupported

        /// <summary>
        /// These always report failure and send nothing. Monitor mode and tracing are not available
        /// through this protocol.
        /// </summary>
        public bool SetDeviceInMonitor(int deviceId, bool monitor)
        {
            return false;
        }

        public bool StartTrace(int deviceId, int trace)
        {
            return false;
        }

        public bool StopTrace(int deviceId)
        {
            return false;
        }

        #endregion

        /// <summary>
        /// All reads (variables, parameters, then the DI, DO and AI of the refresh list) always
        /// run; the result is false if any fails.
        /// </summary>
        public bool RefreshAll(int deviceId)
        {
            // The refresh lists come from VariableMonitor. Input variables are read before
            // parameters here, the reverse of Read, and a failure in one does not skip the other.
            bool refreshed = ReadVars(deviceId, VarsToUpdate);
            if (!ReadParameters(deviceId, VarsToUpdate)) refreshed = false;
            // Inside this one call, the discrete-input, coil and analog reads still short-circuit
            // as in Read.
            if (!Read(deviceId, DiToUpdate.Concat(DoToUpdate).Concat(AiToUpdate))) refreshed = false;

            return refreshed;
        }

        private void OnConnectionChanged()
        {
            // Connected reflects Opened at the moment the event is raised.
            if (ConnectionChanged != null)
                ConnectionChanged(this, new ConnectionEventArgs() { Connected = Opened });
        }

        #region Read/Write file

        /// <summary>
        /// Records of addFile are downloaded from record 0 in requests of 120 registers, appended
        /// to a memory stream. The stream is returned rewound to position 0, or null if nothing
        /// arrived or there is no master. The frame pause is changed for the download and restored
        /// afterwards.
        /// </summary>
        public Stream Read(int deviceId, string filename, int addFile, int maxLength)
        {
            ushort recordNo = 0;
            MemoryStream ms = new MemoryStream();

            if (master == null)
                return null;
            // The previous pause is saved so the finally block can restore it, even when the loop
            // returns null early.
            int oldInterleavePacketsMilliseconds = master.Transport.InterleavePacketsMilliseconds;
            try
            {
                // A shorter pause between frames while downloading: 5 ms above 115200 baud, 20 ms
                // otherwise and on a network link (com is set only for a serial link).
                if (com != null && com.BaudRate > 115200)
                    master.Transport.InterleavePacketsMilliseconds = 5;
                else
                    master.Transport.InterleavePacketsMilliseconds = 20;

                byte[] data;
                // The loop stops on an empty or failed response. It also stops once recordNo
                // reaches maxLength, counted in registers; a negative maxLength means no limit.
                // For example, maxLength 240 stops after two full 120-register replies.
                do
                {
                    try
                    {
                        ModbusMaster lMaster = master;
                        if ((lMaster == null) || (lMaster.Transport == null))
                            return null;
                        // recordNo is the starting record number and advances as data arrives.
                        data = lMaster.ReadFileRecord((byte)deviceId, (ushort)addFile, recordNo, 120);
                        if ((data != null) && (data.Length != 0))
                        {
                            ms.Write(data, 0, data.Length);
                            // Bytes are counted in 16-bit records, so a full 240-byte reply
                            // advances recordNo by 120.
                            recordNo += (ushort)(data.Length / 2);
                            // Progress assumes 10000 records in all, using integer division. For
                            // example, 120 gives 100 - 9880/100 = 2, and 5000 gives 50. Past
                            // 10000, no more events are raised.
                            if (recordNo <= 10000)
                                OnProgressChanged(100 - (10000 - recordNo) / 100);
                        }
                        Statistics.ReadSuccess++;
                    }
                    catch (SlaveException)
                    {
                        // A slave exception ends the download without counting an error. The other
                        // failures do count one.
                        data = null;
                    }
                    catch (TimeoutException)
                    {
                        Statistics.ReadErrors++;
                        data = null;
                    }
                    catch (IOException)
                    {
                        Statistics.ReadErrors++;
                        data = null;
                    }
                    catch 
                    {
                        Statistics.ReadErrors++;
                        data = null;
                    }
                }
                while ((data != null) && (data.Length != 0) && ((maxLength < 0) || (maxLength >= 0) && (recordNo < maxLength)));
            }
            finally
            {
                // master is read directly here to restore the pause on the same transport that was
                // changed.
                master.Transport.InterleavePacketsMilliseconds = oldInterleavePacketsMilliseconds;
            }

            // An empty result and a failed first request both give null, so a caller cannot tell
            // them apart.
            if (ms.Length <= 0)
                return null;
            ms.Position = 0;
            return ms;
        }

        private void OnProgressChanged(int progress)
        {
            // userState is always null. Only the percentage is carried.
            if (ProgressChanged != null)
                ProgressChanged(this, new ProgressChangedEventArgs(progress, null));
        }

        #endregion
    }
}
