/*
 * Builds an object whose public properties mirror a board's parameter list: each parameter's
 * descriptor becomes a property name, its protocol type code picks the CLR type, and MyTypeBuilder
 * emits and instantiates the resulting class.
 */
using PcProtLibrary;
using System.Collections.Generic;

namespace WMonNet.Components
{
    class BoardTypeBuilder
    {
        static object CreateBoardObject(Board board)
        {
            IList<MyTypeBuilder.Field> fields = new List<MyTypeBuilder.Field>();

            foreach (GesVar var in board.parList)
            {
                MyTypeBuilder.Field f = new MyTypeBuilder.Field();
                f.Name = var.Descriptor;

                // A type code not listed here leaves the field's Type null.
                switch (var.type)
                {
                    case TVarDef.TYPE_FLOAT: f.Type = typeof(float); break;
                    case TVarDef.TYPE_LONG: f.Type = typeof(int); break;
                    case TVarDef.TYPE_SHORT: f.Type = typeof(short); break;
                    case TVarDef.TYPE_ULONG: f.Type = typeof(uint); break;
                    case TVarDef.TYPE_USHORT: f.Type = typeof(ushort); break;
                    case TVarDef.TYPE_STR_ASCII: f.Type = typeof(string); break;
                }

                fields.Add(f);
            }

            return MyTypeBuilder.CreateNewObject("board", fields);
        }
    }
}
