/*
 * Plots log records as line series in a docked OxyPlot chart, with one coloured value axis per
 * distinct unit. Header must be set before Records: setting Header rebuilds the axes and series,
 * and setting Records trims trailing all-zero records and fills those series against a time axis
 * (Frequency) or a frequency-bin axis (Period). Ticking the FFT box opens a second instance of
 * this form in Period mode, holding the DFT magnitudes of every column. Ticking checkBox1 starts a
 * worker that keeps reading "data.log" through Board.Protocol and decoding a JSON header line plus
 * binary records. Each decoded batch goes back through ProgressChanged, which replaces Records and
 * refreshes any open spectrum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PcProtLibrary;
using WeifenLuo.WinFormsUI.Docking;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Legends;
using OxyPlot.Series;
using System.IO;
using AForge.Math;
using OxyPlot.WindowsForms;
using System.Drawing;
using System.Threading;
using System.ComponentModel;

namespace WMonNet
{
  partial class FormOscilloscope : DockContent
  {
    /// <summary>
    /// Shared bottom axis: InitGraph re-adds it after clearing all axes, and the Frequency and
    /// Period setters retitle it, so it must exist before either setter runs.
    /// </summary>
    LinearAxis axis = null;

    /// <summary>
    /// Headers of records.
    /// </summary>
    IList<FormWMon.Header> header;

    /// <summary>
    /// Log records.
    /// </summary>
    IList<FormWMon.Record> records;
    
    /// <summary>
    /// Sampling frequency.
    /// </summary>
    int _frequency;
    /// <summary>
    /// Setting this switches the form to time mode: it clears Period, titles the bottom axis "ms"
    /// and shows the FFT box; addDataVarChart uses time mode whenever Frequency &gt; 0.
    /// </summary>
    internal int Frequency
    {
      get
      {
        return _frequency;
      }
      set
      {
        _frequency = value;
        _period = 0;
        axis.Title = "ms";
        checkBoxFFT.Visible = true;
      }
    }

    double _period;
    /// <summary>
    /// Setting this switches to spectrum mode, clearing Frequency, titling the axis "Hz" and hiding
    /// that window's FFT box; each point's X is its index times Period.
    /// </summary>
    internal double Period
    {
      get
      {
        return _period;
      }
      set
      {
        _period = value;
        _frequency = 0;
        axis.Title = "Hz";
        checkBoxFFT.Visible = false;
      }
    }

    /// <summary>
    /// One color per unit axis; InitGraph indexes this by unit group, and from the seventh
    /// distinct unit on the colors repeat.
    /// </summary>
    OxyColor[] colors = {
      OxyColor.FromUInt32((uint)Color.Blue.ToArgb()),
      OxyColor.FromUInt32((uint)Color.Green.ToArgb()),
      OxyColor.FromUInt32((uint)Color.Red.ToArgb()),
      OxyColor.FromUInt32((uint)Color.Black.ToArgb()),
      OxyColor.FromUInt32((uint)Color.Pink.ToArgb()),
      OxyColor.FromUInt32((uint)Color.Orange.ToArgb())
    };

    internal Board Board;
    internal GesFile File;
    
    FormOscilloscope formDFT;

    internal FormOscilloscope()
    {
      InitializeComponent();
      plot1.Controller = new PlotController();
      plot1.Controller.BindKeyDown(OxyKey.Add, PlotCommands.ZoomIn);
      plot1.Controller.BindKeyDown(OxyKey.Subtract, PlotCommands.ZoomOut);

      PlotModel model = new PlotModel();
      // At this point Frequency is still 0, so the title starts as "Hz" until the next assignment
      // changes it.
      axis = new LinearAxis { Position = AxisPosition.Bottom, MajorGridlineStyle = LineStyle.Dot, Title = Frequency > 0 ? "ms" : "Hz"};
      model.Axes.Add(axis);
      Legend legend = new Legend { LegendPosition = LegendPosition.TopLeft };
      // Default of 15000 samples per second; this must come after axis is created because the
      // setter writes its title.
      Frequency = 15000;
      model.Legends.Add(legend);
      plot1.Model = model;
      // Two-way binding keeps the legend box and IsLegendVisible in step.
      checkBoxLegend.DataBindings.Add("Checked", plot1.Model, "IsLegendVisible", false, DataSourceUpdateMode.OnPropertyChanged);
    }

    /// <summary>
    /// A new header invalidates any spectrum window, whose series were built from the old header,
    /// so that window is disposed.
    /// </summary>
    internal IList<FormWMon.Header> Header
    {
      get
      {
        return header;
      }
      set
      {
        header = value;
        InitGraph(plot1.Model);
        if (formDFT != null)
          formDFT.Dispose();
        formDFT = null;
      }
    }

    /// <summary>
    /// Old points are cleared before replotting; addDataVarChart then removes trailing all-zero
    /// records from the assigned list itself.
    /// </summary>
    internal IList<FormWMon.Record> Records
    {
      get
      {
        return records;

      }
      set
      {
        records = value;
        foreach (LineSeries serie in plot1.Model.Series)
          serie.Points.Clear();
        addDataVarChart();
      }
    }

    /// <summary>
    /// A left click on an axis highlights it in bold blue and opens FormRange. The dialog is
    /// prefilled with the fixed limits, or with the displayed ones when the limits are NaN (auto).
    /// OK fixes both limits, and the original look is restored either way.
    /// </summary>
    void ResizeAxis(object sender, OxyMouseDownEventArgs e)
    {
      Axis axis = sender as Axis;
      if (e.ChangedButton != OxyMouseButton.Left)
        return;

      OxyColor colorSelectRange = OxyColor.FromUInt32((uint)Color.Blue.ToArgb());
      OxyColor prevTextColor = axis.TextColor;
      OxyColor prevTitleColor = axis.TitleColor;
      axis.TextColor = colorSelectRange;
      axis.TitleColor = colorSelectRange;
      axis.TitleFontWeight = OxyPlot.FontWeights.Bold;
      plot1.InvalidatePlot();
      using (FormRange frm = new FormRange())
      {
        frm.Minimum = double.IsNaN(axis.Minimum) ? axis.ActualMinimum : axis.Minimum;
        frm.Maximum = double.IsNaN(axis.Maximum) ? axis.ActualMaximum : axis.Maximum;
        if (frm.ShowDialog(this) == DialogResult.OK)
        {
          axis.Minimum = frm.Minimum;
          axis.Maximum = frm.Maximum;
        }
      }
      axis.TextColor = prevTextColor;
      axis.TitleColor = prevTitleColor;
      axis.TitleFontWeight = OxyPlot.FontWeights.Normal;
      plot1.InvalidatePlot();
    }

    void InitGraph(PlotModel model)
    {
      // Yields the distinct units in order of first appearance; each unit gets one axis.
      var groups = header.GroupBy(v => v.UM).Select(g => g.Key);
      int n = 0;
      model.Axes.Clear();
      model.Series.Clear();
      model.Axes.Add(axis);
      foreach (var g in groups)
      {
        // This local axis shadows the field; the field is the bottom axis re-added above.
        LinearAxis axis = new LinearAxis();
        axis.AxislineStyle = LineStyle.Solid;
        // Axes alternate left and right, two per tier: n=0 goes left on tier 0, n=1 right on tier
        // 0, n=2 left on tier 1. Only the first axis draws gridlines.
        axis.Position = (n % 2 == 0 ? AxisPosition.Left : AxisPosition.Right);
        axis.MajorGridlineStyle = (n < 1 ? LineStyle.Dot : LineStyle.None);
        axis.Key = g;
        axis.Minimum = 0;
        axis.Unit = g;
        axis.PositionTier = n / 2;
        axis.TicklineColor = colors[n % colors.Length];
        axis.TitleColor = colors[n % colors.Length];
        axis.TextColor = colors[n % colors.Length];
        axis.AxislineColor = colors[n % colors.Length];
        axis.ExtraGridlineColor = colors[n % colors.Length];
        // The colour is kept in Tag so each series can take its axis colour below.
        axis.Tag = colors[n % colors.Length];
        axis.MouseDown -= new EventHandler<OxyMouseDownEventArgs>(ResizeAxis);
        axis.MouseDown += new EventHandler<OxyMouseDownEventArgs>(ResizeAxis);
        model.Axes.Add(axis);
        n++;
      }
      foreach (FormWMon.Header h in header)
      {
        LineSeries serie = new LineSeries();
        serie.Title = h.Label;
        serie.YAxisKey = h.UM;
        serie.StrokeThickness = 0.5;
        // Every UM in the header has an axis from the grouping above, so the lookup by Key finds
        // one.
        serie.Color = (OxyColor)model.Axes.FirstOrDefault(i => i.Key == serie.YAxisKey).Tag;
        model.Series.Add(serie);
      }
    }

    /// <summary>
    /// Drops trailing records whose values are all zero, then adds one point per record to each
    /// series. For example, 10 records with the last 3 all zero leave 7. A record with no values
    /// counts as all-zero, because zeros and Count are both 0.
    /// </summary>
    void addDataVarChart()
    {
      int empty = 0;
      int nvar;
      for (int x = records.Count - 1; x >= 0; x--)
      {
        int zeros = 0;
        for (int y = 0; y < records[x].Count; y++)
        {
          if (records[x][y] == 0)
            zeros++;
        }
        // The scan from the end stops at the first record holding any non-zero value.
        if (zeros != records[x].Count)
          break;
          empty++;
      }
      for (int x = 0; x < empty; x++)
      {
        records.RemoveAt(records.Count - 1);
      }
      // Each record must hold at least one value per series, in header order.
      nvar = plot1.Model.Series.Count;
      for (int x = 0; x < records.Count; x++)
      {
        for (int y = 0; y < nvar; y++)
        {
          LineSeries serie = plot1.Model.Series[y] as LineSeries;
          if (Frequency > 0)
          {
            // X in milliseconds: at 15000 Hz, record 30 lands at 30 * 1000 / 15000 = 2 ms.
            serie.Points.Add(new DataPoint(x * 1000.0 / Frequency, records[x][y]));
          }
          else
          {
            serie.Points.Add(new DataPoint(x * Period, records[x][y]));
          }
        }
      }
      // NaN restores automatic scaling, so ranges set through ResizeAxis are dropped on each new
      // data set.
      foreach (var a in plot1.Model.Axes)
      {
        a.Minimum = double.NaN;
        a.Maximum = double.NaN;
      }
      // Value axes got the handler in InitGraph; this also attaches it to the bottom axis.
      foreach (var a in plot1.Model.Axes.Where(i => i.IsHorizontal()))
      {
        a.MouseDown -= new EventHandler<OxyMouseDownEventArgs>(ResizeAxis);
        a.MouseDown += new EventHandler<OxyMouseDownEventArgs>(ResizeAxis);
      }
      plot1.InvalidatePlot();
    }

    private void checkBoxLegend_CheckedChanged(object sender, EventArgs e)
    {
      plot1.Model.IsLegendVisible = checkBoxLegend.Checked;
      plot1.Invalidate();
    }

    public void Save(TBoard board)
    {

    }

    public void Restore(TBoard board)
    {

    }

    private void checkBoxFFT_CheckedChanged(object sender, EventArgs e)
    {
      // Unticking hides the spectrum window.
      if (!checkBoxFFT.Checked)
      {
        if (formDFT != null)
          formDFT.Hide();
        return;
      }
      // Nothing to transform before a record is loaded.
      if (records == null || records.Count == 0)
        return;
      // An existing spectrum window is only shown again if it is hidden or undocked, not rebuilt.
      if (formDFT != null)
      {
        if (!formDFT.Visible || formDFT.DockPanel == null || formDFT.DockState == DockState.Unknown)
          formDFT.Show(this.DockPanel);
        return;
      }
      var dftRecords = BuildDFT(records);

      formDFT = new FormOscilloscope();
      // Bin spacing: 15000 Hz over 300 records gives 50 Hz per bin.
      formDFT.Period = (double)Frequency / (double)records.Count;
      formDFT.Text = string.Format("DFT {0}", this.Text);
      // Header must precede Records, because Records fills the series that Header creates.
      formDFT.Header = Header;
      formDFT.Records = dftRecords;
      if (!formDFT.Visible || formDFT.DockPanel == null || formDFT.DockState == DockState.Unknown)
        formDFT.Show(this.DockPanel);
    }

    /// <summary>
    /// Transforms each column separately, with the samples as real parts and imaginary parts at
    /// zero, and keeps the magnitudes of bins 0 to n/2-1. The result has n records, but only the
    /// first n/2 get values. The empty ones count as all-zero, so the spectrum window's
    /// addDataVarChart trims them; 300 records end up as 150 bins.
    /// </summary>
    IList<FormWMon.Record> BuildDFT (IList<FormWMon.Record> records)
    {
      IList<FormWMon.Record> dftRecords = new List<FormWMon.Record>(records.Count);
      for (int j = 0, n = records.Count; j < n; j++)
      {
        dftRecords.Add(new FormWMon.Record());
      }
      // An empty record list gives an empty spectrum.
      for (int j = 0; records.Count > 0 && j < records[0].Count; j++)
      {
        Complex[] complex = new Complex[records.Count];
        for (int i = 0; i < records.Count; i++)
        {
          complex[i].Re = records[i][j];
        }
        FourierTransform.DFT(complex, FourierTransform.Direction.Forward);
        for (int i = 0; i < complex.Length / 2; i++)
        {
          dftRecords[i].Add((float)complex[i].Magnitude);
        }
      }
      return dftRecords;
    }

    private void exportAsPNGToolStripMenuItem_Click(object sender, EventArgs e)
    {
      using (SaveFileDialog saveFileDialog = new SaveFileDialog())
      {
        saveFileDialog.Filter = "PNG file|*.png";
        saveFileDialog.DefaultExt = ".png";
        if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
        {
          // Exported at a fixed 1024x768 regardless of window size.
          var pngExporter = new PngExporter { Width = 1024, Height = 768 };
          pngExporter.ExportToFile(plot1.Model, saveFileDialog.FileName);
        }
      }
    }

    private void exportAsSVGToolStripMenuItem_Click(object sender, EventArgs e)
    {
      using (SaveFileDialog saveFileDialog = new SaveFileDialog())
      {
        saveFileDialog.Filter = "SVG file|*.svg";
        saveFileDialog.DefaultExt = ".svg";
        if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
        {
          var svgExporter = new OxyPlot.SvgExporter { Width = 1024, Height = 768 };
          using (var stream = System.IO.File.Create(saveFileDialog.FileName))
            svgExporter.Export(plot1.Model, stream);
        }
      }
    }

    /// <summary>
    /// Writes the header labels as the first line, separated by ", ", then one line per record.
    /// Nothing happens when no header has been set.
    /// </summary>
    private void exportAsCSVToolStripMenuItem_Click(object sender, EventArgs e)
    {
      using (SaveFileDialog saveFileDialog = new SaveFileDialog())
      {
        if (header == null)
          return;
        saveFileDialog.Filter = "CSV file|*.csv";
        saveFileDialog.DefaultExt = ".csv";
        if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
        {
          using (var stream = new StreamWriter(saveFileDialog.FileName))
          {
            string sep = "";
            foreach (var h in header)
            {
              stream.Write(string.Format("{0}{1}", sep, h.Label));
              sep = ", ";
            }
            stream.Write("\n");
            foreach (var r in records)
            {
              SaveRecord(r, stream);
            }
          }
        }
      }
    }

    void SaveRecord(FormWMon.Record record, StreamWriter writer)
    {
      string sep = "";
      foreach (float v in record)
      {
        // Values are cast to int, so 3.7 is written as 3.
        writer.Write(string.Format("{0}{1}", sep, (int)v));
        sep = ", ";
      }
      writer.Write("\n");
    }

    /// <summary>
    /// Reads one value per header, in header order, with width set by h.Size in bits: 8 reads an
    /// unsigned byte, 16 and 32 read signed little-endian integers. It returns null, ending the
    /// read loop, when too few bytes remain or the size is unsupported, so a partial record is
    /// dropped.
    /// </summary>
    FormWMon.Record ReadRecord(List<FormWMon.Header> headers, BinaryReader reader)
    {
      var record = new FormWMon.Record();
      foreach (var h in headers)
      {
        if (((reader.BaseStream.Position) + (h.Size / 8)) > reader.BaseStream.Length)
          return null;
        switch (h.Size)
        {
          case 8:
            record.Add(reader.ReadByte());
            break;
          case 16:
            record.Add(reader.ReadInt16());
            break;
          case 32:
            record.Add(reader.ReadInt32());
            break;
          default:
            return null;
        }
      }
      return record;
    }

    private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
    {
      // Cancellation is only checked here, so a read already under way finishes and still reports.
      while (!backgroundWorker1.CancellationPending)
      {
        var stream = Board.Protocol.Read(Board.DeviceId, "data.log", File.Add);
        if (stream == null)
        {
          // No stream yet: wait 100 ms and poll again.
          Thread.Sleep(100);
          continue;
        }
        using (BinaryReader reader = new BinaryReader(stream))
        {
          string sHeader = string.Empty;
          // The header is read byte by byte, each byte taken as one char, up to and including the
          // first '\n'.
          while (reader.BaseStream.Position < reader.BaseStream.Length)
          {
            char caracter = (char)reader.ReadByte();
            sHeader += caracter.ToString();
            if (caracter == '\n')
              break;
          }
          var headers = Newtonsoft.Json.JsonConvert.DeserializeObject<List<FormWMon.Header>>(sHeader);
          var records = new List<FormWMon.Record>();
          while (reader.BaseStream.Position < reader.BaseStream.Length)
          {
            FormWMon.Record record = ReadRecord(headers, reader);
            if (record == null)
              break;
            records.Add(record);
          }
          // ProgressChanged receives the list; the decoded headers are only used for parsing, and
          // plotting uses the series from the Header already set.
          backgroundWorker1.ReportProgress(0, records);
        }
      }
    }

    private void checkBox1_CheckedChanged(object sender, EventArgs e)
    {
      if (checkBox1.Checked)
      {
        // The IsBusy checks keep a second start from being attempted while the worker runs, and
        // skip cancelling an idle one.
        if (!backgroundWorker1.IsBusy)
          backgroundWorker1.RunWorkerAsync();
      }
      else
      {
        if (backgroundWorker1.IsBusy)
          backgroundWorker1.CancelAsync();
      }
    }

    private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
      if (e.UserState == null)
        return;
      // The Records setter trims the list, so the records field used below holds the trimmed
      // count.
      Records = (IList<FormWMon.Record>)e.UserState;
      plot1.InvalidatePlot();
      if (formDFT != null)
      {
        // The bin width follows the number of records, as when the spectrum was opened.
        formDFT.Period = (double)Frequency / (double)records.Count;
        formDFT.Records = BuildDFT(records);
      }
    }
  }
}
