/*
 * A Lua line-trace debugger that LuaBoardExecutor attaches when compiling a script. On every
 * traced line it first checks the background worker for a cancellation request, then reports the
 * stored frames and the current line through the ShowLine event.
 */
using Neo.IronLua;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace WMonNet.Model
{
    class LuaTraceLineConsoleDebugger : LuaTraceLineDebugger
    {
        Stack<LuaTraceLineEventArgs> frames = new Stack<LuaTraceLineEventArgs>();
        private BackgroundWorker worker;

        internal EventHandler<LuaTraceLineEventArgs> ShowLine;

        #region -- UpdateStack ------------------------------------------------------
        private void UpdateStackLine(int top, LuaTraceLineEventArgs e)
        {
            if (e == null)
            {
                // A null entry stands for an empty row and writes 16 spaces to the console instead
                // of raising ShowLine.
                Console.Write(new string(' ', 16));
                return;
            }

            if (ShowLine != null)
            {
                ShowLine(this, e);
            }


        }

        private void UpdateStack(LuaTraceLineEventArgs e)
        {
            // ToArray lists the most recently pushed frame first.
            var l = frames.ToArray();

            int currentTop = 0;

            // Max. entries after current line (9)
            for (int i = l.Length > 9 ? l.Length - 8 : 0; i < l.Length; i++)
                UpdateStackLine(currentTop++, l[i]);

            // Current
            UpdateStackLine(currentTop++, e);

            // Pads the output to nine rows: with no stored frames, the current line takes row 0
            // and eight blank rows follow.
            while (currentTop < 9)
                UpdateStackLine(currentTop++, null);
        }
        #endregion

        internal LuaTraceLineConsoleDebugger(BackgroundWorker worker)
        {
            this.worker = worker;
        }

        protected override void OnExceptionUnwind(LuaTraceLineExceptionEventArgs e)
        {
            base.OnExceptionUnwind(e);
        }

        protected override void OnFrameEnter(LuaTraceLineEventArgs e)
        {
            base.OnFrameEnter(e);
        }

        protected override void OnTracePoint(LuaTraceLineEventArgs e)
        {
            if (worker.CancellationPending)
            {
                // Throwing aborts the script on the worker thread, where LuaBoardExecutor's DoWork
                // catch logs it; this is how Stop ends a running script.
                throw new Exception();
            }

            UpdateStack(e);
            base.OnTracePoint(e);
        }

        protected override void OnFrameExit()
        {
            base.OnFrameExit();
        }

    }
}
