/*
 * Wraps a Board so its parameter and variable lists can be handed out as lists of GesVarWrapper,
 * each list created on first read and then reused.
 */
using PcProtLibrary;
using System.Collections.Generic;

namespace WMonNet.Controller
{
    class BoardWrapper
    {
        internal BoardWrapper(Board board)
        {
            Board = board;
        }

        internal IList<GesVarWrapper> Pars
        {
            get
            {
                // Built once from Board.parList, so later changes to parList are not reflected;
                // assigning null makes the next read rebuild it.
                if (_pars == null)
                {
                    _pars = new List<GesVarWrapper>();
                    foreach (var var in Board.parList)
                    {
                        _pars.Add(new GesVarWrapper(var));
                    }
                }
                return _pars;
            }
            set { _pars = value; }
        }
        private IList<GesVarWrapper> _pars;

        internal IList<GesVarWrapper> Vars
        {
            get
            {
                if (_vars == null)
                {
                    _vars = new List<GesVarWrapper>();
                    foreach (var var in Board.varList)
                    {
                        _vars.Add(new GesVarWrapper(var));
                    }
                }
                return _vars;
            }
            set { _vars = value; }
        }
        private IList<GesVarWrapper> _vars;

        /// <summary>
        /// The wrapped board; Pars and Vars read from it on first access, so it must be set before
        /// then, as the constructor does.
        /// </summary>
        internal Board Board;
    }

}
