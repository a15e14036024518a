using PcProtLibrary;
using System.Collections.Generic;

namespace WMonNet.Components
{
    /// <summary>
    /// Builds a runtime object with one property per board parameter, named by descriptor.
    /// </summary>
    class BoardTypeBuilder
    {
        static object GetType(Board board)
        {
            IList<MyTypeBuilder.Field> fields = new List<MyTypeBuilder.Field>();

            foreach (GesVar var in board.parList)
            {
                MyTypeBuilder.Field f = new MyTypeBuilder.Field();
                f.Name = var.Descriptor;

                // Types not listed leave f.Type null.
                switch (var.type)
                {
                    case TVarDef.ELVTDEF_REAL32: f.Type = typeof(float); break;
                    case TVarDef.ELVTDEF_SINT32: f.Type = typeof(int); break;
                    case TVarDef.ELVTDEF_SINT16: f.Type = typeof(short); break;
                    case TVarDef.ELVTDEF_UINT32: f.Type = typeof(uint); break;
                    case TVarDef.ELVTDEF_UINT16: f.Type = typeof(ushort); break;
                    case TVarDef.ELVTDEF_STRING: f.Type = typeof(string); break;
                }

                fields.Add(f);
            }

            return MyTypeBuilder.CreateNewObject("board", fields);
        }
    }
}
