// Stand-in for the NeoLua library (Neo.IronLua), not served here: the line tracer, fed by
// MoonSharp's debugger hook (one trace point per statement reached).
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Debugging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Neo.IronLua
{
    public class LuaTraceLineEventArgs : EventArgs
    {
        internal LuaTraceLineEventArgs(string scopeName, string sourceName, int sourceLine)
        {
            ScopeName = scopeName;
            SourceName = sourceName;
            SourceLine = sourceLine;
        }

        /// <summary>Function being run (empty for the chunk itself).</summary>
        public string ScopeName { get; }
        public string SourceName { get; }
        /// <summary>1-based line of the chunk's source.</summary>
        public int SourceLine { get; }
    }

    public class LuaTraceLineExceptionEventArgs : LuaTraceLineEventArgs
    {
        internal LuaTraceLineExceptionEventArgs(string scopeName, string sourceName, int sourceLine, Exception exception)
            : base(scopeName, sourceName, sourceLine)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }

    /// <summary>
    /// Receives a trace point for each statement, and frame enter/exit when the call depth changes.
    /// An exception thrown from an override ends the running script (as a ScriptRuntimeException whose
    /// InnerException it is).
    /// </summary>
    public class LuaTraceLineDebugger : IDebugger
    {
        readonly Dictionary<int, string> sources = new Dictionary<int, string>();
        IList<WatchItem> callStack = new List<WatchItem>();
        int depth;

        protected virtual void OnTracePoint(LuaTraceLineEventArgs e) { }
        protected virtual void OnFrameEnter(LuaTraceLineEventArgs e) { }
        protected virtual void OnFrameExit() { }
        protected virtual void OnExceptionUnwind(LuaTraceLineExceptionEventArgs e) { }

        string Scope { get { return callStack.Count > 0 ? callStack[0].Name ?? "" : ""; } }

        string Source(SourceRef where)
        {
            sources.TryGetValue(where?.SourceIdx ?? -1, out string source);
            return source;
        }

        LuaTraceLineEventArgs Args(SourceRef where)
        {
            return new LuaTraceLineEventArgs(Scope, Source(where), where?.FromLine ?? 0);
        }

        DebuggerAction IDebugger.GetAction(int ip, SourceRef sourceref)
        {
            try
            {
                // The chunk's own frame is one entry of the call stack; deeper entries are called functions.
                int now = callStack.Count;
                for (; depth > now; depth--)
                    OnFrameExit();
                for (; depth < now; depth++)
                    OnFrameEnter(Args(sourceref));
                // Line 0 is the chunk's prologue, not a line of the source.
                if (sourceref != null && sourceref.FromLine > 0)
                    OnTracePoint(Args(sourceref));
            }
            catch (Exception ex) when (!(ex is InterpreterException))
            {
                // Raised as a script error so MoonSharp unwinds the script's stack before it reaches the caller.
                throw new ScriptRuntimeException(ex);
            }
            return new DebuggerAction { Action = DebuggerAction.ActionType.StepIn };
        }

        bool IDebugger.SignalRuntimeException(ScriptRuntimeException ex)
        {
            var where = callStack.FirstOrDefault()?.Location;
            OnExceptionUnwind(new LuaTraceLineExceptionEventArgs(Scope, Source(where), where?.FromLine ?? 0, ex));
            return false;
        }

        void IDebugger.Update(WatchType watchType, IEnumerable<WatchItem> items, int stackFrameIndex)
        {
            if (watchType == WatchType.CallStack)
                callStack = items.ToList();
        }

        void IDebugger.SetSourceCode(SourceCode sourceCode) { sources[sourceCode.SourceID] = sourceCode.Name; }
        void IDebugger.SignalExecutionEnded() { for (; depth > 0; depth--) OnFrameExit(); }
        DebuggerCaps IDebugger.GetDebuggerCaps() { return DebuggerCaps.CanDebugSourceCode; }
        List<DynamicExpression> IDebugger.GetWatchItems() { return new List<DynamicExpression>(); }
        bool IDebugger.IsPauseRequested() { return false; }
        void IDebugger.RefreshBreakpoints(IEnumerable<SourceRef> refs) { }
        void IDebugger.SetByteCode(string[] byteCode) { }
        void IDebugger.SetDebugService(DebugService debugService) { }
    }
}
