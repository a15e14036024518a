using System.Windows.Forms;

namespace WMonNet
{
    /// <summary>
    /// Interface for SaveLoadWindowState include all precedent interface to permit save and reload a window configuration.
    /// </summary>
    public interface ISaveable
    {
        /// <summary>
        /// Save the internal configuration for the specified board.
        /// </summary>
        /// <param name="board">The board for which register the information</param>
        void Save(TBoard board);

        /// <summary>
        /// Reload the configuration for the specified board.
        /// </summary>
        /// <param name="board"></param>
        void Restore(TBoard board);
    }
}
