using PcProtLibrary;

namespace WMonNet.Model
{
    /// <summary>
    /// What a Lua script sees for each parameter or variable global: Value reads the board's
    /// current value, scaled as shown. A script writes a parameter by assigning the global
    /// itself (Name = 10), which the executor sends to the board.
    /// </summary>
    public class ClrClass
    {
        private GesVar var;

        public ClrClass(GesVar var)
        {
            this.var = var;
        }

        public object Value
        {
            get
            {
                if (var.isNumber())
                    return var.PrintableValue;
                return var.getString();
            }
        }

        public override string ToString()
        {
            return System.Convert.ToString(Value);
        }
    }
}
