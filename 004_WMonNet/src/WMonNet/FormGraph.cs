/*
 * Plots up to eight board variables against time in a dockable OxyPlot window: each distinct
 * measure unit gets its own coloured vertical axis, and each variable gets a line series.
 * Assigning Board calls graphInit, which rebuilds varChart from the stored settings and then
 * rebuilds the axes and series through InitGraph. After that, addDataChartDel (which is
 * addDataVarChart) appends one point per series, trims old points and slides the time axis to end
 * at the current time. varChart and the model's series share one order, and addDataVarChart and
 * Repaint rely on it, so AddItem appends to both. A 500 ms timer separately shows the protocol's
 * error count against its total.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Legends;
using OxyPlot.Series;
using PcProtLibrary;
using WMonNet.Controller;
using WMonNet.Properties;
using WeifenLuo.WinFormsUI.Docking;

namespace WMonNet
{
    internal partial class FormGraph : DockContent
    {
        /// <summary>
        /// Time-window bounds, set by the constructor and by the time-axis click dialog; the
        /// scrolling window itself is recomputed from interval on each update.
        /// </summary>
        DateTime minValue;

        DateTime maxValue;

        /// <summary>
        /// Width of the visible time window. It starts at ten minutes, can be set to 1–3600 seconds
        /// by clicking the time axis, and also sets how long points are kept.
        /// </summary>
        TimeSpan interval = new TimeSpan(0, 10, 0);

        /// <summary>
        /// The bottom time axis is kept here because InitGraph clears model.Axes and must add this
        /// same instance back.
        /// </summary>
        DateTimeAxis axis;

        /// <summary>
        /// Variables being charted; entry i feeds model.Series[i].
        /// </summary>
        internal IList<GesVarWrapper> varChart;

        BoardWrapper board;
        /// <summary>
        /// Write-only: each assignment rebuilds the whole chart through graphInit.
        /// </summary>
        internal BoardWrapper Board 
        { 
            set {
                board = value;
                graphInit(); 
            } 
        }

        /// <summary>
        /// Set by graphInit to addDataVarChart, so it is null until a board has been assigned.
        /// </summary>
        public AddDataChartDelegate addDataChartDel;
        public delegate void AddDataChartDelegate();

        /// <summary>
        /// The colour palette is set before the designer runs because AddAxis indexes it. The model
        /// starts with only the time axis, covering the last ten minutes.
        /// </summary>
        internal FormGraph()
        {
            colors = new[] {
                OxyColor.FromUInt32((uint)Color.Blue.ToArgb()),
                OxyColor.FromUInt32((uint)Color.Green.ToArgb()),
                OxyColor.FromUInt32((uint)Color.Red.ToArgb()),
                OxyColor.FromUInt32((uint)Color.Black.ToArgb()),
                OxyColor.FromUInt32((uint)Color.Pink.ToArgb()),
                OxyColor.FromUInt32((uint)Color.Orange.ToArgb()),
                OxyColor.FromUInt32((uint)Color.Yellow.ToArgb()),
            };
            InitializeComponent();
            // A fresh controller, with the keypad + and − keys bound to zoom in and out.
            plot1.Controller = new PlotController();
            plot1.Controller.BindKeyDown(OxyKey.Add, PlotCommands.ZoomIn);
            plot1.Controller.BindKeyDown(OxyKey.Subtract, PlotCommands.ZoomOut);

            DateTime dbase = DateTime.Now;
            maxValue = DateTime.Now;
            minValue = maxValue.AddMinutes(-10);
            PlotModel model = new PlotModel();
            DateTimeAxis axis = new DateTimeAxis
            {
                Position = AxisPosition.Bottom,
                Minimum = DateTimeAxis.ToDouble(minValue),
                Maximum = DateTimeAxis.ToDouble(maxValue),
                StringFormat = "HH:mm:ss",
                MajorGridlineStyle = LineStyle.Dot,
            };
            this.axis = axis;
            // Left-click on the time axis highlights it in bold blue while the duration dialog is
            // open, then restores the saved colours whether the dialog was accepted or not.
            axis.MouseDown +=  (sender, e) =>
            {
                if (e.ChangedButton != OxyMouseButton.Left) return;
                var blue = OxyColor.FromUInt32((uint)Color.Blue.ToArgb());
                OxyColor axisColor = axis.TextColor;
                OxyColor titleAxisColor = axis.TitleColor;
                axis.TextColor = blue;
                axis.TitleColor = blue;
                axis.TitleFontWeight = FontWeights.Bold;
                plot1.InvalidatePlot();
                // The dialog is seeded with the current window and limited to 1–3600 seconds.
                int seconds = (int)interval.TotalSeconds;
                if (InputBox.ShowDialog(this,"Time axis","Seconds of duration",seconds,1,3600,out seconds) == DialogResult.OK)
                {
                    this.interval = new TimeSpan(0, 0, seconds);
                    maxValue = DateTime.Now;
                    minValue = maxValue.AddSeconds(-seconds);
                    axis.Minimum = DateTimeAxis.ToDouble(minValue);
                    axis.Maximum = DateTimeAxis.ToDouble(maxValue);
                    // Short windows need milliseconds to tell ticks apart; for example, 5 seconds
                    // gives labels such as 12:00:03.250.
                    if (seconds < 10)
                        axis.StringFormat = "HH:mm:ss.fff";
                    else
                        axis.StringFormat = "HH:mm:ss";
                }
                axis.TextColor = axisColor;
                axis.TitleColor = titleAxisColor;
                axis.TitleFontWeight = FontWeights.Normal;
                plot1.InvalidatePlot();
            };
            // The time axis is added first, so AddAxis later counts zero vertical axes and the
            // first unit axis gets the left side and the gridlines.
            model.Axes.Add(axis);

            Legend legend = new Legend() { LegendPosition = LegendPosition.TopLeft };
            model.Legends.Add(legend);
            
            plot1.Model = model;

            // Two-way binding keeps the checkbox and the model's legend visibility in step when
            // either one changes.
            checkBoxLegend.DataBindings.Add("Checked", plot1.Model, "IsLegendVisible", false, DataSourceUpdateMode.OnPropertyChanged);
        }

        /// <summary>
        /// Rebuilds the model from varChart: first the time axis, then one vertical axis per
        /// distinct unit, then one series per variable in list order.
        /// </summary>
        private void InitGraph(PlotModel model)
        {
            // Distinct units in the order they first appear, so the first unit's axis gets the
            // left side and the gridlines.
            var measureUnits = varChart.GroupBy(v => v.MeasureUnit).Select(g => g.Key);
            model.Axes.Clear();
            model.Series.Clear();
            model.Axes.Add(axis);
            foreach (var measureUnit in measureUnits)
            {
                AddAxis(model, measureUnit);
            }            
            // Series are added in varChart order, which keeps the index pairing that
            // addDataVarChart and Repaint use.
            foreach (GesVarWrapper variable in varChart)
            {
                LineSeries serie = new LineSeries();
                serie.Title = variable.Descriptor;
                serie.YAxisKey = variable.MeasureUnit;
                serie.StrokeThickness = 0.5;
                // A variable without its own colour takes its axis colour from the axis Tag and
                // keeps it, so later rebuilds and Repaint reuse it.
                if (!variable.Color.HasValue)
                {
                    var yAxis = model.Axes.FirstOrDefault(i => i.Key == serie.YAxisKey);
                    if (yAxis?.Tag != null)
                    {
                        var tag = (OxyColor)yAxis.Tag;
                        variable.Color = Color.FromArgb((int) tag.ToUint());
                    }
                }
                if (variable.Color != null)
                    serie.Color = OxyColor.FromUInt32((uint)variable.Color.Value.ToArgb());
                model.Series.Add(serie);
            }
        }

        /// <summary>
        /// Seven axis colours; AddAxis picks one by the number of vertical axes modulo this length.
        /// </summary>
        readonly OxyColor[] colors;

        private void AddAxis(PlotModel model, string measureUnit)
        {
            // Vertical axes alternate left and right and stack outward in tiers. For example, the
            // third unit (count 2) goes on the left at tier 1. Only the first axis draws
            // gridlines, so the grid follows one scale. From the eighth unit on, the colours repeat.
            var axisCount = model.Axes.Where(i => i.IsVertical()).Count();
            var axisVertical = new LinearAxis
            {
                AxislineStyle = LineStyle.Solid,
                Position = (axisCount % 2 == 0 ? AxisPosition.Left : AxisPosition.Right),
                MajorGridlineStyle = (axisCount < 1 ? LineStyle.Dot : LineStyle.None),
                Key = measureUnit,
                Minimum = 0,
                Unit = measureUnit,
                PositionTier = axisCount / 2,

                TicklineColor = colors[axisCount % colors.Length],
                TitleColor = colors[axisCount % colors.Length],
                TextColor = colors[axisCount % colors.Length],
                AxislineColor = colors[axisCount % colors.Length],
                ExtraGridlineColor = colors[axisCount % colors.Length],
                Tag = colors[axisCount % colors.Length]
            };
            // Left-click on a unit axis opens a range dialog while the axis is highlighted;
            // accepting it fixes both limits, and the old colours are restored either way.
            axisVertical.MouseDown += (sender, e) =>
            {
                if (e.ChangedButton != OxyMouseButton.Left) return;
                var blue = OxyColor.FromUInt32((uint)Color.Blue.ToArgb());
                OxyColor axisColor = axisVertical.TextColor;
                OxyColor titleAxisColor = axisVertical.TitleColor;
                axisVertical.TextColor = blue;
                axisVertical.TitleColor = blue;
                axisVertical.TitleFontWeight = FontWeights.Bold;
                plot1.InvalidatePlot();
                using (var inputBox = new FormRange())
                {
                    // An unset limit (NaN) means OxyPlot chooses it, so the dialog shows the range
                    // actually drawn instead.
                    inputBox.Minimum = double.IsNaN(axisVertical.Minimum) ? axisVertical.ActualMinimum : axisVertical.Minimum;
                    inputBox.Maximum = double.IsNaN(axisVertical.Maximum) ? axisVertical.ActualMaximum : axisVertical.Maximum;
                    if (inputBox.ShowDialog(this) == DialogResult.OK)
                    {
                        axisVertical.Minimum = inputBox.Minimum;
                        axisVertical.Maximum = inputBox.Maximum;
                    }
                }
                axisVertical.TextColor = axisColor;
                axisVertical.TitleColor = titleAxisColor;
                axisVertical.TitleFontWeight = FontWeights.Normal;
                plot1.InvalidatePlot();
            };
            model.Axes.Add(axisVertical);
        }

        /// <summary>
        /// Adds one variable to a live chart. An id that is already charted changes nothing. A new
        /// one is appended to varChart and to the series, gets an axis if its unit has none, and
        /// starts with scale 0, meaning unscaled.
        /// </summary>
        internal void AddItem(GesVar v)
        {
            var model = plot1.Model;
            GesVarWrapper variable = varChart.FirstOrDefault(i => i.idVar == v.idVar);
            if (variable == null)
            {
                addGraphVar(varChart,board.Vars, v.idVar, 0);
                variable = varChart.FirstOrDefault(i => i.idVar == v.idVar);
                // An id that addGraphVar skips (0, or not on the board) is not charted.
                if (variable == null)
                    return;
                var axis = model.Axes.FirstOrDefault(i => i.Key == v.MeasureUnit);
                if (axis == null)
                {
                    AddAxis(plot1.Model, v.MeasureUnit);
                }
                
                var serie = new LineSeries();
                serie.Title = v.Descriptor;
                serie.YAxisKey = v.MeasureUnit;
                serie.StrokeThickness = 0.5;
                serie.TrackerFormatString = "{0}\n{1}: {2:HH:mm:ss.fff}\n{3}: {4}";
                // A variable with no colour of its own takes its axis colour, as in InitGraph.
                if (!variable.Color.HasValue && model.Axes.FirstOrDefault(i => i.Key == serie.YAxisKey)?.Tag is OxyColor tag)
                    variable.Color = Color.FromArgb((int)tag.ToUint());
                if (variable.Color != null)
                    serie.Color = OxyColor.FromUInt32((uint)variable.Color.Value.ToArgb());
                model.Series.Add(serie);
            }
        }

        /// <summary>
        /// Reapplies variable colours to the series, matched by position in varChart.
        /// </summary>
        internal void Repaint()
        {
            int index = 0;
            foreach (var variable in varChart)
            {
                // A variable with no colour keeps OxyPlot's automatic colour, as in InitGraph.
                if (variable.Color != null)
                    (plot1.Model.Series[index] as LineSeries).Color = OxyColor.FromUInt32((uint)variable.Color.Value.ToArgb());
                index++;
            }
            plot1.InvalidatePlot();
        }

        /// <summary>
        /// Can be called from any thread: off the UI thread it re-enters itself through a blocking
        /// Invoke, so the list and the model are only changed on the UI thread.
        /// </summary>
        internal void graphInit()
        {
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)(() =>
                {
                    this.graphInit();
                }));
            }
            else
            {
                addDataChartDel = new AddDataChartDelegate(addDataVarChart);

                varChart = new List<GesVarWrapper>();
                // With no board the list stays empty, and InitGraph leaves only the time axis.
                if (board != null) 
                {
                    addGraphVar(varChart, board.Vars, Settings.Default.idVar1, Settings.Default.scaleVar1);
                    addGraphVar(varChart, board.Vars, Settings.Default.idVar2, Settings.Default.scaleVar2);
                    addGraphVar(varChart, board.Vars, Settings.Default.idVar3, Settings.Default.scaleVar3);
                    addGraphVar(varChart, board.Vars, Settings.Default.idVar4, Settings.Default.scaleVar4);
                    addGraphVar(varChart, board.Vars, Settings.Default.idVar5, Settings.Default.scaleVar5);
                    addGraphVar(varChart, board.Vars, Settings.Default.idVar6, Settings.Default.scaleVar6);
                    addGraphVar(varChart, board.Vars, Settings.Default.idVar7, Settings.Default.scaleVar7);
                    addGraphVar(varChart, board.Vars, Settings.Default.idVar8, Settings.Default.scaleVar8);
                }
                
                InitGraph(plot1.Model);
                // The new series get their axes on the next update, which a paused trace never brings.
                plot1.InvalidatePlot();
            }            
        }
        
        /// <summary>
        /// Adds the variable with id idVar from dictionary to vChartList; ids of 0 or less and ids
        /// the search does not find are skipped.
        /// </summary>
        private void addGraphVar(IList<GesVarWrapper> vChartList, IList<GesVarWrapper> dictionary,  int idVar, float scale)
        {
            if (idVar > 0)
            {
                GesVarWrapper tempGesVar = GesVarUtility.search(dictionary, idVar);
                if (tempGesVar != null)
                {
                    // The scale is written onto the wrapper taken from the board's list, not onto
                    // a copy made here.
                    tempGesVar.scale = scale;
                    // The variable is also put into the protocol's refresh list when a protocol
                    // exists.
                    if (board != null && board.Board != null && board.Board.Protocol != null)
                    {
                        board.Board.Protocol.InsertIntoRefreshList(tempGesVar);
                    }
                    vChartList.Add(tempGesVar);
                }
            }
        }

        /// <summary>
        /// Drops the oldest point of each of the first nVar series whose oldest point is before
        /// dmin. Each of these series holds at least the point just added by addDataVarChart, so
        /// Points[0] exists.
        /// </summary>
        private void removePoint(int nVar, double dmin)
        {
            for (int i = 0; i < nVar; i++)
                if (((LineSeries)plot1.Model.Series[i]).Points[0].X < dmin)
                    ((LineSeries)plot1.Model.Series[i]).Points.RemoveAt(0);
        }

        /// <summary>
        /// Adds one sample per charted variable at the current time, trims old points and moves the
        /// time window to end now.
        /// </summary>
        private void addDataVarChart()
        {
            DateTime now = DateTime.Now;
            // The smaller of the two counts, so a variable without a series (or a series without a
            // variable) is not indexed.
            int nVar = varChart.Count > plot1.Model.Series.Count ? plot1.Model.Series.Count : varChart.Count;
            now.ToOADate();
            this.minValue.ToOADate();
            // Points are kept for the window width but at least 15 minutes: a 10-minute window
            // keeps 15 minutes, and a 3600-second window keeps 60.
            var dmin = now.AddMinutes(Math.Max(interval.TotalMinutes,15.0) * -1).ToOADate();
            for (int i = 0; i < nVar; i++)
            {
                LineSeries serie = (LineSeries)plot1.Model.Series[i];
                double value;
                // A scale of 0 means unscaled; for example, a value of 2.5 with scale 10 is
                // plotted as 25.
                if (varChart[i].scale != 0)
                    value = varChart[i].PrintableValue * varChart[i].scale;
                else
                    value = varChart[i].PrintableValue;
                serie.Points.Add(new DataPoint(DateTimeAxis.ToDouble(now), value));
            }
            // Trims while the first series' oldest point is older than the cutoff, and each pass
            // drops the oldest point of every series whose oldest point is older than the cutoff,
            // so a series added later by AddItem, which is shorter, keeps its newer points.
            while (nVar > 0 && ((LineSeries)plot1.Model.Series[0]).Points[0].X < dmin)
            {
                this.removePoint(nVar, dmin);
            }

            // Slides the bottom axis to [now − interval, now], which replaces any zoom or pan on
            // it.
            axis.Minimum = DateTimeAxis.ToDouble(DateTime.Now.AddSeconds(-interval.TotalSeconds));
            axis.Maximum = DateTimeAxis.ToDouble(DateTime.Now);
            plot1.InvalidatePlot();
        }

        /// <summary>
        /// Runs every 500 ms and shows the protocol's counters as, for example, "3 / 120"; the
        /// label is left unchanged while there is no protocol or no statistics.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (board != null && board.Board != null && board.Board.Protocol != null)
            {
                PcProtLibrary.Statistic statistics = board.Board.Protocol.Statistics;
                if (statistics != null)
                {
                    labelErrors.Text = string.Format("{0} / {1}", statistics.Errors, statistics.Total);
                }
            }
        }

        private void checkBoxLegend_CheckedChanged(object sender, EventArgs e)
        {
            plot1.Model.IsLegendVisible = checkBoxLegend.Checked;
            plot1.Invalidate();
        }

        /// <summary>
        /// Appends every non-parameter variable from the source to the destination without clearing
        /// it first, and returns true only if at least one was appended (false for an empty
        /// source).
        /// </summary>
        private bool copyVarList(IList<GesVar> varDestList, IList<GesVar> varSourcList)
        {
            bool result = false;
            foreach (GesVar tempGesVar in varSourcList)
            {
                if(!tempGesVar.IsParameter)
                {
                    varDestList.Add(tempGesVar);
                    result = true;
                }
            }
            return result;
        }
    }
}
