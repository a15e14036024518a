namespace WMonNet
{
    partial class FormAnalog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormAnalog));
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.objectListView1 = new BrightIdeasSoftware.ObjectListView();
            this.olvColumnDescription = new BrightIdeasSoftware.OLVColumn();
            this.olvColumnValue = new BrightIdeasSoftware.OLVColumn();
            this.olvColumnValueHex = new BrightIdeasSoftware.OLVColumn();
            ((System.ComponentModel.ISupportInitialize)(this.objectListView1)).BeginInit();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // objectListView1
            // 
            this.objectListView1.AllColumns.Add(this.olvColumnDescription);
            this.objectListView1.AllColumns.Add(this.olvColumnValue);
            this.objectListView1.AllColumns.Add(this.olvColumnValueHex);
            this.objectListView1.CellEditActivation = BrightIdeasSoftware.ObjectListView.CellEditActivateMode.SingleClick;
            this.objectListView1.CellEditUseWholeCell = false;
            this.objectListView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.olvColumnDescription,
            this.olvColumnValue,
            this.olvColumnValueHex});
            this.objectListView1.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.objectListView1, "objectListView1");
            this.objectListView1.Name = "objectListView1";
            this.objectListView1.ShowGroups = false;
            this.objectListView1.UseCompatibleStateImageBehavior = false;
            this.objectListView1.View = System.Windows.Forms.View.Details;
            // 
            // olvColumnDescription
            // 
            this.olvColumnDescription.AspectName = "descriptor";
            this.olvColumnDescription.FillsFreeSpace = true;
            this.olvColumnDescription.IsEditable = false;
            resources.ApplyResources(this.olvColumnDescription, "olvColumnDescription");
            // 
            // olvColumnValue
            // 
            this.olvColumnValue.AspectName = "value";
            resources.ApplyResources(this.olvColumnValue, "olvColumnValue");
            // 
            // olvColumnValueHex
            // 
            this.olvColumnValueHex.AspectName = "value";
            this.olvColumnValueHex.AspectToStringFormat = "{0,8:X}";
            resources.ApplyResources(this.olvColumnValueHex, "olvColumnValueHex");
            // 
            // FormAnalog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.objectListView1);
            this.HideOnClose = true;
            this.Name = "FormAnalog";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormAnalog_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.objectListView1)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Timer timer1;
        private BrightIdeasSoftware.ObjectListView objectListView1;
        private BrightIdeasSoftware.OLVColumn olvColumnDescription;
        private BrightIdeasSoftware.OLVColumn olvColumnValue;
        private BrightIdeasSoftware.OLVColumn olvColumnValueHex;
    }
}
