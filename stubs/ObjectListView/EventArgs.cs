// Stand-in for the ObjectListView library (BrightIdeasSoftware): arguments of the cell edit and
// cell format events.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    public delegate void CellEditEventHandler(object sender, CellEditEventArgs e);

    /// <summary>
    /// Unlike ObjectListView's class, this one has no NewValue holding the value the user entered.
    /// </summary>
    public class CellEditEventArgs : EventArgs
    {
        public OLVColumn Column { get; internal set; }
        public object RowObject { get; internal set; }
        public object Value { get; internal set; }
        public Control Control { get; set; }
        public Rectangle CellBounds { get; internal set; }
        public bool Cancel { get; set; }
    }

    public class FormatCellEventArgs : EventArgs
    {
        public object Model { get; internal set; }
        public OLVColumn Column { get; internal set; }
        public ListViewItem Item { get; internal set; }
        public ListViewItem.ListViewSubItem SubItem { get; internal set; }
    }
}
