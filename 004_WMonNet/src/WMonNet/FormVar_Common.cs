/*
 * A dockable window that shows GesVar rows, each wrapped in Controller.GesVarWrapper, in a virtual
 * FastObjectListView. It redraws the visible rows every 500 ms and lets the user edit writable
 * values or pick a row colour. The variables are added to board.Protocol's refresh list from three
 * places: the VarList setter, the Shown handler and BoardInitialized. FormClosing removes them
 * when removeOnExit is set. An edit is applied to a clone, shown to plugins and written through
 * the protocol, and the displayed variable changes only if the write succeeds. The list view state
 * is saved to and restored from a .bin file for each board and each concrete form type.
 */
using BrightIdeasSoftware;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PcProtLibrary;

namespace WMonNet
{

    /// <summary>
    /// Carries the variable whose row colour was just changed to ColorChanged subscribers.
    /// </summary>
    internal class ColorChangedEventArgs : EventArgs
    {
        internal GesVar Variable { get; set; }
        internal ColorChangedEventArgs(GesVar var)
        {
            Variable = var;

        }
    }

    abstract class FormVarParameter : WeifenLuo.WinFormsUI.Docking.DockContent, ISaveable
    {
        /// <summary>
        /// The rows on display, set through VarList and null until then; the timer and Restore skip
        /// their list work while it is null.
        /// </summary>
        IEnumerable<Controller.GesVarWrapper> infoList;
        /// <summary>
        /// updateShowInfo turns on the periodic redraw in timer1_Tick; removeOnExit makes
        /// FormClosing take the variables off the protocol refresh list.
        /// </summary>
        bool updateShowInfo, removeOnExit;
        private Board board;
        /// <summary>
        /// Read by the name column for translation and dereferenced by RaiseBeforeWriteParameter,
        /// so it must be assigned before any value is edited.
        /// </summary>
        internal TBoard dscBoard;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer timer1;
        private FastObjectListView objectListView1;
        private OLVColumn olvColumnAdd;
        private OLVColumn olvColumnName;
        private OLVColumn olvColumnValue;
        private OLVColumn olvColumnUM;
        private OLVColumn olvColumnHexValue;
        private System.Windows.Forms.ColorDialog colorDialog1;
        internal event EventHandler<ColorChangedEventArgs> ColorChanged;

        internal IEnumerable<Controller.GesVarWrapper> VarList
        {
            set
            {
                infoList = value;

                // Groups are shown only when there are at least two distinct Group values; three
                // variables all in one group give a count of 1, so grouping stays off.
                objectListView1.ShowGroups = infoList.GroupBy(i => ((GesVar)i).Group).Count() > 1;
                objectListView1.SetObjects(infoList);

                // When the board or its protocol is not there yet, registration is left to
                // OnBoardInitialized and the Shown handler.
                if (board != null && board.Protocol != null) 
                {
                    board.Protocol.InsertIntoRefreshList(Controller.GesVarUtility.Vars(infoList));
                }
            }
        }

        internal Board Board
        {
            set
            {
                board = value;
                // Removing the handler first keeps a repeated assignment of the same board from
                // subscribing twice.
                board.BoardInitialized -= OnBoardInitialized;
                board.BoardInitialized  += OnBoardInitialized;
            }
        }

        /// <summary>
        /// Registers the current variables again each time the board reports initialization, so its
        /// protocol refreshes them.
        /// </summary>
        private void OnBoardInitialized(object sender, EventArgs e)
        {
            
            board.Protocol.InsertIntoRefreshList(Controller.GesVarUtility.Vars(infoList));
        }

