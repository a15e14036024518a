/*
 * Edits the caller's TcpIpInfo in place: the constructor copies its address and port into the
 * boxes, and the OK handler writes them back before the dialog closes with DialogResult.OK.
 */
namespace WMonNet
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Asks the IP address and port of a board reached over TCP. OK stores them in the
    /// TcpIpInfo given and marks it valid; Cancel leaves it as it was.
    /// </summary>
    public class FormTcpIp : Form
    {
        private TcpIpInfo info;

        private TextBox textBoxIp;
        private NumericUpDown numericPort;
        private Button buttonOK;
        private Button buttonCancel;

        public FormTcpIp(ref TcpIpInfo tcp)
        {
            // TcpIpInfo is a class, so info is the caller's own object and the OK handler's writes
            // reach it.
            info = tcp;
            this.InitializeComponent();
            textBoxIp.Text = info.ip;
            numericPort.Value = info.port;
        }

        private void InitializeComponent()
        {
            Label labelIp = new Label() { Text = "IP address", Location = new System.Drawing.Point(12, 15), AutoSize = true };
            Label labelPort = new Label() { Text = "Port", Location = new System.Drawing.Point(12, 45), AutoSize = true };
            this.textBoxIp = new TextBox() { Location = new System.Drawing.Point(90, 12), Width = 140 };
            this.numericPort = new NumericUpDown() { Location = new System.Drawing.Point(90, 42), Width = 80, Maximum = UInt16.MaxValue };
            this.buttonOK = new Button() { Text = "OK", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(74, 80) };
            this.buttonCancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(155, 80) };
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(244, 115);
            this.Controls.AddRange(new Control[] { labelIp, labelPort, this.textBoxIp, this.numericPort, this.buttonOK, this.buttonCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "TCP/IP";
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            info.ip = textBoxIp.Text.Trim();
            info.port = (UInt16)numericPort.Value;
            info.isValid = true;
        }
    }
}
