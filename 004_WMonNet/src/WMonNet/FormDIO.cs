/*
 * Shows GesIO items as rows of id, descriptor and an image-only value cell in a dockable window
 * tied to one Board. Any nonzero value counts as on. With isOut set, editing the cell writes 1 or
 * 0 to that one item on the device. A timer repaints the rows for inputs and outputs alike.
 * BoardInitialized registers the list with the protocol's refresh list, and closing the form
 * removes it.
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
    public abstract partial class FormDIO : DockContent, ISaveable
    {
        private IList<GesIO> ioList = null;
        internal IList<GesIO> IoList {
            get { return ioList; }
            set { ioList = value; objectListView1.SetObjects(ioList); }
        }

        private bool isOut;
        private Board board = null;
        internal Board Board {
            set
            {
                board = value;
                // Unsubscribing first keeps one handler if the board is assigned again. Monitor
                // mode is set only when BoardInitialized fires.
                board.BoardInitialized -= OnBoardInitialized;
                board.BoardInitialized += OnBoardInitialized;
            }
        }
        private void OnBoardInitialized(object sender, EventArgs e)
        {
            objectListView1.SetObjects(ioList);
            board.Protocol.InsertIntoRefreshList(ioList);
            if(isOut) board.Protocol.SetDeviceInMonitor(board.DeviceId, true); 
        }

        public FormDIO(string title, bool _isOut)
        {
            isOut = _isOut;
            InitializeComponent();
            this.Text = title;

            olvColumnValue.IsEditable = _isOut;
            // Any nonzero value maps to true, so 5 reads as true and 0 as false.
            olvColumnValue.AspectGetter = new AspectGetterDelegate(
              delegate (Object o) { return (o as GesIO).value == 0 ? false : true; }
            );
            // The cell shows no text, so only its image shows the state.
            olvColumnValue.AspectToStringConverter = new AspectToStringConverterDelegate(
              delegate (Object o) { return string.Empty; }
            );
            if ( _isOut)
            {
                // Turns the edited bool back into 1 or 0 and writes only that item.
                olvColumnValue.AspectPutter = new AspectPutterDelegate(
                  delegate (Object o, Object value)
                  {
                      (o as GesIO).value = (bool)value ? 1 : 0;
                      board.Protocol.Write(board.DeviceId, o as GesIO);
                  }
                );
            }

            // Index 0 or 1 picks the Led0 or Led1 image from imageList1.
            olvColumnValue.ImageGetter = new ImageGetterDelegate(
              delegate (object model) { return ((GesIO)model).value == 0 ? 0 : 1; }
            );

            // Unlike FormAnalog, the timer runs for output forms as well.
            timer1.Enabled = true;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            if (ioList != null) objectListView1.RefreshObjects(ioList);
        }

        private void FormDIO_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stops refreshing these items, and output forms also leave monitor mode.
            board.Protocol.RemoveFromRefreshList(ioList);
            if (isOut) board.Protocol.SetDeviceInMonitor(board.DeviceId, false);
        }

        public void Save(TBoard board)
        {
            // Writes one file per runtime type, for example FormDO.bin, resolved through
            // PathUtils.Configuration for the board.
            using (BinaryWriter writer = new BinaryWriter(File.Open(PathUtils.Configuration(Path.ChangeExtension(GetType().Name, @"bin"), board), FileMode.Create)))
            {
                writer.Write(objectListView1.SaveState());
            }
        }

        public void Restore(TBoard board)
        {
            // Any failure to open or read the file leaves the current layout unchanged.
            try
            {
                using (BinaryReader reader = new BinaryReader(File.Open(PathUtils.Configuration(Path.ChangeExtension(GetType().Name, @"bin"), board), FileMode.Open, FileAccess.Read)))
                {
                    byte[] data = reader.ReadBytes((int)reader.BaseStream.Length);
                    objectListView1.RestoreState(data);
                }
            }
            catch (Exception ) { }
        }
    }
}
