/*
 * Describes the commands a board can run. GesCommandInfo lays out the consecutive variable ids of
 * the general command: PcProtocol writes the parameters to them, then the command bit, then polls
 * the answer. GesCommand holds one command's bit, parameter slots and results, and GesCommandList
 * finds a command by name or by bit.
 */
using System.Collections.Generic;
using System.Linq;

namespace PcProtLibrary
{
    // currently executable commands
    public class GesCommandInfo
    {
        public bool extendedCmd;
        public int idCmd, idAnswer;
        public int[] idPar;
        public int nMaxPar;
        public GesCommandInfo()
        {
        }
        /// <summary>
        /// With base 30000 and 5 parameters, the command is id 30000, the answer 30001 and the
        /// parameters 30002 to 30006.
        /// </summary>
        public GesCommandInfo(int baseAddress, int nPar)
        {
            nMaxPar = nPar;
            idPar = new int[nMaxPar];
            idCmd = baseAddress;
            idAnswer = idCmd + 1;
            for (int i = 0; i < nMaxPar; i++)
                idPar[i] = idCmd + 2 + i;
        }
    };
    public class GesCommand
    {
	    public string commandName;
	    public int idCommand;
	    public string description;
	    public int bitCmd;
        private int _nPar;
        public string[] parDsc;
        public int[] parValue;
        public int answer;
        public int[] parAnswer;
        public int nParAnswer;
        public GesCommand(int _bitCmd, int _nP)
        {
            bitCmd = _bitCmd;
            _nPar = _nP;
            parDsc = new string[_nPar];
            parValue = new int[_nPar];
        }

        public int nPAr { get { return _nPar; } }
    }
    public class GesCommandList : List<GesCommand>
    {
        // return  PAR STRUCT identified from a name
        // INPUT
        //  name: name of the parameter
        // OUTPUT
        //  PAR STRUCT
        public GesCommand search(string name)
        {
            // Returns the first command whose name matches exactly, case included, or null;
            // search(int) does the same by bit.
            for (int i = 0; i < Count; i++)
                if (this[i].commandName == name)
                    return this[i];
            return null;
        }
        public GesCommand search(int bitCmd)
        {
            for (int i = 0; i < Count; i++)
                if (this[i].bitCmd == bitCmd)
                    return this[i];
            return null;
        }
    
    }
}
