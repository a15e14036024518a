using System.Windows.Forms;
using PcProtLibrary;

namespace WMonNet
{
    /// <summary>
    /// The commands of a command script: each can be set and executed as in FormCommands, and Run
    /// script executes them all in the script's order, stopping at the first that fails.
    /// </summary>
    public class FormCommandsScript : FormCommands
    {
        public FormCommandsScript(DscCommandList commands, Board board)
            : base(commands, board, "Command script")
        {
            var buttonRun = new Button { Text = "Run script", Dock = DockStyle.Top };
            buttonRun.Click += async (s, e) =>
            {
                buttonRun.Enabled = false;
                for (int i = 0; i < commands.Count; i++)
                    if (!await Execute(i))
                        break;
                buttonRun.Enabled = true;
            };
            Controls.Add(buttonRun);
        }
    }
}
