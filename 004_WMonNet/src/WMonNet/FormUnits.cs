/*
 * A BackgroundWorker walks the ids from the first box to the last, reading each unit over the
 * shared IProtocol on its worker thread. Each answering unit's row travels as the progress
 * report's user state and is added to the list on the UI thread. Closing during a scan is put off:
 * it sets closeWhenDone and cancels the worker, and RunWorkerCompleted closes the form once the
 * loop has ended.
 */
using System.ComponentModel;
using System.Windows.Forms;
using PcProtLibrary;

namespace WMonNet
{
    /// <summary>
    /// Scans a range of unit ids over the open connection and lists the units that answer, with
    /// their board, version and the plug-in's model and version variables when it has them.
    /// </summary>
    public class FormUnits : Form
    {
        private IProtocol protocol;
        private GesVar model, version;
        private NumericUpDown numericFirst = new NumericUpDown { Minimum = 1, Maximum = 247, Value = 1, Left = 50, Top = 10, Width = 60 };
        private NumericUpDown numericLast = new NumericUpDown { Minimum = 1, Maximum = 247, Value = 247, Left = 150, Top = 10, Width = 60 };
        private Button buttonScan = new Button { Text = "Scan", Left = 230, Top = 8 };
        private ProgressBar progressBar = new ProgressBar { Left = 320, Top = 10, Width = 150, Height = 20 };
        private ListView listView = new ListView { Left = 10, Top = 40, Width = 460, Height = 210, View = View.Details, FullRowSelect = true };
        private BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
        private bool closeWhenDone;

        public FormUnits(IProtocol protocol, GesVar model, GesVar version)
        {
            this.protocol = protocol;
            this.model = model;
            this.version = version;
            foreach (var column in new[] { "Unit", "Board", "Version", "Model", "Model version" })
                listView.Columns.Add(column, 90);
            listView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            Controls.AddRange(new Control[] {
                new Label { Text = "From", Left = 10, Top = 13, Width = 40 }, numericFirst,
                new Label { Text = "to", Left = 120, Top = 13, Width = 30 }, numericLast,
                buttonScan, progressBar, listView });
            ClientSize = new System.Drawing.Size(480, 260);
            StartPosition = FormStartPosition.CenterParent;
            Text = "Find units";

            buttonScan.Click += (s, e) =>
            {
                // While a scan runs, the same button acts as Stop: it only requests cancellation,
                // and its text returns to Scan in RunWorkerCompleted.
                if (worker.IsBusy)
                {
                    worker.CancelAsync();
                    return;
                }
                listView.Items.Clear();
                buttonScan.Text = "Stop";
                // If First is above Last, the loop in DoWork runs no step: the list stays empty
                // and completion only resets the button.
                worker.RunWorkerAsync(new[] { (int)numericFirst.Value, (int)numericLast.Value });
            };
            worker.DoWork += (s, e) =>
            {
                int[] range = (int[])e.Argument;
                // Cancellation is checked before each id, so Stop waits for the read in progress.
                // Percent example for 1 to 247: id 1 gives 100/247 = 0, id 124 gives 12400/247 =
                // 50, id 247 gives 100; ids with no answer still report, with a null row.
                for (int id = range[0]; id <= range[1] && !worker.CancellationPending; id++)
                    worker.ReportProgress((id - range[0] + 1) * 100 / (range[1] - range[0] + 1), ReadUnit(id));
            };
            worker.ProgressChanged += (s, e) =>
            {
                progressBar.Value = e.ProgressPercentage;
                if (e.UserState != null)
                    listView.Items.Add((ListViewItem)e.UserState);
            };
            worker.RunWorkerCompleted += (s, e) =>
            {
                buttonScan.Text = "Scan";
                if (closeWhenDone)
                    Close();
            };
        }

        /// <summary>
        /// The row of the unit id, or null when no unit answers there.
        /// </summary>
        internal ListViewItem ReadUnit(int id)
        {
            Info info;
            if (!protocol.Read(id, out info))
                return null;
            // Model and version are read only after the unit answered with its Info; a missing or
            // failing variable leaves an empty cell.
            return new ListViewItem(new[] { id.ToString(), info.Board, info.Version, ReadVar(id, model), ReadVar(id, version) });
        }

        private string ReadVar(int id, GesVar var)
        {
            if (var == null)
                return string.Empty;
            // The same GesVar objects serve every id, so strValue goes into the row right after
            // this id's read.
            return protocol.Read(id, var) ? var.strValue : string.Empty;
        }

        /// <summary>
        /// A running scan is stopped first, since the caller uses the connection again after the
        /// window closes.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (worker.IsBusy)
            {
                // Cancelling the close keeps the form open while the worker finishes its current
                // read; RunWorkerCompleted then calls Close again, and with the worker idle this
                // override lets it through.
                closeWhenDone = true;
                worker.CancelAsync();
                e.Cancel = true;
            }
            base.OnFormClosing(e);
        }
    }
}
