// Stand-in for the ObjectListView library (BrightIdeasSoftware): a ListView in Details view whose
// rows are built from model objects through the OLVColumns, with groups, cell formatting, cell
// editing and saving of the column layout. Rows are always real ListViewItems (groups need
// them), so VirtualMode is only kept as a setting.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    public class ObjectListView : ListView, ISupportInitialize
    {
        /// <summary>
        /// There is no F2Only mode, and the F2 key never starts an edit here, whereas in
        /// ObjectListView F2 opens the editor in every mode but None.
        /// </summary>
        public enum CellEditActivateMode { None, SingleClick, DoubleClick }

        private List<object> objects = new List<object>();
        private readonly Dictionary<object, ListViewItem> itemOf = new Dictionary<object, ListViewItem>();
        private Control editor;
        private ListViewItem editItem;
        private OLVColumn editColumn;
        private object editValue;

        public ObjectListView()
        {
            View = View.Details;
            FullRowSelect = true;
            OwnerDraw = true;
        }

        public List<OLVColumn> AllColumns { get; } = new List<OLVColumn>();
        public CellEditActivateMode CellEditActivation { get; set; }
        public bool CellEditUseWholeCell { get; set; }
        public bool CellEditTabChangesRows { get; set; }
        public bool UseCellFormatEvents { get; set; }
        public new bool VirtualMode { get; set; }

        public event CellEditEventHandler CellEditStarting;
        public event EventHandler<FormatCellEventArgs> FormatCell;

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }

        public int TopItemIndex
        {
            get { return TopItem == null ? -1 : TopItem.Index; }
        }

        public int RowsPerPage
        {
            get { return Items.Count == 0 ? 0 : Math.Max(1, ClientSize.Height / Math.Max(1, GetItemRect(0).Height)); }
        }

        public void SetObjects(IEnumerable collection)
        {
            objects = collection == null ? new List<object>() : collection.Cast<object>().ToList();
            BuildList(true);
        }

        /// <summary>Rebuilds every row, and the groups when ShowGroups is on (keyed by the first
        /// column with a GroupKeyGetter, else by the first column's value).</summary>
        public void BuildList(bool shouldPreserveState)
        {
            // shouldPreserveState is not read: clearing the items drops the selection and scroll
            // position, which ObjectListView keeps when it is true.
            BeginUpdate();
            Items.Clear();
            Groups.Clear();
            itemOf.Clear();
            OLVColumn groupColumn = null;
            // ObjectListView groups by the column the list was last sorted on, or by
            // AlwaysGroupByColumn; the choice here ignores sorting.
            if (ShowGroups && Columns.Count > 0)
                groupColumn = Columns.OfType<OLVColumn>().FirstOrDefault(c => c.GroupKeyGetter != null) ?? Columns[0] as OLVColumn;
            var groups = new Dictionary<string, ListViewGroup>();
            var items = new List<ListViewItem>();
            foreach (object o in objects)
            {
                var item = new ListViewItem { Tag = o, UseItemStyleForSubItems = false };
                for (int i = 1; i < Columns.Count; i++) item.SubItems.Add(String.Empty);
                FillItem(item);
                if (groupColumn != null)
                {
                    string key = Convert.ToString(groupColumn.GroupKeyGetter != null ? groupColumn.GroupKeyGetter(o) : groupColumn.GetValue(o));
                    ListViewGroup group;
                    if (!groups.TryGetValue(key, out group))
                    {
                        group = new ListViewGroup(key, key);
                        Groups.Add(group);
                        groups[key] = group;
                    }
                    item.Group = group;
                }
                itemOf[o] = item;
                items.Add(item);
            }
            Items.AddRange(items.ToArray());
            EndUpdate();
            ResizeFreeSpaceColumns();
        }

        /// <summary>Reads the cells of the given objects' rows again.</summary>
        public void RefreshObjects(IEnumerable modelObjects)
        {
            ListViewItem item;
            foreach (object o in modelObjects)
                if (itemOf.TryGetValue(o, out item)) FillItem(item);
        }

        /// <summary>Reads the rows again before repainting them.</summary>
        public new void RedrawItems(int startIndex, int endIndex, bool invalidateOnly)
        {
            endIndex = Math.Min(endIndex, Items.Count - 1);
            for (int i = startIndex; i <= endIndex; i++) FillItem(Items[i]);
            if (startIndex <= endIndex) base.RedrawItems(startIndex, endIndex, invalidateOnly);
        }

        private void FillItem(ListViewItem item)
        {
            for (int i = 0; i < Columns.Count; i++)
            {
                OLVColumn column = Columns[i] as OLVColumn;
                ListViewItem.ListViewSubItem sub = item.SubItems[i];
                string text = column == null ? String.Empty : column.ValueToString(column.GetValue(item.Tag));
                if (sub.Text != text) sub.Text = text;
                sub.BackColor = BackColor;
                sub.ForeColor = ForeColor;
                if (UseCellFormatEvents && FormatCell != null && column != null)
                    FormatCell(this, new FormatCellEventArgs { Model = item.Tag, Column = column, Item = item, SubItem = sub });
            }
        }

        /// <summary>Column display order and widths, as bytes for RestoreState.</summary>
        public byte[] SaveState()
        {
            // The bytes hold only the column count, display order and widths; ObjectListView's
            // state also keeps the sort column and order, the view, grouping and column
            // visibility, in another format.
            using (var ms = new MemoryStream())
            using (var writer = new BinaryWriter(ms))
            {
                writer.Write(Columns.Count);
                foreach (ColumnHeader c in Columns)
                {
                    writer.Write(c.DisplayIndex);
                    writer.Write(c.Width);
                }
                writer.Flush();
                return ms.ToArray();
            }
        }

        /// <summary>Applies a SaveState layout; false when it was saved for another set of columns.</summary>
        public bool RestoreState(byte[] state)
        {
            using (var reader = new BinaryReader(new MemoryStream(state)))
            {
                if (reader.ReadInt32() != Columns.Count) return false;
                var order = new int[Columns.Count];
                for (int i = 0; i < Columns.Count; i++)
                {
                    order[i] = reader.ReadInt32();
                    Columns[i].Width = reader.ReadInt32();
                }
                for (int i = 0; i < Columns.Count; i++) Columns[i].DisplayIndex = order[i];
            }
            return true;
        }

        private void ResizeFreeSpaceColumns()
        {
            var fill = Columns.OfType<OLVColumn>().Where(c => c.FillsFreeSpace).ToList();
            if (fill.Count == 0 || ClientSize.Width <= 0) return;
            int others = Columns.Cast<ColumnHeader>().Where(c => !fill.Contains(c)).Sum(c => c.Width);
            int free = (ClientSize.Width - others) / fill.Count;
            foreach (OLVColumn c in fill) c.Width = Math.Max(c.MinimumWidth, free);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            ResizeFreeSpaceColumns();
        }

        protected override void OnColumnWidthChanging(ColumnWidthChangingEventArgs e)
        {
            OLVColumn column = Columns[e.ColumnIndex] as OLVColumn;
            if (column != null && e.NewWidth < column.MinimumWidth) e.NewWidth = column.MinimumWidth;
            base.OnColumnWidthChanging(e);
        }

        // Drawing: the header as usual, each cell with its own colours and, when its column has
        // an ImageGetter, the SmallImageList image it names (index or key) before the text.
        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawColumnHeader(e);
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            e.DrawDefault = View != View.Details;
            base.OnDrawItem(e);
        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            OLVColumn column = e.Header as OLVColumn;
            Rectangle r = new Rectangle(e.Bounds.X, e.Bounds.Y, Math.Min(e.Bounds.Width, e.Header.Width), e.Bounds.Height);
            bool selected = e.Item.Selected && (Focused || !HideSelection);
            using (var back = new SolidBrush(selected ? SystemColors.Highlight : e.SubItem.BackColor))
                e.Graphics.FillRectangle(back, r);
            object image = column != null && column.ImageGetter != null ? column.ImageGetter(e.Item.Tag) : null;
            if (image != null && SmallImageList != null)
            {
                Image im = image is int ? SmallImageList.Images[(int)image] : SmallImageList.Images[image.ToString()];
                if (im != null)
                {
                    e.Graphics.DrawImage(im, r.X + 2, r.Y + (r.Height - im.Height) / 2, im.Width, im.Height);
                    r = new Rectangle(r.X + im.Width + 4, r.Y, Math.Max(0, r.Width - im.Width - 4), r.Height);
                }
            }
            TextFormatFlags align = e.Header.TextAlign == HorizontalAlignment.Right ? TextFormatFlags.Right
                : e.Header.TextAlign == HorizontalAlignment.Center ? TextFormatFlags.HorizontalCenter : TextFormatFlags.Left;
            TextRenderer.DrawText(e.Graphics, e.SubItem.Text, e.SubItem.Font ?? Font, r,
                selected ? SystemColors.HighlightText : e.SubItem.ForeColor,
                align | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
            if (GridLines)
                using (var pen = new Pen(SystemColors.ControlLight))
                    e.Graphics.DrawRectangle(pen, e.Bounds.X, e.Bounds.Y, Math.Min(e.Bounds.Width, e.Header.Width) - 1, e.Bounds.Height - 1);
        }

        // Cell editing: a click (or double click, as CellEditActivation says) on an editable cell
        // opens an editor for the cell value's type; Enter or leaving the editor puts the value
        // back, Escape drops it. A bool cell toggles at once.
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // Any column, the first one too, starts editing on a single click; in ObjectListView's
            // SingleClick mode a click on the primary column only selects the row.
            if (CellEditActivation == CellEditActivateMode.SingleClick && e.Button == MouseButtons.Left) EditCellAt(e.Location);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (CellEditActivation == CellEditActivateMode.DoubleClick && e.Button == MouseButtons.Left) EditCellAt(e.Location);
        }

        private int ColumnLeft(ColumnHeader column)
        {
            return Columns.Cast<ColumnHeader>().Where(c => c.DisplayIndex < column.DisplayIndex).Sum(c => c.Width);
        }

        private void EditCellAt(Point p)
        {
            ListViewItem item = GetItemAt(p.X, p.Y);
            if (item == null) return;
            Rectangle row = item.GetBounds(ItemBoundsPortion.Entire);
            foreach (ColumnHeader c in Columns)
            {
                int left = row.X + ColumnLeft(c);
                if (p.X >= left && p.X < left + c.Width)
                {
                    OLVColumn column = c as OLVColumn;
                    if (column != null && column.IsEditable)
                        StartCellEdit(item, column, new Rectangle(left, row.Y, c.Width, row.Height));
                    return;
                }
            }
        }

        private void StartCellEdit(ListViewItem item, OLVColumn column, Rectangle bounds)
        {
            FinishCellEdit(true);
            object value = column.GetValue(item.Tag);
            Control control;
            if (value is bool)
                control = new CheckBox { Checked = !(bool)value };
            else if (value is int || value is long || value is short || value is byte || value is uint || value is ushort
                     || value is float || value is double || value is decimal)
            {
                var number = new NumericUpDown { Minimum = long.MinValue, Maximum = long.MaxValue };
                if (value is int) { number.Minimum = int.MinValue; number.Maximum = int.MaxValue; }
                if (value is float || value is double) number.DecimalPlaces = 3;
                number.Value = Convert.ToDecimal(value);
                control = number;
            }
            else
                control = new TextBox { Text = column.ValueToString(value) };
            control.Bounds = bounds;
            var args = new CellEditEventArgs { Column = column, RowObject = item.Tag, Value = value, Control = control, CellBounds = bounds };
            if (CellEditStarting != null) CellEditStarting(this, args);
            if (args.Cancel) { control.Dispose(); return; }
            editor = args.Control;
            editItem = item;
            editColumn = column;
            editValue = value;
            if (editor is CheckBox) { FinishCellEdit(true); return; }
            editor.KeyDown += EditorKeyDown;
            editor.Leave += EditorLeave;
            Controls.Add(editor);
            editor.Focus();
        }

        private void EditorKeyDown(object sender, KeyEventArgs e)
        {
            // Tab only commits here; ObjectListView moves the editor on to the next editable cell,
            // and CellEditTabChangesRows, which nothing here reads, decides whether it goes on to
            // the next row.
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Tab) { e.Handled = e.SuppressKeyPress = true; FinishCellEdit(true); }
            else if (e.KeyCode == Keys.Escape) { e.Handled = e.SuppressKeyPress = true; FinishCellEdit(false); }
        }

        private void EditorLeave(object sender, EventArgs e)
        {
            FinishCellEdit(true);
        }

        private void FinishCellEdit(bool commit)
        {
            Control control = editor;
            if (control == null) return;
            editor = null;
            if (commit)
            {
                object newValue;
                if (control is CheckBox) newValue = ((CheckBox)control).Checked;
                else if (control is NumericUpDown)
                {
                    decimal d = ((NumericUpDown)control).Value;
                    // A float cell comes back as a double, as the callers' putters expect.
                    newValue = editValue is float ? (object)(double)d : Convert.ChangeType(d, editValue.GetType());
                }
                else newValue = control.Text;
                // No CellEditValidating or CellEditFinishing event runs before the value is put,
                // as it does in ObjectListView, so a handler can neither check nor cancel it.
                editColumn.PutValue(editItem.Tag, newValue);
                if (editItem.ListView == this) FillItem(editItem);
            }
            if (Controls.Contains(control))
            {
                Controls.Remove(control);
                Focus();
            }
            control.Dispose();
        }
    }

    /// <summary>Same as ObjectListView here.</summary>
    public class FastObjectListView : ObjectListView
    {
    }
}
