// Stand-in for the NeoLua library (Neo.IronLua), not served here: the Lua stack of an exception,
// taken from MoonSharp's call stack of a script error.
using MoonSharp.Interpreter;
using System;
using System.Linq;

namespace Neo.IronLua
{
    public class LuaExceptionData
    {
        readonly Exception exception;

        LuaExceptionData(Exception exception)
        {
            this.exception = exception;
        }

        public static LuaExceptionData GetData(Exception ex, bool resolveStackTrace)
        {
            return new LuaExceptionData(ex);
        }

        /// <summary>The Lua frames of a script error, innermost first; else the CLR stack trace.</summary>
        public string FormatStackTrace(int skipFrames, bool printAll)
        {
            var ie = exception as InterpreterException;
            if (ie == null)
                return exception.StackTrace;
            // A syntax error has no call stack; its decorated message names the chunk, line and column.
            if (ie.CallStack == null)
                return "   at " + ie.DecoratedMessage;
            return String.Join(Environment.NewLine, ie.CallStack.Skip(skipFrames)
                .Select(i => String.Format("   at {0} line {1}", i.Name ?? "(chunk)", i.Location?.FromLine)));
        }
    }
}
