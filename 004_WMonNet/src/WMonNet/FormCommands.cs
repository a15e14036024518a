using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using PcProtLibrary;
using WeifenLuo.WinFormsUI.Docking;

namespace WMonNet
{
    /// <summary>
    /// Lists board commands; the selected command's parameters are edited below it, and Execute
    /// runs it through the board's protocol and shows its answer in the list.
    /// </summary>
    public class FormCommands : DockContent
    {
        protected DscCommandList commands;
        protected Board board;
        protected Button buttonExecute = new Button { Text = "Execute", Dock = DockStyle.Top };
        private DataGridView gridCommands = NewGrid();
        private DataGridView gridParameters = NewGrid();

        public FormCommands(DscCommandList commands, Board board, string title)
        {
            this.commands = commands;
            this.board = board;
            Text = title;
            gridCommands.Columns.Add("Command", "Command");
            gridCommands.Columns.Add("Description", "Description");
            gridCommands.Columns.Add("Answer", "Answer");
            gridCommands.ReadOnly = true;
            gridCommands.Dock = DockStyle.Fill;
            gridParameters.Columns.Add("Parameter", "Parameter");
            gridParameters.Columns.Add("Value", "Value");
            gridParameters.Columns[0].ReadOnly = true;
            gridParameters.Dock = DockStyle.Bottom;

            gridCommands.SelectionChanged += (s, e) =>
            {
                gridParameters.Rows.Clear();
                if (Selected != null)
                    for (int j = 0; j < Selected.cmd.nPAr; j++)
                        gridParameters.Rows.Add(Selected.cmd.parDsc[j], Selected.cmd.parValue[j]);
            };
            foreach (var c in commands)
            {
                // A parameter with a default in the dictionary starts from it.
                for (int j = 0; j < c.cmd.nPAr; j++)
                    if (c.idxParValue[j] >= 0)
                        c.cmd.parValue[j] = c.parDefValue[j];
                gridCommands.Rows.Add(c.commandName ?? c.cmd.commandName, c.description ?? c.cmd.description, "");
            }
            gridParameters.CellValidating += (s, e) =>
            {
                int value;
                e.Cancel = e.ColumnIndex == 1 && !int.TryParse(Convert.ToString(e.FormattedValue), out value);
            };
            gridParameters.CellEndEdit += (s, e) =>
                Selected.cmd.parValue[e.RowIndex] = Convert.ToInt32(gridParameters[1, e.RowIndex].Value);
            buttonExecute.Click += async (s, e) =>
            {
                if (Selected != null)
                    await Execute(gridCommands.CurrentRow.Index);
            };

            Controls.Add(gridCommands);
            Controls.Add(gridParameters);
            Controls.Add(buttonExecute);
            ClientSize = new System.Drawing.Size(480, 360);
        }

        private static DataGridView NewGrid()
        {
            return new DataGridView { AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, MultiSelect = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
        }

        private DscCommand Selected
        {
            get { return gridCommands.CurrentRow == null ? null : commands[gridCommands.CurrentRow.Index]; }
        }

        /// <summary>
        /// Runs the command of the row off the window's thread, since the board is polled until it
        /// answers; returns false when the protocol failed.
        /// </summary>
        protected async Task<bool> Execute(int row)
        {
            GesCommand cmd = commands[row].cmd;
            buttonExecute.Enabled = false;
            gridCommands[2, row].Value = "...";
            int ret = await Task.Run(() => board.Protocol.ExecuteCommand(board.DeviceId, cmd));
            if (ret < 0)
                gridCommands[2, row].Value = "Error";
            else if (cmd.nParAnswer > 0)
                gridCommands[2, row].Value = String.Format("{0} ({1})", cmd.answer, String.Join(", ", cmd.parAnswer.Take(cmd.nParAnswer)));
            else
                gridCommands[2, row].Value = cmd.answer.ToString();
            buttonExecute.Enabled = true;
            return ret >= 0;
        }
    }
}
