// Stand-in for OxyPlot.WindowsForms: export of a plot model to a PNG image.
using System.Drawing;
using System.IO;

namespace OxyPlot.WindowsForms
{
    public class PngExporter : IExporter
    {
        public int Width { get; set; } = 700;

        public int Height { get; set; } = 400;

        /// <summary>
        /// Updates and renders the model on a Width x Height bitmap (white where the model has no
        /// background) and writes it as PNG.
        /// </summary>
        public void Export(IPlotModel model, Stream stream)
        {
            using (var bitmap = new Bitmap(Width, Height))
            using (var g = Graphics.FromImage(bitmap))
            {
                g.Clear(model.Background.IsVisible() ? GraphicsRenderContext.ToColor(model.Background) : Color.White);
                var rc = new GraphicsRenderContext { Graphics = g, RendersToScreen = false };
                model.Update(true);
                model.Render(rc, new OxyRect(0, 0, Width, Height));
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
            }
        }

        public void ExportToFile(IPlotModel model, string fileName)
        {
            using (var stream = File.Create(fileName))
                Export(model, stream);
        }
    }
}
