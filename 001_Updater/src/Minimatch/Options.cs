/*
 * Holds option flags for glob matching. The one derived value here is RegexOptions: NoCase turns
 * into RegexOptions.IgnoreCase, and otherwise it is None.
 */
using System.Text.RegularExpressions;

namespace Minimatch
{
    public class Options
    {
        public bool NoComment { get; set; }
        public bool NoNegate { get; set; }
        public bool NoBrace { get; set; }
        public bool NoGlobStar { get; set; }
        public bool NoCase { get; set; }
        public bool NoExt { get; set; }
        public bool Dot { get; set; }
        public bool NoNull { get; set; }
        public bool FlipNegate { get; set; }
        public bool MatchBase { get; set; }

        internal RegexOptions RegexOptions
        {
            get
            {
                return NoCase ? RegexOptions.IgnoreCase : RegexOptions.None;
            }
        }

        public bool AllowWindowsPaths {get;set;}

        /// <summary>
        /// IgnoreCase is an alias that reads and writes NoCase, so the two can never differ.
        /// </summary>
        public bool IgnoreCase { get { return NoCase; } set { NoCase = value; } }
    }
}
