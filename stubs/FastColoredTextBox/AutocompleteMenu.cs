// Stand-in for the FastColoredTextBox library (FastColoredTextBoxNS), not served here: the items and
// the drop-down list that offers them while typing in the editor.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace FastColoredTextBoxNS
{
    public class AutocompleteItem
    {
        public AutocompleteItem(string text) : this(text, -1, text, null, null)
        {
        }

        public AutocompleteItem(string text, int imageIndex, string menuText, string toolTipTitle, string toolTipText)
        {
            Text = text;
            ImageIndex = imageIndex;
            MenuText = menuText;
            ToolTipTitle = toolTipTitle;
            ToolTipText = toolTipText;
        }

        /// <summary>Text inserted in the editor.</summary>
        public string Text { get; set; }
        public int ImageIndex { get; set; }
        /// <summary>Text shown in the list.</summary>
        public string MenuText { get; set; }
        public string ToolTipTitle { get; set; }
        public string ToolTipText { get; set; }

        public override string ToString()
        {
            return MenuText ?? Text;
        }
    }

    /// <summary>
    /// Offers the items starting with the word typed before the caret (at least MinFragmentLength
    /// characters, or any on Ctrl+Space). Up/Down choose, Enter/Tab or a click insert, Escape closes.
    /// </summary>
    public class AutocompleteMenu
    {
        readonly FastColoredTextBox tb;
        readonly ListBox list = new ListBox { Visible = false, TabStop = false, Width = 220 };
        readonly ToolTip toolTip = new ToolTip();
        List<AutocompleteItem> items = new List<AutocompleteItem>();
        int fragmentStart;

        public AutocompleteMenu(FastColoredTextBox tb)
        {
            this.tb = tb;
            tb.KeyDown += Tb_KeyDown;
            tb.KeyUp += Tb_KeyUp;
            tb.Leave += (s, e) => tb.BeginInvoke(new Action(() => { if (!list.Focused) Close(); }));
            list.MouseClick += (s, e) => Insert();
            list.SelectedIndexChanged += (s, e) =>
            {
                var item = list.SelectedItem as AutocompleteItem;
                toolTip.SetToolTip(list, item?.ToolTipTitle == null ? null : item.ToolTipTitle + "\n" + item.ToolTipText);
            };
        }

        public int MinFragmentLength { get; set; } = 2;

        /// <summary>True while the list is shown.</summary>
        public bool Visible { get { return list.Visible; } }

        public void SetAutocompleteItems(IEnumerable<AutocompleteItem> items)
        {
            this.items = items.ToList();
        }

        /// <summary>Shows the items matching the word before the caret; forced shows them even for a short word.</summary>
        public void Show(bool forced)
        {
            int caret = tb.SelectionStart;
            string text = tb.Text;
            fragmentStart = caret;
            // The word before the caret is taken back only over letters, digits and '_', whereas
            // the library finds its fragment with a search pattern that by default also accepts a
            // dot.
            while (fragmentStart > 0 && (char.IsLetterOrDigit(text[fragmentStart - 1]) || text[fragmentStart - 1] == '_'))
                fragmentStart--;
            string fragment = text.Substring(fragmentStart, caret - fragmentStart);
            var found = items.Where(i => i.Text.StartsWith(fragment, StringComparison.OrdinalIgnoreCase)).ToArray();
            if (found.Length == 0 || (!forced && fragment.Length < MinFragmentLength))
            {
                Close();
                return;
            }
            list.Items.Clear();
            list.Items.AddRange(found);
            list.SelectedIndex = 0;
            list.Height = Math.Min(found.Length, 8) * list.ItemHeight + 4;
            Control host = tb.FindForm() ?? tb.Parent;
            if (list.Parent != host)
                host.Controls.Add(list);
            var at = tb.GetPositionFromCharIndex(fragmentStart);
            list.Location = host.PointToClient(tb.PointToScreen(new System.Drawing.Point(at.X, at.Y + tb.Font.Height + 2)));
            list.Visible = true;
            list.BringToFront();
        }

        public void Close()
        {
            list.Visible = false;
        }

        void Insert()
        {
            var item = list.SelectedItem as AutocompleteItem;
            if (item == null)
                return;
            tb.Select(fragmentStart, tb.SelectionStart + tb.SelectionLength - fragmentStart);
            tb.SelectedText = item.Text;
            Close();
            tb.Focus();
        }

        void Tb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Space && e.Control)
            {
                Show(true);
                e.SuppressKeyPress = true;
                return;
            }
            if (!list.Visible)
                return;
            switch (e.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                    list.SelectedIndex = Math.Max(0, Math.Min(list.Items.Count - 1, list.SelectedIndex + (e.KeyCode == Keys.Up ? -1 : 1)));
                    break;
                case Keys.Enter:
                case Keys.Tab:
                    Insert();
                    break;
                case Keys.Escape:
                    Close();
                    break;
                default:
                    return;
            }
            e.SuppressKeyPress = true;
        }

        void Tb_KeyUp(object sender, KeyEventArgs e)
        {
            // Typing (letters, digits, '_', Backspace) refreshes the list; other keys leave it as is.
            bool typing = (e.KeyCode >= Keys.A && e.KeyCode <= Keys.Z) || (e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9)
                || e.KeyCode == Keys.OemMinus || e.KeyCode == Keys.Back;
            if (typing && !e.Control)
                Show(false);
        }
    }
}
