/*
 * Abstract view of one inverter board, built over the host's board description and the board's
 * value lists. GetInstance picks a subclass by board name. The subclasses supply error, derating
 * and password text, the status variable and the speed-limit parameters, looking the ids up
 * through Find.
 */
using System;
using System.Linq;
using PcProtLibrary;
using WMonNet;

namespace ALDATEC
{
    abstract class Inverter
    {
        internal Board Board;

        internal TBoard DscBoard;

        internal abstract String Error
        {
            get;
        }

        internal abstract String Derating
        {
            get;
        }

        internal abstract String Password
        {
            get;
        }

        internal abstract GesVar Status
        {
            get;
        }

        internal abstract GesVar LimitMinSpeed
        {
            get;
        }

        internal abstract GesVar LimitMaxSpeed
        {
            get;
        }

        #region Static Method
        
        /// <summary>
        /// Names are compared exactly and case-sensitively. Unlisted names fall back to
        /// KeldInverter, the same type as "480" and "230", so null comes back only for a null
        /// dscBoard.
        /// </summary>
        internal static Inverter GetInstance(TBoard dscBoard, Board board)
        {
            if(dscBoard == null)
                return null;

            if (dscBoard.Name == "SFD2066-MOT" || dscBoard.Name == "PDM2115")
                return new SignalInverter(dscBoard, board);

            if (dscBoard.Name == "235A")
                return new KeldNewInverter(dscBoard, board);
            
            if (dscBoard.Name == "480"
                || dscBoard.Name == "230")
                return new KeldInverter(dscBoard, board);

            return new KeldInverter(dscBoard, board);
        }

        #endregion

        #region Constructor

        protected Inverter(TBoard dscBoard, Board board)
        {
            this.DscBoard = dscBoard;

            this.Board = board;
        }

        #endregion

        #region Generic Utility method

        /// <summary>
        /// Parameter and variable ids overlap: Resistance is 8 as a parameter but 22 as a variable,
        /// and 1 is both MinSpeed and Model. Each overload therefore checks IsParameter as well as
        /// the id and searches its own list. Both return null when Board is null or nothing
        /// matches.
        /// </summary>
        internal GesVar Find(IDPars var)
        {
            if (Board == null)
                return null;

            return Board.parList.FirstOrDefault(i => i.IsParameter && i.idVar == (Int32)var);
        }

        internal GesVar Find(IDVars @var)
        {
            if (Board == null)
                return null;

            return Board.varList.FirstOrDefault(i => !i.IsParameter && i.idVar == (Int32)@var);
        }

        #endregion

        #region Property

        /// <summary>
        /// Reads the scaled printable value; a missing parameter reads as 0 instead of failing.
        /// </summary>
        internal Double MinSpeed
        {
            get
            {
                var item = Find(IDPars.MinSpeed);

                if (item == null)
                    return 0;

                return item.PrintableValue;
            }
        }

        internal Double MaxSpeed
        {
            get
            {
                var item = Find(IDPars.MaxSpeed);

                if (item == null)
                    return 0;

                return item.PrintableValue;
            }
        }

        #endregion
    }
}
