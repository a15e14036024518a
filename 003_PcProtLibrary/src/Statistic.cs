/*
 * Callers set the four counters; every total is recomputed on each get.
 */
namespace PcProtLibrary
{
    public class Statistic
    {
        public int ReadSuccess { get; set; }
        public int WriteSuccess { get; set; }
        public int Success
        {
            get { return ReadSuccess + WriteSuccess; }
        }

        public int ReadErrors { get; set; }
        public int WriteErrors { get; set; }
        public int Errors
        {
            get { return ReadErrors + WriteErrors; }
        }

        /// <summary>
        /// 8 successful reads and 2 failed ones give 10.
        /// </summary>
        public int TotalReads
        {
            get { return ReadSuccess + ReadErrors; }
        }

        public int TotalWrites
        {
            get { return WriteSuccess + WriteErrors; }
        }
        public int Total
        {
            get { return TotalReads + TotalWrites; }
        }
    }
}
