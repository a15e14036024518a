using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using PcProtLibrary;

namespace WMonNet
{
    /// <summary>
    /// Concrete FormDIO subclass that adds nothing and passes its title and output flag to the
    /// base.
    /// </summary>
    public class FormDO : FormDIO
    {
        public FormDO(string title, bool _isOut) : base(title, _isOut)
        {
        }
    }
}
