/*
 * Holds one logical I/O point's physical channel, pnp, logical state and filter time; AppProtCom
 * calls set isValid.
 */
namespace PcProtLibrary
{
    public class GesConfIO
    {
        public int idLogico;
        int __idFisico;
        /// <summary>
        /// A stored 0xFF becomes -1, and setConfigIO sends -1 back as 0xFF.
        /// </summary>
        public int idFisico
        {
            set { __idFisico = value != 0xff ? value : -1; }
            get { return __idFisico; }
        }

        public int msfiltro;
        public byte pnp;
        public byte stLogico;
        public bool isInput;
        public bool isValid;

        public GesConfIO(int _idLogico, bool _isInput)
        {
            this.idLogico = _idLogico;
            this.idFisico = -1;
            this.isInput = _isInput;
            this.isValid = false;
        }

        /// <summary>
        /// pnp and stLogico keep only the low byte: 257 becomes 1.
        /// </summary>
        public GesConfIO(int _idLogico, bool _isInput, int _idFisico, int _pnp, int _stLogico, int _msFiltro = 0)
        {
            this.idLogico = _idLogico;
            this.isInput = _isInput;
            this.idFisico = _idFisico;
            this.pnp = (byte)_pnp;
            this.stLogico = (byte)_stLogico;
            this.msfiltro = _msFiltro;
            this.isValid = false;
        }

        /// <summary>
        /// Stores 0x01 or 0x00 and leaves isValid as it is.
        /// </summary>
        public void Configure(int _idFisico, bool _pnp, bool _stLogico, int _msFiltro = 0)
        {
            this.idFisico = _idFisico;
            this.pnp = _pnp ? (byte)0x01 : (byte)0x00;
            this.stLogico = _stLogico ? (byte)0x01 : (byte)0x00;
            this.msfiltro = _msFiltro;
        }

        /// <summary>
        /// An input 3 with idFisico -1 prints "IN :3 -&gt; -1".
        /// </summary>
        public override string ToString()
        {
            return (isInput ? "IN :" : "OUT:") + idLogico.ToString() + " -> " + idFisico.ToString();
        }
    }
}