        public FormVarParameter(string title, bool updateShow = false, bool remove= false)
        {
            updateShowInfo = updateShow;
            removeOnExit = remove;
            InitializeComponent();

            this.Text = title;
            
            // Each row object is cast from GesVarWrapper to GesVar; idVar fills the first column,
            // which is also the column used to pick a colour.
            olvColumnAdd.AspectGetter = delegate(object o) { return ((GesVar)(WMonNet.Controller.GesVarWrapper)o).idVar; };
            olvColumnAdd.GroupKeyGetter = delegate(object row) { return ((GesVar)(row as WMonNet.Controller.GesVarWrapper)).Group; };
            
            olvColumnName.AspectGetter = delegate(object o) { return Gettext.MachineStrings.T(dscBoard, ((GesVar)(WMonNet.Controller.GesVarWrapper)o).Descriptor); };
            // While the protocol is missing or closed this returns the int 0. Otherwise, with
            // multiplier 1, it returns the raw value or fvalue, or a string built from Format;
            // with any other multiplier it returns PrintableValue.
            olvColumnValue.AspectGetter = delegate(object o)
            {
                if (board.Protocol == null || !board.Protocol.Opened) { return 0; }
                WMonNet.Controller.GesVarWrapper twrap = o as WMonNet.Controller.GesVarWrapper;
                GesVar data = (GesVar)twrap;
                if (String.IsNullOrEmpty(data.Format))
                {
                    if (data.Multiplier == 1)
                    {
                        if (data.isFloat()) return data.fvalue;
                        return data.value;
                    }
                    else
                    {
                        return data.PrintableValue;
                    }
                }
                else
                {
                    if (data.Multiplier == 1)
                    {
                        string fmt;
                        // Format is turned into a composite format string: ":0.00" gives
                        // "{0:0.00}", ",8" and "8" both give "{0,8}", and "X4" gives "{0:X4}".
                        if (data.Format.StartsWith(":") || data.Format.StartsWith(","))
                            fmt = String.Format("{{0{0}}}", data.Format);
                        else if (Char.IsDigit(data.Format[0]))
                            fmt = String.Format("{{0,{0}}}", data.Format);
                        else
                            fmt = String.Format("{{0:{0}}}", data.Format);
                        // Float variables are formatted from PrintableValue and the others from
                        // the raw value.
                        if (data.isFloat())
                            return String.Format(fmt, data.PrintableValue);
                        else
                            return String.Format(fmt, data.value);
                    }
                    else
                    {
                        return data.PrintableValue;
                    }
                }

            };

            // Turns the boxed aspect into text for string, double, float, long and int; any other
            // type shows as an empty cell.
            olvColumnValue.AspectToStringConverter = delegate(object o)
            {
                if (o is string)
                {
                    return (string)o;
                }
                if (o is double)
                {
                    return String.Format("{0}", (double)o);
                }
                if (o is float)
                {
                    return String.Format("{0}", (float)o);
                }
                if (o is Int64)
                {
                    return String.Format("{0}", (Int64)o);
                }
                if (o is int)
                {
                    return String.Format("{0}", (int)o);
                }
                return String.Empty;
            };
            // Runs when an edit is committed, and read-only variables are ignored. The new value
            // goes into a clone, and only double, long or int input changes it; the clone is
            // passed to plugins and written even if unchanged. The row's own variable is updated
            // only when Protocol.Write returns true, so after a failed write the old value stays
            // on screen.
            olvColumnValue.AspectPutter = delegate(object o, object v)
            {
                GesVar data = (GesVar)(o as WMonNet.Controller.GesVarWrapper);
                if (data.IsWritable)
                {
                    data = data.Clone() as GesVar;
                    if (v is double)
                    {
                        data.setPrintableValue((double)v);
                    }

                    if (v is long)
                    {
                        data.setPrintableValue((double)(long)v);
                    }

                    if (v is int)
                    {
                        data.setPrintableValue((double)(int)v);
                    }
                    RaiseBeforeWriteParameter(data);
                    if (board.Protocol.Write(board.DeviceId, data))
                    {
                        // After a successful write the same conversion is repeated on the
                        // displayed variable, so the list shows the written value.
                        data = (GesVar)(o as WMonNet.Controller.GesVarWrapper);
                        if (v is double)
                        {
                            data.setPrintableValue((double)v);
                        }

                        if (v is long)
                        {
                            data.setPrintableValue((double)(long)v);
                        }

                        if (v is int)
                        {
                            data.setPrintableValue((double)(int)v);
                        }
                    }                   
                }

            };

            // Feeds the hidden hex column, which is not in Columns and starts invisible.
            olvColumnHexValue.AspectGetter = delegate(object o)
            {

                return ((GesVar)(WMonNet.Controller.GesVarWrapper)o).value;

            };

            olvColumnHexValue.AspectToStringConverter = delegate(object o)
            {
                // Formats as at least four uppercase hex digits, so 255 becomes "00FF".
                return String.Format("{0:X4}", (Int64)o);

            };

            olvColumnUM.AspectGetter = delegate(object o)
            {
                return ((GesVar)(WMonNet.Controller.GesVarWrapper)o).MeasureUnit;

            };



        }

