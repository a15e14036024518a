/*
 * Keld variant that replaces the password, drops the minimum speed limit and finds the maximum
 * speed limit by its own parameter id.
 */
using PcProtLibrary;
using System.Linq;
using WMonNet;

namespace ALDATEC
{
    internal class KeldNewInverter : KeldInverter
    {
        internal KeldNewInverter(TBoard dscBoard, Board board)
            : base(dscBoard, board)
        {

        }

        /// <summary>
        /// Shadows the base parameter ids inside this class, so LimitMaxSpeed here means id 57.
        /// </summary>
        enum IDPars
        {
            LimitMaxSpeed = 57
        }

        internal override string Password { get { return "51372"; } }

        internal override GesVar Status
        {
            get
            {
                return null;
            }
        }

        internal override GesVar LimitMinSpeed
        {
            get
            {
                return null;
            }
        }

        internal override GesVar LimitMaxSpeed
        {
            get
            {
                // Searches the board parameter list directly and yields null if no entry has idVar
                // 57.
                return Board.parList.FirstOrDefault(i => i.idVar == (int)IDPars.LimitMaxSpeed);
            }
        }
    }
}
