using System.Windows.Forms;
using PcProtLibrary;

namespace WMonNet
{
    /// <summary>
    /// Shows the selected board profile and what the connected board reported in its Info; the IO
    /// counts are those of the board's IO lists (from Info, or from the dictionary over Modbus).
    /// </summary>
    public class FormInfo : Form
    {
        public FormInfo(Board board, string boardName)
        {
            Info info = board.info;
            var list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
            list.Columns.Add("", 140);
            list.Columns.Add("", 200);
            list.HeaderStyle = ColumnHeaderStyle.None;
            string connection = board.Protocol != null && board.Protocol.Opened
                ? board.Protocol.GetType().Name + " " + board.Protocol.ConnectionString : "Not connected";
            string[,] rows = {
                { "Board profile", boardName },
                { "Board", info.Board },
                { "Vendor", info.Vendor },
                { "Software version", string.Format("{0}.{1}", info.Version, info.vers_sw_revision) },
                { "Protocol version", string.Format("{0}.{1}", info.ver_prot_h, info.ver_prot_l) },
                { "Unit", board.DeviceId.ToString() },
                { "Digital inputs", board.DIList.Count.ToString() },
                { "Digital outputs", board.DOList.Count.ToString() },
                { "Analog inputs", board.AIList.Count.ToString() },
                { "Analog outputs", board.AOList.Count.ToString() },
                { "Connection", connection } };
            for (int i = 0; i < rows.GetLength(0); i++)
                list.Items.Add(new ListViewItem(new[] { rows[i, 0], rows[i, 1] }));
            var buttonOk = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            Controls.Add(list);
            Controls.Add(buttonOk);
            AcceptButton = buttonOk;
            CancelButton = buttonOk;
            ClientSize = new System.Drawing.Size(360, 250);
            StartPosition = FormStartPosition.CenterParent;
            Text = "Info";
        }
    }
}
