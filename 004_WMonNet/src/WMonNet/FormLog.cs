using System;
using System.Threading;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace WMonNet
{
    /// <summary>
    /// Docked log window: script logs and errors, board text and formatted binary files.
    /// </summary>
    public class FormLog : DockContent
    {
        private TextBox textBox;
        private SynchronizationContext context;

        public FormLog()
        {
            textBox = new TextBox();
            textBox.Multiline = true;
            textBox.ReadOnly = true;
            textBox.ScrollBars = ScrollBars.Both;
            textBox.WordWrap = false;
            textBox.Dock = DockStyle.Fill;
            Controls.Add(textBox);
            Text = "Log";
            HideOnClose = true;
            // The window's thread, taken here since the window may get its handle only later.
            context = SynchronizationContext.Current;
        }

        /// <summary>
        /// Callable from any thread: the line is queued to the window's thread.
        /// </summary>
        public void AddLine(string line)
        {
            context.Post(l => textBox.AppendText(((string)l).Replace("\r\n", "\n").Replace("\n", Environment.NewLine) + Environment.NewLine), line);
        }
    }
}
