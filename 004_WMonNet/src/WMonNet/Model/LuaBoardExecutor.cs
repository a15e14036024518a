using FastColoredTextBoxNS;
using Neo.IronLua;
using PcProtLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using WMonNet.Controller;

namespace WMonNet.Model
{
    /// <summary>
    /// Runs user Lua scripts against one board on a background worker, exposing board variables as
    /// globals plus the delay and log functions.
    /// </summary>
    class LuaBoardExecutor : IDisposable
    {
        internal bool Initialized
        {
            set
            {
                // Always detaches first so setting true twice never subscribes the handler twice.
                environment.PropertyChanged -= Environment_PropertyChanged;
                if (value)
                {
                    environment.PropertyChanged += Environment_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// One per executor, so Stop wakes only the Delay of this executor's script; it is never
        /// signalled by a script, only by Stop.
        /// </summary>
        AutoResetEvent delayEvent = new AutoResetEvent(false);
        public delegate void delay(int time);
        public delegate void log(string message);
        LuaGlobal environment;
        internal LuaTraceLineConsoleDebugger Debugger;
        Lua lua;
        BackgroundWorker backgroundWorker1;
        /// <summary>
        /// Static: the last constructed executor's log form receives log lines from every executor.
        /// </summary>
        static FormLog logger;

        Board board;

        internal LuaBoardExecutor(Board board, FormLog formLog)
        {
            this.board = board;
            logger = formLog;

            lua = new Lua();
            backgroundWorker1 = new BackgroundWorker();
            backgroundWorker1.WorkerReportsProgress = true;
            backgroundWorker1.WorkerSupportsCancellation = true;
            backgroundWorker1.DoWork += backgroundWorker1_DoWork;

            environment = lua.CreateEnvironment();

            // Script calls to delay and log reach the methods below on the worker thread.
            environment.DefineFunction("delay", new delay(Delay));
            environment.DefineFunction("log", new log(Log));

            // initialize the debugger
            this.Debugger = new LuaTraceLineConsoleDebugger(backgroundWorker1);
        }


        /// <summary>
        /// Return AutoCompleteItems to the user's text box
        /// </summary>
        internal IList<AutocompleteItem> AutoCompleteItems
        {
            // Side effect: every read rebinds each board variable as a global in the script
            // environment, not just the returned list.
            get
            {
                IList<AutocompleteItem> items = new List<AutocompleteItem>();

                foreach(GesVar var in board.parList)
                {
                    string name = var.ProgramVariable();

                    // A variable whose name matches an earlier one after ProgramVariable
                    // overwrites it here, while both names are still added to the list.
                    environment[name] = new ClrClass(var);
                    
                    items.Add(new AutocompleteItem(name));
                }

                foreach (GesVar var in board.varList)
                {
                    string name = var.ProgramVariable();

                    environment[name] = new ClrClass(var);

                    items.Add(new AutocompleteItem(name));
                }

                items.Add(new AutocompleteItem("delay", 0, "delay", "delay(ms)", "Delay for the specified time in milliseconds"));
                items.Add(new AutocompleteItem("log", 0, "log", "log(message)", "Add a log to the console"));

                return items;
            }
        }

        /// <summary>
        /// Add a delay in millliseconds, included also the code time execution
        /// </summary>
        /// <param name="time">Time in milliseconds</param>
        private void Delay(int time)
        {
            // Waits up to time ms or until Stop sets the event, so a stopped script does not sit
            // out a long delay.
            delayEvent.WaitOne(time);
        }

        /// <summary>
        /// Add a log to the console
        /// </summary>
        /// <param name="message">String to print in circuit logger</param>
        private static void Log(string message)
        {
            logger.AddLine(String.Format("[{0:dd/MM/yyyy HH:mm:ss.fff}] - {1}", DateTime.Now, message));
        }

        /// <summary>
        /// Execute a led of code
        /// </summary>
        /// <param name="program">Code in Lua Script</param>
        internal void RunCode(string program)
        {
            // A second run while one is busy is silently ignored.
            if (backgroundWorker1.IsBusy)
                return;

            // Rebinds fresh wrappers before each run so the script sees the current variable set.
            foreach (GesVar var in board.parList)
            {
                string name = var.ProgramVariable();

                environment[name] = new ClrClass(var);
            }

            foreach (GesVar var in board.varList)
            {
                string name = var.ProgramVariable();

                environment[name] = new ClrClass(var);
            }

            backgroundWorker1.RunWorkerAsync(program);
        }

        /// <summary>
        /// Stop the execution of Lua Script
        /// </summary>
        internal void Stop()
        {
            if (backgroundWorker1.IsBusy)
                backgroundWorker1.CancelAsync();
            // Cancellation is only polled at trace points, so a script blocked in Delay is woken
            // here to reach the next one.
            delayEvent.Set();
        }

        /// <summary>
        /// Catch the value setting in lua script for write value to the device
        /// </summary>
        void Environment_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var v = board.parList.FirstOrDefault(i => i.ProgramVariable() == e.PropertyName);
            if (v == null) return;

            if (board.Protocol.Opened && v.IsWritable)
            {
                // Writes a clone so the board's own list keeps its value until the device reports
                // it.
                v = v.Clone() as GesVar;
                v.setValue(environment[e.PropertyName]);
                board.Protocol.Write(board.DeviceId, v);
            }
        }


        #region BackgroundWorker1
        private void backgroundWorker1_DoWork(Object sender, DoWorkEventArgs e)
        {
            try
            {
                LuaChunk chunk = lua.CompileChunk((string)e.Argument, "code.lua", new LuaCompileOptions() { DebugEngine = Debugger });
                // Reset after compiling, so a Stop from an earlier run does not end the first
                // delay of this run at once.
                delayEvent.Reset();

                environment.DoChunk(chunk);
            }
            catch (Exception ex)
            {
                // Compile errors, script errors and the cancellation exception all end here and
                // are written to the console and to the log window.
                Console.WriteLine("Exception: {0}", ex.Message);

                var exData = LuaExceptionData.GetData(ex, true);
                Console.WriteLine("StackTrace: {0}", exData.FormatStackTrace(0, false));
                Log(String.Format("Exception: {0} {1}", ex.Message, exData.FormatStackTrace(0, false)));
            }
        }
        #endregion


        public void Dispose()
        {
            lua.Dispose();
        }
    }
}
