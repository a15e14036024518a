using System.Collections.Generic;
using System.Linq;

namespace PcProtLibrary
{
    /// <summary>
    /// Keeps the refresh lists read by the polling loop; every access goes through Mux, and the
    /// getters hand out copies so callers can iterate without holding the lock.
    /// </summary>
    public class VariableMonitor
    {
        private IList<GesVar> varToUpdate;
        private IList<GesIO> ioToUpdate;
        private object Mux;
        public IList<GesVar> VarsToUpdate
        {
            get
            {
                lock (Mux)
                    return varToUpdate.ToList();
            }
        }
        public IList<GesIO> DiToUpdate
        {
            get
            {
                // Digital inputs only; the three filters split the IO list by isDigital and isOut,
                // so analog outputs never appear in any of them.
                lock (Mux)
                    return ioToUpdate.Where(i => i.isDigital && !i.isOut).ToList();
            }
        }
        public IList<GesIO> DoToUpdate
        {
            get
            {
                lock (Mux)
                    return ioToUpdate.Where(i => i.isDigital && i.isOut).ToList();
            }
        }
        public IList<GesIO> AiToUpdate
        {
            get
            {
                lock (Mux)
                    return ioToUpdate.Where(i => !i.isDigital && !i.isOut).ToList();
            }
        }

        public VariableMonitor()
        {
            varToUpdate = new List<GesVar>();
            ioToUpdate = new List<GesIO>();
            Mux = new object();
        }
        /// <summary>
        /// Empties both refresh lists under one lock, so a reader never sees variables cleared but
        /// IO still present.
        /// </summary>
        protected void Clear()
        {
            lock (Mux)
            {
                varToUpdate.Clear();
                ioToUpdate.Clear();
            }
        }
        // INSERT A LIST OF PARAMETERS OR VARIABLES INTO REFRESH LIST OF thr SYSTEM
        // INPUT: vList : LUIST OF variables
        public void InsertIntoRefreshList(IEnumerable<GesVar> vList)
        {
            lock (Mux)
            {
                // A variable already in the list is skipped, so inserting the same list twice
                // leaves one entry each.
                foreach (GesVar m in vList)
                    //SE NON PRESENTE NELLA LISTA
                    if (!varToUpdate.Contains(m))
                        varToUpdate.Add(m);
            }
        }

        // RIMUOVE LISTA DI VARIABILI PARAMETRI DALLA LISTA DI REFRESH
        // INPUT: vList : LUIST OF VARIABLE
        public void RemoveFromRefreshList(IEnumerable<GesVar> vList)
        {
            lock (Mux)
            {
                foreach (GesVar m in vList)
                    varToUpdate.Remove(m);
            }
        }

        // INSERT Var PARAMETR or VARIABLE  INTO REFRESH LIST OF thr SYSTEM
        // INPUT: var : variable
        public void InsertIntoRefreshList(GesVar var)
        {
            lock (Mux)
                //SE NON PRESENTE NELLA LISTA
                if (!varToUpdate.Contains(var))
                    varToUpdate.Add(var);
        }
        public void RemoveFromRefreshList(GesVar var)
        {
            lock (Mux)
                varToUpdate.Remove(var);
        }
        // INSERT A LIST OF PARAMETERS OR VARIABLES INTO REFRESH LIST OF thr SYSTEM
        // INPUT: vList : LUIST OF variables
        public void InsertIntoRefreshList(IEnumerable<GesIO> vList)
        {
            // Unlike the variable overloads there is no Contains check, so the same IO inserted
            // twice is stored twice and a single remove takes out one copy.
            lock (Mux)
                foreach (GesIO m in vList)
                    ioToUpdate.Add(m);
        }
        // RIMUOVE LISTA DI VARIABILI PARAMETRI DALLA LISTA DI REFRESH
        // INPUT: vList : LUIST OF VARIABLE
        public void RemoveFromRefreshList(IEnumerable<GesIO> vList)
        {
            lock (Mux)
                foreach (GesIO m in vList)
                    ioToUpdate.Remove(m);
        }
    }
}
