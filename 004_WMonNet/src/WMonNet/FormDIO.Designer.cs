namespace WMonNet
{
    partial class FormDIO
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormDIO));
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.objectListView1 = new BrightIdeasSoftware.ObjectListView();
            this.olvColumnId = new BrightIdeasSoftware.OLVColumn();
            this.olvColumnDescription = new BrightIdeasSoftware.OLVColumn();
            this.olvColumnValue = new BrightIdeasSoftware.OLVColumn();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.objectListView1)).BeginInit();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // objectListView1
            // 
            this.objectListView1.AllColumns.Add(this.olvColumnId);
            this.objectListView1.AllColumns.Add(this.olvColumnDescription);
            this.objectListView1.AllColumns.Add(this.olvColumnValue);
            this.objectListView1.CellEditActivation = BrightIdeasSoftware.ObjectListView.CellEditActivateMode.SingleClick;
            this.objectListView1.CellEditUseWholeCell = false;
            this.objectListView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.olvColumnId,
            this.olvColumnDescription,
            this.olvColumnValue});
            this.objectListView1.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.objectListView1, "objectListView1");
            this.objectListView1.LargeImageList = this.imageList1;
            this.objectListView1.Name = "objectListView1";
            this.objectListView1.ShowGroups = false;
            this.objectListView1.SmallImageList = this.imageList1;
            this.objectListView1.StateImageList = this.imageList1;
            this.objectListView1.UseCompatibleStateImageBehavior = false;
            this.objectListView1.View = System.Windows.Forms.View.Details;
            // 
            // olvColumnId
            // 
            this.olvColumnId.AspectName = "id";
            this.olvColumnId.IsEditable = false;
            resources.ApplyResources(this.olvColumnId, "olvColumnId");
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
            this.olvColumnValue.AspectName = "";
            resources.ApplyResources(this.olvColumnValue, "olvColumnValue");
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "Led0.PNG");
            this.imageList1.Images.SetKeyName(1, "Led1.PNG");
            // 
            // FormDIO
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.objectListView1);
            this.HideOnClose = true;
            this.Name = "FormDIO";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormDIO_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.objectListView1)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Timer timer1;
        private BrightIdeasSoftware.ObjectListView objectListView1;
        private BrightIdeasSoftware.OLVColumn olvColumnDescription;
        private BrightIdeasSoftware.OLVColumn olvColumnValue;
        private System.Windows.Forms.ImageList imageList1;
        private BrightIdeasSoftware.OLVColumn olvColumnId;
    }
}
