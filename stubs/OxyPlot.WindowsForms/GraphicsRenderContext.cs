// Stand-in for OxyPlot.WindowsForms: OxyPlot's IRenderContext drawn with System.Drawing (GDI+).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;

namespace OxyPlot.WindowsForms
{
    /// <summary>
    /// Draws OxyPlot primitives on a Graphics; sizes are taken as pixels.
    /// </summary>
    public class GraphicsRenderContext : RenderContextBase
    {
        readonly Stack<Region> clips = new Stack<Region>();

        public Graphics Graphics { get; set; }

        public override int ClipCount
        {
            get { return clips.Count; }
        }

        public override void DrawLine(IList<ScreenPoint> points, OxyColor stroke, double thickness, EdgeRenderingMode edgeRenderingMode, double[] dashArray, LineJoin lineJoin)
        {
            if (points.Count < 2 || !stroke.IsVisible() || thickness <= 0)
                return;
            Graphics.SmoothingMode = ShouldUseAntiAliasingForLine(edgeRenderingMode, points) ? SmoothingMode.AntiAlias : SmoothingMode.None;
            using (var pen = CreatePen(stroke, thickness, dashArray, lineJoin))
                Graphics.DrawLines(pen, ToPoints(points));
        }

        public override void DrawPolygon(IList<ScreenPoint> points, OxyColor fill, OxyColor stroke, double thickness, EdgeRenderingMode edgeRenderingMode, double[] dashArray, LineJoin lineJoin)
        {
            if (points.Count < 2)
                return;
            Graphics.SmoothingMode = ShouldUseAntiAliasingForLine(edgeRenderingMode, points) ? SmoothingMode.AntiAlias : SmoothingMode.None;
            var pts = ToPoints(points);
            if (fill.IsVisible())
                using (var brush = new SolidBrush(ToColor(fill)))
                    Graphics.FillPolygon(brush, pts);
            if (stroke.IsVisible() && thickness > 0)
                using (var pen = CreatePen(stroke, thickness, dashArray, lineJoin))
                    Graphics.DrawPolygon(pen, pts);
        }

        public override void DrawText(ScreenPoint p, string text, OxyColor fill, string fontFamily, double fontSize, double fontWeight, double rotate, HorizontalAlignment halign, VerticalAlignment valign, OxySize? maxSize)
        {
            if (string.IsNullOrEmpty(text) || !fill.IsVisible())
                return;
            using (var font = CreateFont(fontFamily, fontSize, fontWeight))
            using (var brush = new SolidBrush(ToColor(fill)))
            {
                var size = Graphics.MeasureString(text, font, PointF.Empty, StringFormat.GenericTypographic);
                if (maxSize != null)
                    size = new SizeF((float)Math.Min(size.Width, maxSize.Value.Width), (float)Math.Min(size.Height, maxSize.Value.Height));
                float dx = halign == HorizontalAlignment.Center ? -size.Width / 2 : halign == HorizontalAlignment.Right ? -size.Width : 0;
                float dy = valign == VerticalAlignment.Middle ? -size.Height / 2 : valign == VerticalAlignment.Bottom ? -size.Height : 0;
                var state = Graphics.Save();
                Graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
                Graphics.TranslateTransform((float)p.X, (float)p.Y);
                if (Math.Abs(rotate) > double.Epsilon)
                    Graphics.RotateTransform((float)rotate);
                Graphics.DrawString(text, font, brush, new RectangleF(dx, dy, size.Width + 1, size.Height + 1), StringFormat.GenericTypographic);
                Graphics.Restore(state);
            }
        }

        public override OxySize MeasureText(string text, string fontFamily, double fontSize, double fontWeight)
        {
            if (string.IsNullOrEmpty(text))
                return OxySize.Empty;
            using (var font = CreateFont(fontFamily, fontSize, fontWeight))
            {
                var size = Graphics.MeasureString(text, font, PointF.Empty, StringFormat.GenericTypographic);
                return new OxySize(size.Width, size.Height);
            }
        }

        public override void PushClip(OxyRect clippingRectangle)
        {
            clips.Push(Graphics.Clip);
            Graphics.SetClip(new RectangleF((float)clippingRectangle.Left, (float)clippingRectangle.Top, (float)clippingRectangle.Width, (float)clippingRectangle.Height), CombineMode.Intersect);
        }

        public override void PopClip()
        {
            Graphics.Clip = clips.Pop();
        }

        static Font CreateFont(string fontFamily, double fontSize, double fontWeight)
        {
            // Unknown families (e.g. Segoe UI on Linux) fall back to GDI+'s default sans serif.
            return new Font(fontFamily ?? "Segoe UI", (float)fontSize, fontWeight >= 700 ? FontStyle.Bold : FontStyle.Regular, GraphicsUnit.Pixel);
        }

        static Pen CreatePen(OxyColor stroke, double thickness, double[] dashArray, LineJoin lineJoin)
        {
            var pen = new Pen(ToColor(stroke), (float)thickness);
            if (dashArray != null && dashArray.Length > 0)
                pen.DashPattern = dashArray.Select(d => (float)Math.Max(d, 0.1)).ToArray();
            pen.LineJoin = lineJoin == LineJoin.Round ? System.Drawing.Drawing2D.LineJoin.Round : lineJoin == LineJoin.Bevel ? System.Drawing.Drawing2D.LineJoin.Bevel : System.Drawing.Drawing2D.LineJoin.Miter;
            return pen;
        }

        static PointF[] ToPoints(IList<ScreenPoint> points)
        {
            return points.Select(p => new PointF((float)p.X, (float)p.Y)).ToArray();
        }

        internal static Color ToColor(OxyColor c)
        {
            return Color.FromArgb(c.A, c.R, c.G, c.B);
        }
    }
}
