/*
 * Wraps a GesVar to attach an optional per-variable Color and expose some of its members as
 * properties. It also supplies extension helpers that unwrap lists, find a wrapper by id, and
 * build a name with spaces and dots replaced.
 */
using PcProtLibrary;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace WMonNet.Controller
{
    class GesVarWrapper
    {
        internal GesVarWrapper(GesVar var)
        {
            Var = var;
        }

        internal Color? Color;
        GesVar Var;

        /// <summary>
        /// Lets a wrapper be passed wherever a GesVar is expected; a null wrapper throws
        /// NullReferenceException.
        /// </summary>
        public static implicit operator GesVar(GesVarWrapper v)
        {
            return v.Var;
        }


        public override string ToString()
        {
            return Var.ToString();
        }
        public bool Visible { get { return Var.Visible; } }
        public int idVar { get { return Var.idVar; } }
        public string Descriptor { get { return Var.Descriptor; } }
        public string MeasureUnit { get { return Var.MeasureUnit; } }
        public double PrintableValue { get { return Var.PrintableValue; } }
        public double scale { get { return Var.scale; } set { Var.scale = value; } }
    }

    static class GesVarUtility
    {

        internal static IEnumerable<GesVar> Vars(this IEnumerable<GesVarWrapper> vars)
        {
            foreach (var v in vars)
            {
                yield return v;
            }
        }
        /// <summary>
        /// Linear scan that returns the first wrapper whose idVar equals id, or null when none
        /// matches or the list is empty.
        /// </summary>
        public static GesVarWrapper search(this IList<GesVarWrapper> list, int id)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].idVar == id)
                {
                    return list[i];
                }
            }
            return null;
        }

        public static string ProgramVariable(this GesVar var)
        {
            // Example: descriptor "Set Point.1" becomes "Set_Point_1"; LuaBoardExecutor uses this
            // as the variable's Lua global name.
            return var.Descriptor.Replace(' ', '_').Replace('.', '_');
        }
    }
}