        /// <summary>
        /// Calls BeforeWriteParameter on each plugin that has Events, in plugin order, passing the
        /// description, the live board and the parameter. Nothing is called when Plugins is null.
        /// </summary>
        internal void RaiseBeforeWriteParameter(GesVar parameter)
        {
            if (dscBoard.Plugins != null)
            {
                foreach (var p in dscBoard.Plugins)
                {
                    if (p.Events != null)
                    {
                        p.Events.BeforeWriteParameter(dscBoard, this.board, parameter);
                    }
                }
            }

        }

        /// <summary>
        /// Builds four cell strings from a variable. Non-numeric variables fill only the name and
        /// the string value and leave the last two entries null; a numeric variable in error shows
        /// "err".
        /// </summary>
        private void FillRowFromVar(GesVar info, out String[] columns)
        {
            columns = new String[4];

            columns[0] = info.Descriptor;
            if (info.isNumber())
            {
                columns[1] = info.inError ? "err" : info.getValue();
                columns[2] = info.MeasureUnit;
                columns[3] = info.getValueHex();                
            }
            else
            {
                columns[1] = info.getString();
            }
        }



        /// <summary>
        /// Runs every 500 ms and redraws only the visible rows. With top row 10, 20 rows per page
        /// and 100 items, lastIndex is 19, so rows 10 to 29 are redrawn. An empty list gives -1 and
        /// falls back to RefreshObjects on the whole list.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (updateShowInfo && infoList != null && this.Visible == true)
            {
                int topIndex = objectListView1.TopItemIndex;
                int lastIndex = Math.Min(objectListView1.RowsPerPage, objectListView1.Items.Count) - 1;
                if (topIndex >= 0 && lastIndex >= 0)
                    objectListView1.RedrawItems(topIndex, topIndex + lastIndex, true);
                else
                    objectListView1.RefreshObjects(infoList);
            }

        }

