using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using PcProtLibrary;
using WMonNet.Controller;

// The tests call the windows' internal members.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("WMonNet.Tests")]

namespace WMonNet
{
    /// <summary>
    /// Progress window for the long board transfers: a board file read and a parameter restore.
    /// The transfer runs on the caller's thread while the window shows its progress.
    /// </summary>
    class FormProgressBar : Form
    {
        private ProgressBar progressBar = new ProgressBar { Dock = DockStyle.Fill };

        public FormProgressBar()
        {
            Controls.Add(progressBar);
            ClientSize = new System.Drawing.Size(360, 30);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
        }

        private void SetProgress(int percent)
        {
            progressBar.Value = Math.Max(0, Math.Min(100, percent));
            progressBar.Refresh();
        }

        /// <summary>
        /// Reads the board file, following the protocol's progress; null when nothing was read.
        /// </summary>
        public Stream ReadFile(IWin32Window owner, Board board, GesFile file)
        {
            EventHandler<ProgressChangedEventArgs> progress = (s, e) => SetProgress(e.ProgressPercentage);
            Text = "Reading " + file.Descriptor;
            Show(owner);
            Refresh();
            board.Protocol.ProgressChanged += progress;
            try
            {
                return board.Protocol.Read(board.DeviceId, file.FileName, file.Add, -1);
            }
            finally
            {
                board.Protocol.ProgressChanged -= progress;
                Close();
            }
        }

        /// <summary>
        /// Restores a parameter backup written by FormWMon's upload (parameter elements with id
        /// and the raw value): the plug-ins order the list first, then each parameter is written.
        /// </summary>
        public void DownloadParameter(IWin32Window owner, TBoard dscBoard, Board board, string fileName, ICollection<Plugin> plugins)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(fileName);
            List<GesVar> parameters = new List<GesVar>();
            foreach (XmlNode n in doc.SelectNodes("/parameters/parameter"))
            {
                GesVar p = board.parList.Search(Convert.ToInt32(n.Attributes["id"].Value));
                if (p == null)
                    continue;
                // A copy is written, so the board's own list keeps its value until it is read back.
                p = p.Clone() as GesVar;
                p.setValue(n.InnerText);
                parameters.Add(p);
            }

            if (plugins != null)
                foreach (var plugin in plugins)
                    if (plugin.Events != null)
                        plugin.Events.BeforeUpdateParameter(dscBoard, board, parameters);

            Text = "Writing parameters";
            Show(owner);
            Refresh();
            int failed = 0;
            for (int i = 0; i < parameters.Count; i++)
            {
                if (!board.Protocol.Write(board.DeviceId, parameters[i]))
                    failed++;
                SetProgress((i + 1) * 100 / parameters.Count);
            }
            Close();

            if (failed > 0)
                MessageBox.Show(owner, String.Format("{0} of {1} parameters were not written", failed, parameters.Count), "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
