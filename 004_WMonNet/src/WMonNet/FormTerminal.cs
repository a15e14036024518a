using System;
using System.IO;
using System.Windows.Forms;
using FastColoredTextBoxNS;
using Neo.IronLua;
using PcProtLibrary;
using WeifenLuo.WinFormsUI.Docking;
using WMonNet.Model;

namespace WMonNet
{
    /// <summary>
    /// Docked Lua script editor; the toolbar's Open, Run and Stop of FormWMon reach it. The script
    /// runs on the board through a LuaBoardExecutor, whose log lines go to formLog.
    /// </summary>
    public class FormTerminal : DockContent
    {
        internal FormLog formLog;
        private LuaBoardExecutor executor;
        private FastColoredTextBox textBox;
        private AutocompleteMenu autocompleteMenu;
        private int traceLine;
        private bool markPending;

        /// <summary>
        /// A new board gets a new executor; its parameters and variables become the editor's
        /// autocomplete items and the script's globals.
        /// </summary>
        internal Board Board
        {
            set
            {
                if (executor != null)
                    executor.Dispose();
                executor = new LuaBoardExecutor(value, formLog);
                executor.Debugger.ShowLine += Debugger_ShowLine;
                autocompleteMenu.SetAutocompleteItems(executor.AutoCompleteItems);
                executor.Initialized = true;
            }
        }

        public FormTerminal()
        {
            textBox = new FastColoredTextBox();
            textBox.Dock = DockStyle.Fill;
            autocompleteMenu = new AutocompleteMenu(textBox);
            Controls.Add(textBox);
            Text = "Terminal";
            HideOnClose = true;
        }

        internal void RunCode()
        {
            // The executor rebinds every global before the run; the write-back handler is off
            // meanwhile so the rebinding does not write all parameters to the board.
            executor.Initialized = false;
            executor.RunCode(textBox.Text);
            executor.Initialized = true;
        }

        internal void Stop()
        {
            executor.Stop();
        }

        internal void LoadScript(string path)
        {
            textBox.Text = File.ReadAllText(path);
            Text = Path.GetFileName(path);
        }

        /// <summary>
        /// Raised on the script's worker thread for each traced line: marks the latest line, with
        /// one mark at a time queued to the window so a busy loop does not flood it.
        /// </summary>
        private void Debugger_ShowLine(object sender, LuaTraceLineEventArgs e)
        {
            traceLine = e.SourceLine;
            // A script may run before the window was ever shown: then there is nothing to mark.
            if (markPending || !IsHandleCreated)
                return;
            markPending = true;
            BeginInvoke(new MethodInvoker(() => { markPending = false; textBox.MarkLine(traceLine); }));
        }
    }
}
