/*
 * Concrete FormAnalog subclass that adds nothing and passes its title and output flag to the base.
 */
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using PcProtLibrary;


namespace WMonNet
{
    public class FormAI : FormAnalog
    {
        public FormAI(string title, bool _isOut) : base(title, _isOut)
        {

        }
    }
}
