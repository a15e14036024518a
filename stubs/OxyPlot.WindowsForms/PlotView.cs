// Stand-in for OxyPlot.WindowsForms: the WinForms control that shows a PlotModel.
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace OxyPlot.WindowsForms
{
    /// <summary>
    /// Renders its Model with GraphicsRenderContext and hands mouse and key input to its
    /// controller (Controller, or a default PlotController).
    /// </summary>
    public class PlotView : Control, IPlotView
    {
        readonly GraphicsRenderContext renderContext = new GraphicsRenderContext { RendersToScreen = true };
        PlotModel model;
        IPlotController defaultController;
        bool updatePending, updateData;
        OxyRect? zoomRectangle;
        TrackerHitResult tracker;

        public PlotView()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            BackColor = Color.White;
            TabStop = true;
            PanCursor = Cursors.Hand;
            ZoomRectangleCursor = Cursors.SizeNWSE;
            ZoomHorizontalCursor = Cursors.SizeWE;
            ZoomVerticalCursor = Cursors.SizeNS;
        }

        public Cursor PanCursor { get; set; }
        public Cursor ZoomRectangleCursor { get; set; }
        public Cursor ZoomHorizontalCursor { get; set; }
        public Cursor ZoomVerticalCursor { get; set; }

        public IPlotController Controller { get; set; }

        public PlotModel Model
        {
            get { return model; }
            set
            {
                if (model == value)
                    return;
                if (model != null)
                    ((IPlotModel)model).AttachPlotView(null);
                model = value;
                if (model != null)
                    ((IPlotModel)model).AttachPlotView(this);
                InvalidatePlot(true);
            }
        }

        public PlotModel ActualModel
        {
            get { return model; }
        }

        Model IView.ActualModel
        {
            get { return model; }
        }

        public IController ActualController
        {
            get { return Controller ?? (defaultController ?? (defaultController = new PlotController())); }
        }

        public OxyRect ClientArea
        {
            get { return new OxyRect(0, 0, ClientSize.Width, ClientSize.Height); }
        }

        /// <summary>
        /// Marks the model for update (with its series data if updateData) at the next paint.
        /// </summary>
        public void InvalidatePlot(bool updateData = true)
        {
            updatePending = true;
            this.updateData |= updateData;
            Invalidate();
        }

        public void ShowTracker(TrackerHitResult trackerHitResult)
        {
            tracker = trackerHitResult;
            Invalidate();
        }

        public void HideTracker()
        {
            tracker = null;
            Invalidate();
        }

        public void ShowZoomRectangle(OxyRect rectangle)
        {
            zoomRectangle = rectangle;
            Invalidate();
        }

        public void HideZoomRectangle()
        {
            zoomRectangle = null;
            Invalidate();
        }

        public void SetClipboardText(string text)
        {
            Clipboard.SetText(text);
        }

        public void SetCursorType(CursorType cursorType)
        {
            switch (cursorType)
            {
                case CursorType.Pan: Cursor = PanCursor; break;
                case CursorType.ZoomRectangle: Cursor = ZoomRectangleCursor; break;
                case CursorType.ZoomHorizontal: Cursor = ZoomHorizontalCursor; break;
                case CursorType.ZoomVertical: Cursor = ZoomVerticalCursor; break;
                default: Cursor = Cursors.Arrow; break;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (model == null)
                return;
            // An exception from updating or rendering leaves OnPaint here, whereas OxyPlot's
            // PlotView catches it and paints its message on the control.
            lock (model.SyncRoot)
            {
                if (updatePending)
                {
                    ((IPlotModel)model).Update(updateData);
                    updatePending = updateData = false;
                }
                if (model.Background.IsVisible())
                    e.Graphics.Clear(GraphicsRenderContext.ToColor(model.Background));
                renderContext.Graphics = e.Graphics;
                ((IPlotModel)model).Render(renderContext, ClientArea);
            }
            if (zoomRectangle != null)
            {
                var r = zoomRectangle.Value;
                var rect = new Rectangle((int)r.Left, (int)r.Top, (int)r.Width, (int)r.Height);
                using (var brush = new SolidBrush(Color.FromArgb(64, Color.Yellow)))
                    e.Graphics.FillRectangle(brush, rect);
                e.Graphics.DrawRectangle(Pens.Black, rect);
            }
            if (tracker != null)
            {
                string text = tracker.ToString();
                var size = e.Graphics.MeasureString(text, Font);
                var box = new RectangleF((float)tracker.Position.X + 8, (float)tracker.Position.Y - size.Height - 8, size.Width, size.Height);
                e.Graphics.FillRectangle(Brushes.LightYellow, box);
                e.Graphics.DrawRectangle(Pens.Black, box.X, box.Y, box.Width, box.Height);
                e.Graphics.DrawString(text, Font, Brushes.Black, box.Location);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            Capture = true;
            var args = new OxyMouseDownEventArgs
            {
                ChangedButton = ToOxyButton(e.Button),
                ClickCount = e.Clicks,
                Position = new ScreenPoint(e.X, e.Y),
                ModifierKeys = ToOxyModifiers(),
            };
            RaiseAxisMouseDown(args);
            if (!args.Handled)
                ActualController.HandleMouseDown(this, args);
        }

        /// <summary>
        /// OxyPlot.Core's axes never answer a hit test, so a click outside the plot area raises
        /// the MouseDown event of the axis under it here (above or below the area: the
        /// horizontal axis, else the vertical one).
        /// </summary>
        void RaiseAxisMouseDown(OxyMouseDownEventArgs args)
        {
            if (model == null || model.PlotArea.Contains(args.Position))
                return;
            Axes.Axis xaxis, yaxis;
            model.GetAxesFromPoint(args.Position, out xaxis, out yaxis);
            var axis = args.Position.Y > model.PlotArea.Bottom || args.Position.Y < model.PlotArea.Top ? xaxis : yaxis;
            if (axis != null)
                typeof(Element).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(axis, new object[] { args });
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            ActualController.HandleMouseMove(this, ToOxyMouse(e.Location));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            ActualController.HandleMouseUp(this, ToOxyMouse(e.Location));
            Capture = false;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            ActualController.HandleMouseEnter(this, ToOxyMouse(PointToClient(MousePosition)));
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            ActualController.HandleMouseLeave(this, ToOxyMouse(PointToClient(MousePosition)));
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            ActualController.HandleMouseWheel(this, new OxyMouseWheelEventArgs
            {
                Delta = e.Delta,
                Position = new ScreenPoint(e.X, e.Y),
                ModifierKeys = ToOxyModifiers(),
            });
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            e.Handled = ActualController.HandleKeyDown(this, new OxyKeyEventArgs { Key = ToOxyKey(e.KeyCode), ModifierKeys = ToOxyModifiers() });
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Arrow keys pan the plot instead of moving the focus.
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up: case Keys.Down: case Keys.Left: case Keys.Right: return true;
            }
            return base.IsInputKey(keyData);
        }

        static OxyMouseEventArgs ToOxyMouse(Point p)
        {
            return new OxyMouseEventArgs { Position = new ScreenPoint(p.X, p.Y), ModifierKeys = ToOxyModifiers() };
        }

        static OxyMouseButton ToOxyButton(MouseButtons button)
        {
            switch (button)
            {
                case MouseButtons.Left: return OxyMouseButton.Left;
                case MouseButtons.Middle: return OxyMouseButton.Middle;
                case MouseButtons.Right: return OxyMouseButton.Right;
                case MouseButtons.XButton1: return OxyMouseButton.XButton1;
                case MouseButtons.XButton2: return OxyMouseButton.XButton2;
            }
            return OxyMouseButton.None;
        }

        static OxyModifierKeys ToOxyModifiers()
        {
            var keys = OxyModifierKeys.None;
            if ((ModifierKeys & Keys.Shift) != 0)
                keys |= OxyModifierKeys.Shift;
            if ((ModifierKeys & Keys.Control) != 0)
                keys |= OxyModifierKeys.Control;
            if ((ModifierKeys & Keys.Alt) != 0)
                keys |= OxyModifierKeys.Alt;
            return keys;
        }

        static OxyKey ToOxyKey(Keys key)
        {
            // Keys with two names (Enter/Return, PageUp/Prior, PageDown/Next) and Back first;
            // the rest share their names with OxyKey.
            switch (key)
            {
                case Keys.Enter: return OxyKey.Enter;
                case Keys.PageUp: return OxyKey.PageUp;
                case Keys.PageDown: return OxyKey.PageDown;
                case Keys.Back: return OxyKey.Backspace;
            }
            OxyKey oxyKey;
            return Enum.TryParse(key.ToString(), out oxyKey) && Enum.IsDefined(typeof(OxyKey), oxyKey) ? oxyKey : OxyKey.Unknown;
        }
    }
}
