/*
 * Linear searches return the first entry with a matching id, or null.
 */
using System.Collections.Generic;

namespace PcProtLibrary
{
    public class GesConfIOList : List<GesConfIO>
    {
        public GesConfIO searchLogicIo(int _idLogico)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].idLogico == _idLogico)
                    return this[i];
            }
            return null;
        }

        /// <summary>
        /// -1 finds the first entry whose idFisico was set to 0xFF or -1.
        /// </summary>
        public GesConfIO searchPhysicalIo(int _idFisico)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].idFisico == _idFisico)
                    return this[i];
            }
            return null;
        }
    }
}
