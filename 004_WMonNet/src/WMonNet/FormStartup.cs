/*
 * A modal dialog that asks the user to pick one board. The combo box lists board names in the same
 * order as the given list, so IdxBoard can be used to index that list. The index starts at 0 and
 * is copied from the combo box in FormClosing, and the caller reads it after the dialog closes. An
 * empty list makes the constructor throw, because SelectedIndex 0 is out of range.
 */
namespace WMonNet
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class FormStartup : Form
    {
        private int idxBoard;

        private IContainer components;

        private ComboBox comboBox1;
        private Button buttonOK;
        public int IdxBoard
        {
            get
            {
                return this.idxBoard;
            }
        }

        public FormStartup(IList<TBoard> boards)
        {
            this.idxBoard = 0;
            this.InitializeComponent();
            foreach (TBoard b in boards)
            {
                comboBox1.Items.Add(b.name);
            }
            // Preselects the first board so that closing without a change still yields index 0.
            comboBox1.SelectedIndex = 0;
        }

        private void FormStartup_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The selection is captured when the form closes, so IdxBoard holds the last selection
            // however the dialog was closed.
            this.idxBoard = comboBox1.SelectedIndex;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(WMonNet.FormStartup));
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            resources.ApplyResources(this.comboBox1, "comboBox1");
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Name = "comboBox1";
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.button1_Click);
            resources.ApplyResources(this, "$this");
            this.AcceptButton = this.buttonOK;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.comboBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "FormStartup";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormStartup_FormClosing);
            this.ResumeLayout(false);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form closes it, which runs FormStartup_FormClosing
            // and records the index.
            DialogResult = DialogResult.OK;

        }
    }
}
