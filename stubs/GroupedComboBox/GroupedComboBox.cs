// Stand-in for the GroupedComboBox library: a ComboBox whose drop-down shows a header line
// (the value of GroupMember) above the first item of each group. Items come from DataSource,
// already ordered by group, as FormConfGraph binds them.
using System;
using System.Drawing;
using System.Windows.Forms;

public class GroupedComboBox : ComboBox
{
    private string groupMember = String.Empty;

    public GroupedComboBox()
    {
        DrawMode = DrawMode.OwnerDrawVariable;
    }

    /// <summary>Property of each item whose value names its group.</summary>
    public string GroupMember
    {
        get { return groupMember; }
        set { groupMember = value ?? String.Empty; RefreshItems(); }
    }

    private string GroupOf(int index)
    {
        if (index < 0 || index >= Items.Count || groupMember.Length == 0) return null;
        return Convert.ToString(FilterItemOnProperty(Items[index], groupMember));
    }

    // An item starts a group when its group differs from the one of the item before it.
    private bool StartsGroup(int index)
    {
        return groupMember.Length > 0 && (index == 0 || GroupOf(index) != GroupOf(index - 1));
    }

    protected override void OnMeasureItem(MeasureItemEventArgs e)
    {
        base.OnMeasureItem(e);
        e.ItemHeight = (StartsGroup(e.Index) ? 2 : 1) * (Font.Height + 2);
    }

    protected override void OnDrawItem(DrawItemEventArgs e)
    {
        if (e.Index < 0) { e.DrawBackground(); return; }
        Rectangle r = e.Bounds;
        bool inEdit = (e.State & DrawItemState.ComboBoxEdit) != 0;
        if (!inEdit && StartsGroup(e.Index))
        {
            Rectangle head = new Rectangle(r.X, r.Y, r.Width, r.Height / 2);
            e.Graphics.FillRectangle(SystemBrushes.Window, head);
            using (Font bold = new Font(Font, FontStyle.Bold))
                TextRenderer.DrawText(e.Graphics, GroupOf(e.Index), bold, head, SystemColors.GrayText, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            r = new Rectangle(r.X, r.Y + head.Height, r.Width, r.Height - head.Height);
        }
        bool selected = (e.State & DrawItemState.Selected) != 0;
        e.Graphics.FillRectangle(selected ? SystemBrushes.Highlight : SystemBrushes.Window, r);
        Rectangle text = inEdit || groupMember.Length == 0 ? r : new Rectangle(r.X + 10, r.Y, r.Width - 10, r.Height);
        TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), Font, text,
            selected ? SystemColors.HighlightText : SystemColors.WindowText, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
        e.DrawFocusRectangle();
    }
}