        /// <summary>
        /// Taking the variables off the refresh list stops the protocol from polling them for this
        /// window.
        /// </summary>
        private void FormParameter_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (removeOnExit)
            {
                board.Protocol.RemoveFromRefreshList(Controller.GesVarUtility.Vars(infoList));
            }

        }

        /// <summary>
        /// Read-only values are shaded light grey.
        /// </summary>
        private void objectListView1_FormatCell(object sender, FormatCellEventArgs e)
        {
            var twrap = e.Model as Controller.GesVarWrapper;
            GesVar data = (GesVar)twrap;
            if (e.Column == olvColumnValue && data != null && !data.IsWritable)
            {
                e.SubItem.BackColor = Color.LightGray;
            }

            // The colour column takes the wrapper's colour, and the text turns white when the
            // colour's brightness is below 0.5, because black has brightness 0 and white has 1; at
            // 0.3 the test is 0.3 < 0.7.
            if (e.Column == olvColumnAdd && twrap != null)
            {
                if (twrap.Color != null)
                {
                    e.SubItem.BackColor = twrap.Color.Value;
                    //calcolo il colore complementare per scrivere sopra con esso
                    if (twrap.Color.Value.GetBrightness() - Color.Black.GetBrightness() < Color.White.GetBrightness() - twrap.Color.Value.GetBrightness())
                        e.SubItem.ForeColor = Color.White;
                }
            }
        }

        /// <summary>
        /// Writes the list view's saved state to a file named after the concrete type, for example
        /// "FormVar.bin", in the board's configuration path. FileMode.Create overwrites the old
        /// file, and FormVar and FormParameter keep separate files.
        /// </summary>
        public void Save(TBoard board)
        {
            using (var sw = new BinaryWriter(new FileStream(PathUtils.Configuration(Path.ChangeExtension(this.GetType().Name, "bin"), board), FileMode.Create)))
            {
                sw.Write(this.objectListView1.SaveState());
            }

        }

        /// <summary>
        /// Any failure, such as a missing file or unreadable state, is swallowed and the current
        /// layout is kept. The finally block recomputes grouping and rebuilds the list whether or
        /// not the restore worked.
        /// </summary>
        public void Restore(TBoard board)
        {
            try
            {
                using (var br = new BinaryReader(new FileStream(PathUtils.Configuration(Path.ChangeExtension(this.GetType().Name, "bin"),board), FileMode.Open, FileAccess.Read)))
                {
                    var data = br.ReadBytes((int)br.BaseStream.Length);
                    this.objectListView1.RestoreState(data);
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                if (infoList != null)
                { 
                    objectListView1.ShowGroups = infoList.GroupBy(i => ((GesVar)i).Group).Count() > 1;
                    this.objectListView1.BuildList(false);
                }

            }

        }

        /// <summary>
        /// Registers the variables when the window is first shown, which covers a VarList that was
        /// set before the board.
        /// </summary>
        private void FormVarParameter_Shown(object sender, EventArgs e)
        {
            if (board != null && board.Protocol != null)
            {
                board.Protocol.InsertIntoRefreshList(Controller.GesVarUtility.Vars(infoList));
            }
        }

        /// <summary>
        /// The colour column never opens a cell editor; a double-click there opens a ColorDialog,
        /// and choosing a colour raises ColorChanged.
        /// </summary>
        private void objectListView1_CellEditStarting(object sender, CellEditEventArgs e)
        {
            if (e.Column == olvColumnAdd)
            {
                e.Cancel = true;
                var twrap = e.RowObject as Controller.GesVarWrapper;
                GesVar data = (GesVar)twrap;
                if (twrap != null)
                {
                    using (ColorDialog dlg = new ColorDialog())
                    {
                        if (dlg.ShowDialog(this) == DialogResult.OK)
                        {
                            twrap.Color = dlg.Color;
                            if (ColorChanged != null)
                            {
                                ColorChanged(this, new ColorChangedEventArgs(data));
                            }
                        }
                    }
                }
            }
            else
            {
                // Editing is refused while the protocol is missing or closed or the value is read-only.
                if (board.Protocol == null || !board.Protocol.Opened)
                {
                    e.Cancel = true;
                    return;
                }
                GesVar data = (GesVar)(e.RowObject as Controller.GesVarWrapper);
                if (data == null || !data.IsWritable)
                {
                    e.Cancel = true;
                    return;
                }

                // The editor is made at least 60 pixels wide, matching the value column's
                // MinimumWidth.
                e.Control.SetBounds(e.CellBounds.X, e.CellBounds.Y, Math.Max(60, e.CellBounds.Width), e.CellBounds.Height);

                NumericUpDown ctrl = e.Control as NumericUpDown;
                if (ctrl != null)
                {
                    int count = 0;
                    // Counts how many times the multiplier is multiplied by 10 before it reaches
                    // 1: a multiplier of 0.01 gives 2 decimal places, and 1 or more gives 0.
                    for (double vv = data.Multiplier; vv < 1; vv *= 10) count++;
                    ctrl.DecimalPlaces = count;

                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The timer is created in components, so Dispose stops it with the form. The hex column is
        /// in AllColumns only and starts hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(WMonNet.FormVarParameter));
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.objectListView1 = new BrightIdeasSoftware.FastObjectListView();
            this.olvColumnAdd = new BrightIdeasSoftware.OLVColumn();
            this.olvColumnName = new BrightIdeasSoftware.OLVColumn();
            this.olvColumnValue = new BrightIdeasSoftware.OLVColumn();
            this.olvColumnUM = new BrightIdeasSoftware.OLVColumn();
            this.olvColumnHexValue = new BrightIdeasSoftware.OLVColumn();
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            ((System.ComponentModel.ISupportInitialize)(this.objectListView1)).BeginInit();
            this.SuspendLayout();

            this.timer1.Enabled = true;
            this.timer1.Interval = 500;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);

            this.objectListView1.AllColumns.Add(this.olvColumnAdd);
            this.objectListView1.AllColumns.Add(this.olvColumnName);
            this.objectListView1.AllColumns.Add(this.olvColumnValue);
            this.objectListView1.AllColumns.Add(this.olvColumnUM);
            this.objectListView1.AllColumns.Add(this.olvColumnHexValue);
            this.objectListView1.CellEditActivation = BrightIdeasSoftware.ObjectListView.CellEditActivateMode.DoubleClick;
            this.objectListView1.CellEditTabChangesRows = true;
            this.objectListView1.CellEditUseWholeCell = false;
            this.objectListView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.olvColumnAdd,
            this.olvColumnName,
            this.olvColumnValue,
            this.olvColumnUM});
            this.objectListView1.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.objectListView1, "objectListView1");
            this.objectListView1.GridLines = true;
            this.objectListView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.objectListView1.HideSelection = false;
            this.objectListView1.MultiSelect = false;
            this.objectListView1.Name = "objectListView1";
            this.objectListView1.ShowGroups = false;
            this.objectListView1.UseCellFormatEvents = true;
            this.objectListView1.UseCompatibleStateImageBehavior = false;
            this.objectListView1.View = System.Windows.Forms.View.Details;
            this.objectListView1.VirtualMode = true;
            this.objectListView1.CellEditStarting += new BrightIdeasSoftware.CellEditEventHandler(this.objectListView1_CellEditStarting);
            this.objectListView1.FormatCell += new System.EventHandler<BrightIdeasSoftware.FormatCellEventArgs>(this.objectListView1_FormatCell);

            resources.ApplyResources(this.olvColumnAdd, "olvColumnAdd");

            this.olvColumnName.IsEditable = false;
            resources.ApplyResources(this.olvColumnName, "olvColumnName");

            this.olvColumnValue.CellEditUseWholeCell = true;
            this.olvColumnValue.FillsFreeSpace = true;
            this.olvColumnValue.MinimumWidth = 60;
            resources.ApplyResources(this.olvColumnValue, "olvColumnValue");

            this.olvColumnUM.IsEditable = false;
            resources.ApplyResources(this.olvColumnUM, "olvColumnUM");

            resources.ApplyResources(this.olvColumnHexValue, "olvColumnHexValue");
            this.olvColumnHexValue.IsEditable = false;
            this.olvColumnHexValue.IsVisible = false;

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.objectListView1);
            this.HideOnClose = true;
            this.Name = "FormVarParameter";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormParameter_FormClosing);
            this.Shown += new System.EventHandler(this.FormVarParameter_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.objectListView1)).EndInit();
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// Variables window, which differs from FormParameter only in its icon.
    /// </summary>
    class FormVar : FormVarParameter
    {
        public FormVar(string title, bool updateShow = false, bool remove = false)
            : base(title, updateShow, remove)
        {
            this.Icon = Properties.Resources.variables1;
        }
    }

    /// <summary>
    /// Parameters window, which differs from FormVar only in its icon.
    /// </summary>
    class FormParameter : FormVarParameter
    {
        public FormParameter(string title, bool updateShow = false, bool remove = false)
            : base(title, updateShow, remove)
        {
            this.Icon = Properties.Resources.parameters1;
        }
    }
}
