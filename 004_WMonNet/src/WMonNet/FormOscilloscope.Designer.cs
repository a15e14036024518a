namespace WMonNet
{
  partial class FormOscilloscope
  {
    /// <summary>
    /// Variabile di progettazione necessaria.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Pulire le risorse in uso.
    /// </summary>
    /// <param name="disposing">ha valore true se le risorse gestite devono essere eliminate, false altrimenti.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Codice generato da Progettazione componenti

    /// <summary>
    /// Metodo necessario per il supporto della finestra di progettazione. Non modificare
    /// il contenuto del metodo con l'editor di codice.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormOscilloscope));
      this.plot1 = new OxyPlot.WindowsForms.PlotView();
      this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.exportAsPNGToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.exportAsSVGToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.exportAsCSVToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.checkBoxLegend = new System.Windows.Forms.CheckBox();
      this.checkBoxFFT = new System.Windows.Forms.CheckBox();
      this.checkBox1 = new System.Windows.Forms.CheckBox();
      this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
      this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
      this.contextMenuStrip1.SuspendLayout();
      this.tableLayoutPanel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // plot1
      // 
      this.plot1.ContextMenuStrip = this.contextMenuStrip1;
      resources.ApplyResources(this.plot1, "plot1");
      this.plot1.Name = "plot1";
      this.plot1.PanCursor = System.Windows.Forms.Cursors.Hand;
      this.plot1.ZoomHorizontalCursor = System.Windows.Forms.Cursors.SizeWE;
      this.plot1.ZoomRectangleCursor = System.Windows.Forms.Cursors.SizeNWSE;
      this.plot1.ZoomVerticalCursor = System.Windows.Forms.Cursors.SizeNS;
      // 
      // contextMenuStrip1
      // 
      this.contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
      this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exportAsPNGToolStripMenuItem,
            this.exportAsSVGToolStripMenuItem,
            this.exportAsCSVToolStripMenuItem});
      this.contextMenuStrip1.Name = "contextMenuStrip1";
      resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
      // 
      // exportAsPNGToolStripMenuItem
      // 
      this.exportAsPNGToolStripMenuItem.Name = "exportAsPNGToolStripMenuItem";
      resources.ApplyResources(this.exportAsPNGToolStripMenuItem, "exportAsPNGToolStripMenuItem");
      this.exportAsPNGToolStripMenuItem.Click += new System.EventHandler(this.exportAsPNGToolStripMenuItem_Click);
      // 
      // exportAsSVGToolStripMenuItem
      // 
      this.exportAsSVGToolStripMenuItem.Name = "exportAsSVGToolStripMenuItem";
      resources.ApplyResources(this.exportAsSVGToolStripMenuItem, "exportAsSVGToolStripMenuItem");
      this.exportAsSVGToolStripMenuItem.Click += new System.EventHandler(this.exportAsSVGToolStripMenuItem_Click);
      // 
      // exportAsCSVToolStripMenuItem
      // 
      this.exportAsCSVToolStripMenuItem.Name = "exportAsCSVToolStripMenuItem";
      resources.ApplyResources(this.exportAsCSVToolStripMenuItem, "exportAsCSVToolStripMenuItem");
      this.exportAsCSVToolStripMenuItem.Click += new System.EventHandler(this.exportAsCSVToolStripMenuItem_Click);
      // 
      // tableLayoutPanel1
      // 
      resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
      this.tableLayoutPanel1.Controls.Add(this.checkBoxLegend, 3, 0);
      this.tableLayoutPanel1.Controls.Add(this.checkBoxFFT, 2, 0);
      this.tableLayoutPanel1.Controls.Add(this.checkBox1, 0, 0);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      // 
      // checkBoxLegend
      // 
      resources.ApplyResources(this.checkBoxLegend, "checkBoxLegend");
      this.checkBoxLegend.Name = "checkBoxLegend";
      this.checkBoxLegend.UseVisualStyleBackColor = true;
      this.checkBoxLegend.CheckedChanged += new System.EventHandler(this.checkBoxLegend_CheckedChanged);
      // 
      // checkBoxFFT
      // 
      resources.ApplyResources(this.checkBoxFFT, "checkBoxFFT");
      this.checkBoxFFT.Name = "checkBoxFFT";
      this.checkBoxFFT.UseVisualStyleBackColor = true;
      this.checkBoxFFT.CheckedChanged += new System.EventHandler(this.checkBoxFFT_CheckedChanged);
      // 
      // checkBox1
      // 
      resources.ApplyResources(this.checkBox1, "checkBox1");
      this.checkBox1.Name = "checkBox1";
      this.checkBox1.UseVisualStyleBackColor = true;
      this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
      // 
      // backgroundWorker1
      // 
      this.backgroundWorker1.WorkerReportsProgress = true;
      this.backgroundWorker1.WorkerSupportsCancellation = true;
      this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
      this.backgroundWorker1.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker1_ProgressChanged);
      // 
      // FormOscilloscope
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.plot1);
      this.Controls.Add(this.tableLayoutPanel1);
      this.HideOnClose = true;
      this.Name = "FormOscilloscope";
      this.contextMenuStrip1.ResumeLayout(false);
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    internal OxyPlot.WindowsForms.PlotView plot1;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.CheckBox checkBoxLegend;
    private System.Windows.Forms.CheckBox checkBoxFFT;
    private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
    private System.Windows.Forms.ToolStripMenuItem exportAsPNGToolStripMenuItem;
    private System.Windows.Forms.SaveFileDialog saveFileDialog;
    private System.Windows.Forms.ToolStripMenuItem exportAsSVGToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem exportAsCSVToolStripMenuItem;
    private System.ComponentModel.BackgroundWorker backgroundWorker1;
    private System.Windows.Forms.CheckBox checkBox1;
  }
}
