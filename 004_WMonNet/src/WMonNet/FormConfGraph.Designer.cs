using System.ComponentModel;
using System.Windows.Forms;

namespace WMonNet
{
    public partial class FormConfGraph
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(FormConfGraph));
            comboBox1 = new GroupedComboBox();
            label1 = new Label();
            label2 = new Label();
            comboBox2 = new GroupedComboBox();
            label3 = new Label();
            comboBox3 = new GroupedComboBox();
            label4 = new Label();
            comboBox4 = new GroupedComboBox();
            checkBox1 = new CheckBox();
            buttonOk = new Button();
            label5 = new Label();
            numericUpDown1 = new NumericUpDown();
            numericUpDown2 = new NumericUpDown();
            numericUpDown3 = new NumericUpDown();
            numericUpDown4 = new NumericUpDown();
            tableLayoutPanel1 = new TableLayoutPanel();
            label11 = new Label();
            comboBox8 = new GroupedComboBox();
            numericUpDown8 = new NumericUpDown();
            label7 = new Label();
            comboBox6 = new GroupedComboBox();
            label6 = new Label();
            comboBox5 = new GroupedComboBox();
            numericUpDown6 = new NumericUpDown();
            numericUpDown5 = new NumericUpDown();
            label10 = new Label();
            comboBox7 = new GroupedComboBox();
            numericUpDown7 = new NumericUpDown();
            tabControl1 = new TabControl();
            tabPage1 = new TabPage();
            tableLayoutPanel3 = new TableLayoutPanel();
            label8 = new Label();
            label9 = new Label();
            pollingInterval = new CustomNumericUpDown();
            checkBox2 = new CheckBox();
            tabPage2 = new TabPage();
            ((ISupportInitialize)numericUpDown1).BeginInit();
            ((ISupportInitialize)numericUpDown2).BeginInit();
            ((ISupportInitialize)numericUpDown3).BeginInit();
            ((ISupportInitialize)numericUpDown4).BeginInit();
            tableLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)numericUpDown8).BeginInit();
            ((ISupportInitialize)numericUpDown6).BeginInit();
            ((ISupportInitialize)numericUpDown5).BeginInit();
            ((ISupportInitialize)numericUpDown7).BeginInit();
            tabControl1.SuspendLayout();
            tabPage1.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            ((ISupportInitialize)pollingInterval).BeginInit();
            tabPage2.SuspendLayout();
            SuspendLayout();
            // 
            // comboBox1
            // 
            resources.ApplyResources(comboBox1, "comboBox1");
            comboBox1.DataSource = null;
            comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox1.FormattingEnabled = true;
            comboBox1.Name = "comboBox1";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // comboBox2
            // 
            resources.ApplyResources(comboBox2, "comboBox2");
            comboBox2.DataSource = null;
            comboBox2.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox2.FormattingEnabled = true;
            comboBox2.Name = "comboBox2";
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // comboBox3
            // 
            resources.ApplyResources(comboBox3, "comboBox3");
            comboBox3.DataSource = null;
            comboBox3.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox3.FormattingEnabled = true;
            comboBox3.Name = "comboBox3";
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // comboBox4
            // 
            resources.ApplyResources(comboBox4, "comboBox4");
            comboBox4.DataSource = null;
            comboBox4.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox4.FormattingEnabled = true;
            comboBox4.Name = "comboBox4";
            // 
            // checkBox1
            // 
            resources.ApplyResources(checkBox1, "checkBox1");
            checkBox1.Name = "checkBox1";
            checkBox1.UseVisualStyleBackColor = true;
            // 
            // buttonOk
            // 
            resources.ApplyResources(buttonOk, "buttonOk");
            buttonOk.Name = "buttonOk";
            buttonOk.UseVisualStyleBackColor = true;
            buttonOk.Click += buttonOk_Click;
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // numericUpDown1
            // 
            resources.ApplyResources(numericUpDown1, "numericUpDown1");
            numericUpDown1.DecimalPlaces = 2;
            numericUpDown1.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            numericUpDown1.Name = "numericUpDown1";
            // 
            // numericUpDown2
            // 
            resources.ApplyResources(numericUpDown2, "numericUpDown2");
            numericUpDown2.DecimalPlaces = 2;
            numericUpDown2.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            numericUpDown2.Name = "numericUpDown2";
            // 
            // numericUpDown3
            // 
            resources.ApplyResources(numericUpDown3, "numericUpDown3");
            numericUpDown3.DecimalPlaces = 2;
            numericUpDown3.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            numericUpDown3.Name = "numericUpDown3";
            // 
            // numericUpDown4
            // 
            resources.ApplyResources(numericUpDown4, "numericUpDown4");
            numericUpDown4.DecimalPlaces = 2;
            numericUpDown4.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            numericUpDown4.Name = "numericUpDown4";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(label11, 0, 8);
            tableLayoutPanel1.Controls.Add(comboBox8, 1, 8);
            tableLayoutPanel1.Controls.Add(numericUpDown8, 2, 8);
            tableLayoutPanel1.Controls.Add(label7, 0, 6);
            tableLayoutPanel1.Controls.Add(comboBox6, 1, 6);
            tableLayoutPanel1.Controls.Add(label6, 0, 5);
            tableLayoutPanel1.Controls.Add(label4, 0, 4);
            tableLayoutPanel1.Controls.Add(label3, 0, 3);
            tableLayoutPanel1.Controls.Add(label2, 0, 2);
            tableLayoutPanel1.Controls.Add(label1, 0, 1);
            tableLayoutPanel1.Controls.Add(comboBox5, 1, 5);
            tableLayoutPanel1.Controls.Add(comboBox4, 1, 4);
            tableLayoutPanel1.Controls.Add(comboBox3, 1, 3);
            tableLayoutPanel1.Controls.Add(comboBox2, 1, 2);
            tableLayoutPanel1.Controls.Add(comboBox1, 1, 1);
            tableLayoutPanel1.Controls.Add(checkBox1, 1, 0);
            tableLayoutPanel1.Controls.Add(numericUpDown6, 2, 6);
            tableLayoutPanel1.Controls.Add(numericUpDown5, 2, 5);
            tableLayoutPanel1.Controls.Add(numericUpDown4, 2, 4);
            tableLayoutPanel1.Controls.Add(numericUpDown3, 2, 3);
            tableLayoutPanel1.Controls.Add(numericUpDown2, 2, 2);
            tableLayoutPanel1.Controls.Add(numericUpDown1, 2, 1);
            tableLayoutPanel1.Controls.Add(label5, 2, 0);
            tableLayoutPanel1.Controls.Add(label10, 0, 7);
            tableLayoutPanel1.Controls.Add(comboBox7, 1, 7);
            tableLayoutPanel1.Controls.Add(numericUpDown7, 2, 7);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // label11
            // 
            resources.ApplyResources(label11, "label11");
            label11.Name = "label11";
            // 
            // comboBox8
            // 
            resources.ApplyResources(comboBox8, "comboBox8");
            comboBox8.DataSource = null;
            comboBox8.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox8.FormattingEnabled = true;
            comboBox8.Name = "comboBox8";
            // 
            // numericUpDown8
            // 
            resources.ApplyResources(numericUpDown8, "numericUpDown8");
            numericUpDown8.DecimalPlaces = 2;
            numericUpDown8.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            numericUpDown8.Name = "numericUpDown8";
            // 
            // label7
            // 
            resources.ApplyResources(label7, "label7");
            label7.Name = "label7";
            // 
            // comboBox6
            // 
            resources.ApplyResources(comboBox6, "comboBox6");
            comboBox6.DataSource = null;
            comboBox6.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox6.FormattingEnabled = true;
            comboBox6.Name = "comboBox6";
            // 
            // label6
            // 
            resources.ApplyResources(label6, "label6");
            label6.Name = "label6";
            // 
            // comboBox5
            // 
            resources.ApplyResources(comboBox5, "comboBox5");
            comboBox5.DataSource = null;
            comboBox5.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox5.FormattingEnabled = true;
            comboBox5.Name = "comboBox5";
            // 
            // numericUpDown6
            // 
            resources.ApplyResources(numericUpDown6, "numericUpDown6");
            numericUpDown6.DecimalPlaces = 2;
            numericUpDown6.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            numericUpDown6.Name = "numericUpDown6";
            // 
            // numericUpDown5
            // 
            resources.ApplyResources(numericUpDown5, "numericUpDown5");
            numericUpDown5.DecimalPlaces = 2;
            numericUpDown5.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            numericUpDown5.Name = "numericUpDown5";
            // 
            // label10
            // 
            resources.ApplyResources(label10, "label10");
            label10.Name = "label10";
            // 
            // comboBox7
            // 
            resources.ApplyResources(comboBox7, "comboBox7");
            comboBox7.DataSource = null;
            comboBox7.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox7.FormattingEnabled = true;
            comboBox7.Name = "comboBox7";
            // 
            // numericUpDown7
            // 
            resources.ApplyResources(numericUpDown7, "numericUpDown7");
            numericUpDown7.DecimalPlaces = 2;
            numericUpDown7.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            numericUpDown7.Name = "numericUpDown7";
            // 
            // tabControl1
            // 
            tabControl1.Controls.Add(tabPage1);
            tabControl1.Controls.Add(tabPage2);
            resources.ApplyResources(tabControl1, "tabControl1");
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            tabPage1.Controls.Add(tableLayoutPanel3);
            resources.ApplyResources(tabPage1, "tabPage1");
            tabPage1.Name = "tabPage1";
            tabPage1.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(tableLayoutPanel3, "tableLayoutPanel3");
            tableLayoutPanel3.Controls.Add(label8, 0, 0);
            tableLayoutPanel3.Controls.Add(label9, 2, 0);
            tableLayoutPanel3.Controls.Add(pollingInterval, 1, 0);
            tableLayoutPanel3.Controls.Add(checkBox2, 0, 1);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // label8
            // 
            resources.ApplyResources(label8, "label8");
            label8.Name = "label8";
            // 
            // label9
            // 
            resources.ApplyResources(label9, "label9");
            label9.Name = "label9";
            // 
            // pollingInterval
            // 
            resources.ApplyResources(pollingInterval, "pollingInterval");
            pollingInterval.Maximum = new decimal(new int[] { 60000, 0, 0, 0 });
            pollingInterval.Name = "pollingInterval";
            // 
            // checkBox2
            // 
            resources.ApplyResources(checkBox2, "checkBox2");
            tableLayoutPanel3.SetColumnSpan(checkBox2, 3);
            checkBox2.Checked = Properties.Settings.Default.MatchBoardVersion;
            checkBox2.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::WMonNet.Properties.Settings.Default, "MatchBoardVersion", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            checkBox2.Name = "checkBox2";
            checkBox2.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            tabPage2.Controls.Add(tableLayoutPanel1);
            resources.ApplyResources(tabPage2, "tabPage2");
            tabPage2.Name = "tabPage2";
            tabPage2.UseVisualStyleBackColor = true;
            // 
            // FormConfGraph
            // 
            AcceptButton = buttonOk;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(buttonOk);
            Controls.Add(tabControl1);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Name = "FormConfGraph";
            ((ISupportInitialize)numericUpDown1).EndInit();
            ((ISupportInitialize)numericUpDown2).EndInit();
            ((ISupportInitialize)numericUpDown3).EndInit();
            ((ISupportInitialize)numericUpDown4).EndInit();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ((ISupportInitialize)numericUpDown8).EndInit();
            ((ISupportInitialize)numericUpDown6).EndInit();
            ((ISupportInitialize)numericUpDown5).EndInit();
            ((ISupportInitialize)numericUpDown7).EndInit();
            tabControl1.ResumeLayout(false);
            tabPage1.ResumeLayout(false);
            tabPage1.PerformLayout();
            tableLayoutPanel3.ResumeLayout(false);
            tableLayoutPanel3.PerformLayout();
            ((ISupportInitialize)pollingInterval).EndInit();
            tabPage2.ResumeLayout(false);
            tabPage2.PerformLayout();
            ResumeLayout(false);
        }

        #endregion

        private GroupedComboBox comboBox1;
        private Label label1;
        private Label label2;
        private GroupedComboBox comboBox2;
        private Label label3;
        private GroupedComboBox comboBox3;
        private Label label4;
        private GroupedComboBox comboBox4;
        private CheckBox checkBox1;
        private Button buttonOk;
        private Label label5;
        private NumericUpDown numericUpDown1;
        private NumericUpDown numericUpDown2;
        private NumericUpDown numericUpDown3;
        private NumericUpDown numericUpDown4;
        private TableLayoutPanel tableLayoutPanel1;
        private NumericUpDown numericUpDown6;
        private NumericUpDown numericUpDown5;
        private GroupedComboBox comboBox6;
        private Label label7;
        private Label label6;
        private GroupedComboBox comboBox5;
        private Label label11;
        private GroupedComboBox comboBox8;
        private NumericUpDown numericUpDown8;
        private Label label10;
        private GroupedComboBox comboBox7;
        private NumericUpDown numericUpDown7;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TableLayoutPanel tableLayoutPanel3;
        private Label label8;
        private Label label9;
        private CustomNumericUpDown pollingInterval;
        private CheckBox checkBox2;
        private TabPage tabPage2;
    }
}
