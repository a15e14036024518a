// Stands in for the control board: a console program that loads a board dictionary.xml and
// answers Modbus TCP, PcProtocol over TCP and, on a serial device, Modbus RTU and the Mod8 loader.
using System;
using System.Threading;

namespace BoardSim
{
    public static class Program
    {
        const string Usage =
            "BoardSim <dictionary.xml> [--files DIR] [--unit N] [--modbus-tcp PORT] [--pcprot-tcp PORT]\n" +
            "         [--stx N] [--etx N] [--esc N] [--addr N] [--with-add] [--serial PATH] [--speed N] [--loader-out DIR]";

        public static int Main(string[] args)
        {
            if (args.Length < 1 || args[0].StartsWith("-"))
            {
                Console.Error.WriteLine(Usage);
                return 1;
            }
            string files = null, serial = null, loaderOut = null;
            int unit = 1, modbusPort = 0, pcPort = 0, speed = 115200;
            byte stx = 2, etx = 3, esc = 0x10, addr = 1;
            bool withAdd = false;
            for (int i = 1; i < args.Length; i++)
            {
                Func<string> next = () => args[++i];
                switch (args[i])
                {
                    case "--files": files = next(); break;
                    case "--unit": unit = int.Parse(next()); break;
                    case "--modbus-tcp": modbusPort = int.Parse(next()); break;
                    case "--pcprot-tcp": pcPort = int.Parse(next()); break;
                    case "--stx": stx = byte.Parse(next()); break;
                    case "--etx": etx = byte.Parse(next()); break;
                    case "--esc": esc = byte.Parse(next()); break;
                    case "--addr": addr = byte.Parse(next()); break;
                    case "--with-add": withAdd = true; break;
                    case "--serial": serial = next(); break;
                    case "--speed": speed = int.Parse(next()); break;
                    case "--loader-out": loaderOut = next(); break;
                    default:
                        Console.Error.WriteLine(Usage);
                        return 1;
                }
            }

            BoardState board = new BoardState(args[0], files);
            Console.WriteLine("board {0} {1}: {2} parameters, {3} variables, {4} files ({5})", board.Name, board.Version,
                board.Pars.Count, board.Vars.Count, board.Files.Count, board.FilesFolder);
            ModbusServer modbus = new ModbusServer(board, (byte)unit);
            if (modbusPort != 0)
                Console.WriteLine("Modbus TCP on 127.0.0.1:{0}, unit {1}", modbus.Start(modbusPort), unit);
            if (pcPort != 0)
                Console.WriteLine("PcProtocol on 127.0.0.1:{0} (stx {1}, etx {2}, esc {3}, address {4}{5})",
                    new PcProtServer(board, stx, etx, esc, addr, withAdd).Start(pcPort), stx, etx, esc, addr, withAdd ? ", with addresses" : "");
            if (serial != null)
            {
                new SerialBoard(modbus, new Mod8Loader((byte)unit) { OutFolder = loaderOut }).Start(serial, speed);
                Console.WriteLine("Modbus RTU and Mod8 loader on {0} at {1}, unit {2}", serial, speed, unit);
            }
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
