/*
 * Shows GesIO items as rows of descriptor, decimal value and hex value in a dockable window tied
 * to one Board. With isOut set, both value cells are editable and each edit is pushed to the
 * device through board.Protocol; otherwise a timer repaints the rows. BoardInitialized adds the
 * list to the protocol's refresh list, and closing removes it. Save and Restore keep the list
 * view's column state in one file per form type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using PcProtLibrary;
using BrightIdeasSoftware;

namespace WMonNet
{
    public abstract partial class FormAnalog : DockContent, ISaveable
    {
        private IList<GesIO> ioList = null;
        internal IList<GesIO> IoList
        {
            get { return ioList; }
            set { ioList = value; objectListView1.SetObjects(ioList); }
        }

        private bool isOut;
        private Board board = null;
        internal Board Board
        {
            set
            {
                board = value;
                // Removing the handler before adding it leaves a single handler even when the same
                // board is assigned more than once.
                board.BoardInitialized -= OnBoardInitialized;
                board.BoardInitialized += OnBoardInitialized;
                // Output forms enter monitor mode at once if a protocol already exists, and
                // OnBoardInitialized repeats this after each initialization.
                if (isOut && board != null && board.Protocol != null)
                {
                    board.Protocol.SetDeviceInMonitor(board.DeviceId, true);
                }
            }
        }
        private void OnBoardInitialized(object sender, EventArgs e)
        {
            // With no list there is nothing to bind or poll, so only the monitor flag is handled.
            if (ioList != null)
            {
                objectListView1.SetObjects(ioList);
                board.Protocol.InsertIntoRefreshList(ioList);
            }
            if (isOut) board.Protocol.SetDeviceInMonitor(board.DeviceId, true);
        }

        public FormAnalog(string title, bool _isOut)
        {
            isOut = _isOut;
            InitializeComponent();
            this.Text = title;

            olvColumnValue.IsEditable = _isOut;
            olvColumnValueHex.IsEditable = _isOut;
            if (_isOut)
            {
                olvColumnValue.AspectPutter = new AspectPutterDelegate(
                  delegate (Object o, Object value)
                  {
                      (o as GesIO).value = (int)value;
                      // An edit in the decimal column sends the whole list to the device.
                      board.Protocol.Write(board.DeviceId, ioList);
                  }
                );
                // The hex column is formatted with {0,8:X}, so 255 shows as FF, right-aligned in
                // eight characters. An edit here sends only the edited item.
                olvColumnValueHex.AspectPutter = new AspectPutterDelegate(
                  delegate (Object o, Object value)
                  {
                      (o as GesIO).value = (int)value;
                      board.Protocol.Write(board.DeviceId, o as GesIO);
                  }
                );
            }

            // Only forms that are not outputs start the repaint timer.
            if (!isOut) timer1.Enabled = true;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            if (ioList != null) objectListView1.RefreshObjects(ioList);
        }

        private void FormAnalog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stops the protocol refreshing these items, and output forms also leave monitor mode.
            board.Protocol.RemoveFromRefreshList(ioList);
            if (isOut) board.Protocol.SetDeviceInMonitor(board.DeviceId, false);
        }

        public void Save(TBoard board)
        {
            // The file name comes from the runtime type, so FormAI writes FormAI.bin, resolved
            // through PathUtils.Configuration. The board parameter hides the board field.
            using (BinaryWriter writer = new BinaryWriter(File.Open(
            PathUtils.Configuration(Path.ChangeExtension(GetType().Name, @"bin"), board ) , FileMode.Create)))
            {
                writer.Write(objectListView1.SaveState());
            }
        }

        public void Restore(TBoard board)
        {
            try
            {
                // A missing or unreadable file is ignored, and the designer layout stays in place.
                using (BinaryReader reader = new BinaryReader(File.Open(PathUtils.Configuration(Path.ChangeExtension(GetType().Name, @"bin"), board), FileMode.Open, FileAccess.Read)))
                {
                    byte[] data = reader.ReadBytes( (int)reader.BaseStream.Length);
                    objectListView1.RestoreState(data);
                }
            }
            catch (Exception ) { }
        }
    }
}
