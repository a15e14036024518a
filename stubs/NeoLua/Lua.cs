// Stand-in for the NeoLua library (Neo.IronLua), not served here: the engine, its environment and
// chunks as WMonNet calls them; the scripts run in MoonSharp.
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop;
using System;
using System.ComponentModel;

namespace Neo.IronLua
{
    /// <summary>The engine: creates environments and compiles chunks.</summary>
    public class Lua : IDisposable
    {
        static Lua()
        {
            // CLR objects stored as globals are exposed to scripts without registering each type.
            UserData.RegistrationPolicy = InteropRegistrationPolicy.Automatic;
        }

        public LuaGlobal CreateEnvironment()
        {
            return new LuaGlobal();
        }

        /// <summary>Checks the syntax now; the chunk runs in the environment given to DoChunk.</summary>
        public LuaChunk CompileChunk(string code, string name, LuaCompileOptions options)
        {
            new Script(CoreModules.None).LoadString(code, null, name);
            return new LuaChunk { Code = code, Name = name, DebugEngine = options?.DebugEngine };
        }

        public void Dispose()
        {
        }
    }

    public class LuaCompileOptions
    {
        public LuaTraceLineDebugger DebugEngine { get; set; }
    }

    public class LuaChunk
    {
        public string Name { get; internal set; }
        internal string Code;
        internal LuaTraceLineDebugger DebugEngine;
    }

    /// <summary>
    /// Global table of a script. Scripts see an empty proxy whose __index reads the globals and whose
    /// __newindex stores into them and raises PropertyChanged, so every assignment of a global is seen.
    /// </summary>
    public class LuaGlobal : INotifyPropertyChanged
    {
        readonly Script script = new Script();
        readonly Table proxy;

        public event PropertyChangedEventHandler PropertyChanged;

        internal LuaGlobal()
        {
            proxy = new Table(script);
            proxy.MetaTable = new Table(script);
            proxy.MetaTable["__index"] = script.Globals;
            proxy.MetaTable["__newindex"] = DynValue.NewCallback((ctx, args) =>
            {
                script.Globals.Set(args[1], args[2]);
                if (args[1].Type == DataType.String)
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(args[1].String));
                return DynValue.Nil;
            }, "__newindex");
        }

        public object this[string name]
        {
            get { return script.Globals.Get(name).ToObject(); }
            set { script.Globals[name] = value; }
        }

        public void DefineFunction(string name, Delegate function)
        {
            script.Globals[name] = function;
        }

        public void DoChunk(LuaChunk chunk)
        {
            if (chunk.DebugEngine != null)
                script.AttachDebugger(chunk.DebugEngine);
            script.DoString(chunk.Code, proxy, chunk.Name);
        }
    }
}
