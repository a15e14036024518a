// Stand-in for DockPanelSuite.ThemeVS2015: the plain painters behind the VS2015 themes (tabs,
// captions, auto-hide strips, splitters, the docking outline and indicators), drawn with the
// colours of the theme's palette.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    internal class PlainFactories : DockPanelExtender.IAutoHideStripFactory, DockPanelExtender.IAutoHideWindowFactory,
        DockPanelExtender.IDockPaneCaptionFactory, DockPanelExtender.IDockPaneStripFactory,
        DockPanelExtender.IDockPaneSplitterControlFactory, DockPanelExtender.IWindowSplitterControlFactory,
        DockPanelExtender.IDockWindowFactory, DockPanelExtender.IDockOutlineFactory, DockPanelExtender.IDockIndicatorFactory,
        DockPanelExtender.IPaneIndicatorFactory, DockPanelExtender.IPanelIndicatorFactory
    {
        public AutoHideStripBase CreateAutoHideStrip(DockPanel panel) { return new PlainAutoHideStrip(panel); }
        public DockPanel.AutoHideWindowControl CreateAutoHideWindow(DockPanel panel) { return new PlainAutoHideWindow(panel); }
        public DockPaneCaptionBase CreateDockPaneCaption(DockPane pane) { return new PlainDockPaneCaption(pane); }
        public DockPaneStripBase CreateDockPaneStrip(DockPane pane) { return new PlainDockPaneStrip(pane); }
        /// <summary>
        /// The pane splitter here is the bare base class with no painting of its own, whereas the
        /// library's VS2015 themes give it a painter in the palette's colours.
        /// </summary>
        public DockPane.SplitterControlBase CreateSplitterControl(DockPane pane) { return new DockPane.SplitterControlBase(pane); }
        public SplitterBase CreateSplitterControl(ISplitterHost host) { return new PlainWindowSplitter(host); }
        public DockWindow CreateDockWindow(DockPanel panel, DockState state) { return new PlainDockWindow(panel, state); }
        public DockOutlineBase CreateDockOutline() { return new PlainDockOutline(); }
        public DockPanel.DockDragHandler.DockIndicator CreateDockIndicator(DockPanel.DockDragHandler handler) { return new DockPanel.DockDragHandler.DockIndicator(handler); }
        public DockPanel.IPaneIndicator CreatePaneIndicator(ThemeBase theme) { return new PlainPaneIndicator(theme); }
        public DockPanel.IPanelIndicator CreatePanelIndicator(DockStyle style, ThemeBase theme) { return new PlainPanelIndicator(style, theme); }

        internal static void DrawText(Graphics g, string text, Font font, Rectangle r, Color color)
        {
            TextRenderer.DrawText(g, text, font, r, color, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
        }

        internal static void Fill(Graphics g, Color color, Rectangle r)
        {
            using (var b = new SolidBrush(color)) g.FillRectangle(b, r);
        }
    }

    internal class PlainDockWindow : DockWindow
    {
        public PlainDockWindow(DockPanel panel, DockState state) : base(panel, state) { }
    }

    /// <summary>The window an auto-hidden pane slides out in: the pane, and the splitter on the
    /// side facing the document area.</summary>
    internal class PlainAutoHideWindow : DockPanel.AutoHideWindowControl
    {
        public PlainAutoHideWindow(DockPanel panel) : base(panel) { }

        protected override void OnLayout(LayoutEventArgs e)
        {
            Rectangle r = ClientRectangle;
            int size = DockPanel.Theme.Measures.AutoHideSplitterSize;
            m_splitter.Bounds = DockState == DockState.DockLeftAutoHide ? new Rectangle(r.Right - size, 0, size, r.Height)
                : DockState == DockState.DockRightAutoHide ? new Rectangle(0, 0, size, r.Height)
                : DockState == DockState.DockTopAutoHide ? new Rectangle(0, r.Bottom - size, r.Width, size)
                : new Rectangle(0, 0, r.Width, size);
            foreach (Control c in Controls)
                if (c is DockPane) c.Bounds = DisplayingRectangle;
            // Every auto-hidden pane lives here; the active one is put in front of the others.
            if (ActivePane != null && Controls.GetChildIndex(ActivePane) != 0) ActivePane.BringToFront();
            base.OnLayout(e);
        }
    }

    /// <summary>The bar between a dock window and the document area; dragging it resizes.</summary>
    internal class PlainWindowSplitter : SplitterBase
    {
        private readonly ISplitterHost host;

        public PlainWindowSplitter(ISplitterHost host) { this.host = host; }

        protected override int SplitterSize
        {
            get { return host.DockPanel.Theme.Measures.SplitterSize; }
        }

        protected override void StartDrag()
        {
            host.DockPanel.BeginDrag(host, Parent.RectangleToScreen(Bounds));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            PlainFactories.Fill(e.Graphics, host.DockPanel.Theme.ColorPalette.MainWindowActive.Background, ClientRectangle);
        }
    }

    /// <summary>A small flat button drawing a close cross or a pin.</summary>
    internal class PlainButton : Control
    {
        public bool Pin;

        public PlainButton() { Size = new Size(16, 16); Cursor = Cursors.Hand; }

        /// <summary>
        /// The glyphs are drawn as pen lines in ForeColor here, whereas the library's VS2015 themes
        /// draw caption buttons from images supplied by the theme.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            using (var pen = new Pen(ForeColor, 1.6f))
            {
                if (Pin)
                {
                    e.Graphics.DrawRectangle(pen, 5, 2, 6, 7);
                    e.Graphics.DrawLine(pen, 3, 9, 13, 9);
                    e.Graphics.DrawLine(pen, 8, 9, 8, 14);
                }
                else
                {
                    e.Graphics.DrawLine(pen, 4, 4, 11, 11);
                    e.Graphics.DrawLine(pen, 11, 4, 4, 11);
                }
            }
        }
    }

    /// <summary>The title bar of a tool window pane, with close and auto-hide buttons.</summary>
    internal class PlainDockPaneCaption : DockPaneCaptionBase
    {
        /// <summary>
        /// This caption holds only close and auto-hide buttons, whereas the library's VS2015
        /// caption also has an options button that opens the active content's menu.
        /// </summary>
        private readonly PlainButton close = new PlainButton();
        /// <summary>
        /// The pin glyph here looks the same whether the pane is docked or auto-hidden, whereas the
        /// library's caption changes the auto-hide button's image with the pane's state.
        /// </summary>
        private readonly PlainButton pin = new PlainButton { Pin = true };

        public PlainDockPaneCaption(DockPane pane) : base(pane)
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            Font = SystemFonts.MenuFont;
            close.Click += delegate { DockPane.CloseActiveContent(); };
            pin.Click += delegate { DockPane.SetDockState(DockHelper.ToggleAutoHideState(DockPane.DockState)); };
            Controls.Add(close);
            Controls.Add(pin);
        }

        private ToolWindowCaptionPalette Colors
        {
            get
            {
                var palette = DockPane.DockPanel.Theme.ColorPalette;
                return DockPane.IsActivated ? palette.ToolWindowCaptionActive : palette.ToolWindowCaptionInactive;
            }
        }

        protected override int MeasureHeight() { return Math.Max(Font.Height, 16) + 6; }

        protected override void OnRefreshChanges()
        {
            close.Visible = DockPane.ActiveContent != null && DockPane.ActiveContent.DockHandler.CloseButtonVisible;
            pin.Visible = !DockPane.IsFloat;
            PerformLayout();
            Invalidate(true);
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            int top = (Height - close.Height) / 2;
            close.Location = new Point(Width - close.Width - 4, top);
            pin.Location = new Point(close.Left - pin.Width - 2, top);
            base.OnLayout(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            ToolWindowCaptionPalette colors = Colors;
            PlainFactories.Fill(e.Graphics, colors.Background, ClientRectangle);
            close.BackColor = pin.BackColor = colors.Background;
            close.ForeColor = pin.ForeColor = colors.Button;
            PlainFactories.DrawText(e.Graphics, DockPane.CaptionText, Font, new Rectangle(4, 0, Math.Max(0, pin.Left - 6), Height), colors.Text);
        }
    }

    /// <summary>The tabs of a pane: documents always, tool windows when the pane holds more than one.</summary>
    internal class PlainDockPaneStrip : DockPaneStripBase
    {
        public PlainDockPaneStrip(DockPane pane) : base(pane)
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            Font = SystemFonts.MenuFont;
        }

        private bool IsDocument
        {
            get { return Appearance == DockPane.AppearanceStyle.Document; }
        }

        protected override int MeasureHeight()
        {
            return !IsDocument && Tabs.Count <= 1 ? 0 : Math.Max(Font.Height, 16) + 8;
        }

        // Tabs side by side, as wide as their text (plus a close button on documents), shrunk
        // alike when they do not fit.
        private Rectangle[] Layout()
        {
            var widths = new int[Tabs.Count];
            int total = 0;
            for (int i = 0; i < Tabs.Count; i++)
            {
                widths[i] = TextRenderer.MeasureText(Tabs[i].Content.DockHandler.TabText ?? String.Empty, Font).Width + (IsDocument ? 32 : 16);
                total += widths[i];
            }
            var rects = new Rectangle[Tabs.Count];
            int x = 0;
            for (int i = 0; i < Tabs.Count; i++)
            {
                // Here document tabs that do not fit are shrunk in proportion to their width,
                // whereas the library's document strip keeps their widths, hides the tabs that
                // overflow and offers a button that lists all open windows.
                int w = total > Width && total > 0 ? widths[i] * Width / total : widths[i];
                rects[i] = new Rectangle(x, 0, w, Height);
                x += w;
            }
            return rects;
        }

        private Rectangle CloseBox(Rectangle tab)
        {
            return new Rectangle(tab.Right - 20, tab.Y + (tab.Height - 16) / 2, 16, 16);
        }

        protected override Rectangle GetTabBounds(Tab tab)
        {
            int i = Tabs.IndexOf(tab);
            return i < 0 ? Rectangle.Empty : Layout()[i];
        }

        protected override int HitTest(Point point)
        {
            Rectangle[] rects = Layout();
            for (int i = 0; i < rects.Length; i++)
                if (rects[i].Contains(point)) return i;
            return -1;
        }

        public override GraphicsPath GetOutline(int index)
        {
            var path = new GraphicsPath();
            Rectangle[] rects = Layout();
            if (index >= 0 && index < rects.Length) path.AddRectangle(RectangleToScreen(rects[index]));
            path.AddRectangle(DockPane.RectangleToScreen(DockPane.DisplayingRectangle));
            return path;
        }

        /// <summary>
        /// This only repaints, whereas the library's document strip also scrolls a hidden tab back
        /// into the visible range.
        /// </summary>
        protected override void EnsureTabVisible(IDockContent content) { Invalidate(); }

        protected override void OnRefreshChanges() { Invalidate(); }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            int i = HitTest(e.Location);
            if (IsDocument && e.Button == MouseButtons.Left && i >= 0 && Tabs[i].Content == DockPane.ActiveContent
                && Tabs[i].Content.DockHandler.CloseButtonVisible && CloseBox(Layout()[i]).Contains(e.Location))
                DockPane.CloseActiveContent();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            DockPanelColorPalette palette = DockPane.DockPanel.Theme.ColorPalette;
            PlainFactories.Fill(e.Graphics, palette.MainWindowActive.Background, ClientRectangle);
            Rectangle[] rects = Layout();
            for (int i = 0; i < rects.Length; i++)
            {
                IDockContent content = Tabs[i].Content;
                Color back = palette.TabUnselected.Background, text = palette.TabUnselected.Text;
                if (content == DockPane.ActiveContent)
                {
                    TabPalette selected = DockPane.IsActivated ? palette.TabSelectedActive : palette.TabSelectedInactive;
                    back = selected.Background;
                    text = selected.Text;
                    if (IsDocument && content.DockHandler.CloseButtonVisible)
                        using (var pen = new Pen(text, 1.6f))
                        {
                            Rectangle c = CloseBox(rects[i]);
                            PlainFactories.Fill(e.Graphics, back, rects[i]);
                            e.Graphics.DrawLine(pen, c.X + 4, c.Y + 4, c.Right - 5, c.Bottom - 5);
                            e.Graphics.DrawLine(pen, c.Right - 5, c.Y + 4, c.X + 4, c.Bottom - 5);
                        }
                    else
                        PlainFactories.Fill(e.Graphics, back, rects[i]);
                }
                else
                    PlainFactories.Fill(e.Graphics, back, rects[i]);
                PlainFactories.DrawText(e.Graphics, content.DockHandler.TabText, Font,
                    new Rectangle(rects[i].X + 6, rects[i].Y, rects[i].Width - (IsDocument ? 28 : 10), rects[i].Height), text);
            }
        }
    }

    /// <summary>The tabs of auto-hidden windows along the edges of the dock panel.</summary>
    internal class PlainAutoHideStrip : AutoHideStripBase
    {
        private static readonly DockState[] States = { DockState.DockLeftAutoHide, DockState.DockRightAutoHide, DockState.DockTopAutoHide, DockState.DockBottomAutoHide };

        public PlainAutoHideStrip(DockPanel panel) : base(panel)
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            Font = SystemFonts.MenuFont;
        }

        protected override int MeasureHeight() { return Math.Max(Font.Height, 16) + 8; }

        // The strip spans the whole dock panel and relies on its Region to show only the edges,
        // which Mono does not honour for child controls; kept behind the dock windows, it shows
        // through only at the edges they leave free.
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (Parent != null) Parent.Layout += delegate { KeepBehind(); };
        }

        private void KeepBehind()
        {
            if (Parent != null && Parent.Controls.GetChildIndex(this) != Parent.Controls.Count - 1) SendToBack();
        }

        // Each tab with its bounds: tabs follow one another along their edge, panes apart by a gap.
        private IEnumerable<KeyValuePair<Tab, Rectangle>> Layout()
        {
            foreach (DockState state in States)
            {
                Rectangle strip = GetTabStripRectangle(state);
                bool vertical = state == DockState.DockLeftAutoHide || state == DockState.DockRightAutoHide;
                int offset = 0;
                foreach (Pane pane in GetPanes(state))
                {
                    foreach (Tab tab in pane.AutoHideTabs)
                    {
                        int length = TextRenderer.MeasureText(tab.Content.DockHandler.TabText ?? String.Empty, Font).Width + 16;
                        yield return new KeyValuePair<Tab, Rectangle>(tab, vertical
                            ? new Rectangle(strip.X, strip.Y + offset, strip.Width, length)
                            : new Rectangle(strip.X + offset, strip.Y, length, strip.Height));
                        offset += length + 2;
                    }
                    offset += 8;
                }
            }
        }

        protected override Rectangle GetTabBounds(Tab tab)
        {
            foreach (var t in Layout())
                if (t.Key == tab) return t.Value;
            return Rectangle.Empty;
        }

        protected override IDockContent HitTest(Point point)
        {
            foreach (var t in Layout())
                if (t.Value.Contains(point)) return t.Key.Content;
            return null;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            AutoHideStripPalette colors = DockPanel.Theme.ColorPalette.AutoHideStripDefault;
            PlainFactories.Fill(e.Graphics, DockPanel.Theme.ColorPalette.MainWindowActive.Background, ClientRectangle);
            using (var border = new Pen(colors.Border))
                foreach (var t in Layout())
                {
                    Rectangle r = t.Value;
                    PlainFactories.Fill(e.Graphics, colors.Background, r);
                    e.Graphics.DrawRectangle(border, r.X, r.Y, r.Width - 1, r.Height - 1);
                    // Tabs on the left and right edges are taller than wide: their text runs downwards.
                    bool vertical = r.Height > r.Width && r.Width < 40;
                    GraphicsState state = e.Graphics.Save();
                    if (vertical)
                    {
                        e.Graphics.TranslateTransform(r.Right, r.Y);
                        e.Graphics.RotateTransform(90);
                        r = new Rectangle(0, 0, r.Height, r.Width);
                    }
                    PlainFactories.DrawText(e.Graphics, t.Key.Content.DockHandler.TabText, Font, new Rectangle(r.X + 8, r.Y, r.Width - 8, r.Height), colors.Text);
                    e.Graphics.Restore(state);
                }
        }
    }

    /// <summary>Shows where a dragged window would go as a translucent rectangle.</summary>
    internal class PlainDockOutline : DockOutlineBase
    {
        private readonly DragForm form = new DragForm { BackColor = SystemColors.Highlight, Opacity = 0.5 };

        protected override void OnShow()
        {
            Rectangle r;
            // The outline over a pane ignores ContentIndex and is a plain rectangle here, whereas
            // the library's default outline for a drop into a pane also outlines the tab the
            // window would take.
            if (DockTo is DockPane)
            {
                r = DockTo.RectangleToScreen(DockTo.ClientRectangle);
                r = Part(r, Dock);
            }
            else if (DockTo is DockPanel)
            {
                DockPanel panel = (DockPanel)DockTo;
                r = panel.RectangleToScreen(panel.ClientRectangle);
                r = Dock == DockStyle.Fill ? panel.RectangleToScreen(panel.DocumentWindowBounds) : Part(r, Dock, FlagFullEdge ? 2 : 4);
            }
            else
                r = FloatWindowBounds;
            form.Bounds = r;
            if (!form.Visible) form.Show(false);
        }

        // The side of r that a window docked there would take: half of it, or a quarter.
        private static Rectangle Part(Rectangle r, DockStyle dock, int divisor = 2)
        {
            switch (dock)
            {
                case DockStyle.Left: return new Rectangle(r.X, r.Y, r.Width / divisor, r.Height);
                case DockStyle.Right: return new Rectangle(r.Right - r.Width / divisor, r.Y, r.Width / divisor, r.Height);
                case DockStyle.Top: return new Rectangle(r.X, r.Y, r.Width, r.Height / divisor);
                case DockStyle.Bottom: return new Rectangle(r.X, r.Bottom - r.Height / divisor, r.Width, r.Height / divisor);
                default: return r;
            }
        }

        protected override void OnClose() { form.Hide(); }
    }

    /// <summary>One docking target square at an edge of the dock panel.</summary>
    internal class PlainPanelIndicator : Control, DockPanel.IPanelIndicator
    {
        private readonly DockStyle dock;
        private readonly ThemeBase theme;
        private DockStyle status;

        public PlainPanelIndicator(DockStyle dock, ThemeBase theme)
        {
            this.dock = dock;
            this.theme = theme;
            Size = new Size(32, 32);
        }

        public DockStyle Status
        {
            get { return status; }
            set { status = value; Invalidate(); }
        }

        public DockStyle HitTest(Point pt)
        {
            return Visible && ClientRectangle.Contains(PointToClient(pt)) ? dock : DockStyle.None;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            PlainIndicatorDrawing.Draw(e.Graphics, theme, ClientRectangle, dock, status == dock);
        }
    }

    /// <summary>The five docking targets over a pane: its four sides and the middle (tabbed).</summary>
    internal class PlainPaneIndicator : Control, DockPanel.IPaneIndicator
    {
        private static readonly DockStyle[] Zones = { DockStyle.Top, DockStyle.Left, DockStyle.Fill, DockStyle.Right, DockStyle.Bottom };
        private static readonly Point[] Cells = { new Point(1, 0), new Point(0, 1), new Point(1, 1), new Point(2, 1), new Point(1, 2) };
        private readonly ThemeBase theme;
        private DockStyle status;

        public PlainPaneIndicator(ThemeBase theme)
        {
            this.theme = theme;
            Size = new Size(96, 96);
            Region = new Region(DisplayingGraphicsPath);
        }

        public DockStyle Status
        {
            get { return status; }
            set { status = value; Invalidate(); }
        }

        public GraphicsPath DisplayingGraphicsPath
        {
            get
            {
                var path = new GraphicsPath();
                foreach (Point c in Cells) path.AddRectangle(new Rectangle(c.X * 32, c.Y * 32, 32, 32));
                return path;
            }
        }

        public DockStyle HitTest(Point pt)
        {
            if (!Visible) return DockStyle.None;
            Point p = PointToClient(pt);
            for (int i = 0; i < Cells.Length; i++)
                if (new Rectangle(Cells[i].X * 32, Cells[i].Y * 32, 32, 32).Contains(p)) return Zones[i];
            return DockStyle.None;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            for (int i = 0; i < Cells.Length; i++)
                PlainIndicatorDrawing.Draw(e.Graphics, theme, new Rectangle(Cells[i].X * 32, Cells[i].Y * 32, 32, 32), Zones[i], status == Zones[i]);
        }
    }

    internal static class PlainIndicatorDrawing
    {
        /// <summary>A framed square whose docked side (or all of it, for Fill) is filled.</summary>
        public static void Draw(Graphics g, ThemeBase theme, Rectangle r, DockStyle dock, bool hot)
        {
            // The targets here are flat framed squares in palette colours, whereas the library's
            // VS2015 themes draw docking indicators from images supplied by the theme.
            DockTargetPalette colors = theme.ColorPalette.DockTarget;
            PlainFactories.Fill(g, hot ? colors.GlyphArrow : colors.Background, r);
            Rectangle inner = Rectangle.Inflate(r, -6, -6);
            using (var pen = new Pen(colors.GlyphBorder)) g.DrawRectangle(pen, inner);
            Rectangle part = dock == DockStyle.Left ? new Rectangle(inner.X, inner.Y, inner.Width / 3, inner.Height)
                : dock == DockStyle.Right ? new Rectangle(inner.Right - inner.Width / 3, inner.Y, inner.Width / 3, inner.Height)
                : dock == DockStyle.Top ? new Rectangle(inner.X, inner.Y, inner.Width, inner.Height / 3)
                : dock == DockStyle.Bottom ? new Rectangle(inner.X, inner.Bottom - inner.Height / 3, inner.Width, inner.Height / 3)
                : inner;
            PlainFactories.Fill(g, hot ? colors.Background : colors.GlyphArrow, part);
        }
    }
}
