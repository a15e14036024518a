// Stand-in for the FastColoredTextBox library (FastColoredTextBoxNS), not served here: a plain
// monospaced code editor that can mark one line (the line a running script is at) by selecting it.
using System.Drawing;
using System.Windows.Forms;

namespace FastColoredTextBoxNS
{
    public class FastColoredTextBox : RichTextBox
    {
        int markedLine;

        public FastColoredTextBox()
        {
            WordWrap = false;
            AcceptsTab = true;
            DetectUrls = false;
            HideSelection = false;
            Font = new Font(FontFamily.GenericMonospace, 10f);
        }

        /// <summary>1-based line marked by MarkLine, 0 when none.</summary>
        public int MarkedLine { get { return markedLine; } }

        /// <summary>
        /// Marks the 1-based line by selecting it and scrolls it into view; 0 (or a line out of range)
        /// clears the mark. Call it on the UI thread.
        /// </summary>
        public void MarkLine(int line)
        {
            string[] lines = Lines;
            markedLine = line >= 1 && line <= lines.Length ? line : 0;
            if (markedLine == 0)
            {
                Select(SelectionStart, 0);
                return;
            }
            Select(GetFirstCharIndexFromLine(line - 1), lines[line - 1].Length);
            ScrollToCaret();
        }
    }
}
