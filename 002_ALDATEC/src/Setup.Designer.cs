namespace ALDATEC
{
    partial class Setup
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Codice generato da Progettazione componenti

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Setup));
            this.label11 = new System.Windows.Forms.Label();
            this.maxRPM = new System.Windows.Forms.CustomNumericUpDown();
            this.label12 = new System.Windows.Forms.Label();
            this.minRPM = new System.Windows.Forms.CustomNumericUpDown();
            this.label14 = new System.Windows.Forms.Label();
            this.address = new System.Windows.Forms.CustomNumericUpDown();
            this.label15 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.label22 = new System.Windows.Forms.Label();
            this.StatRes = new System.Windows.Forms.Label();
            this.PmFlux = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.SynchInd = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.FactoryDefault = new System.Windows.Forms.Button();
            this.Auto = new System.Windows.Forms.Button();
            this.Clear_Error_Button = new System.Windows.Forms.Button();
            this.password = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.special = new System.Windows.Forms.TextBox();
            this.reverse = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.MotorSet = new System.Windows.Forms.TextBox();
            this.label26 = new System.Windows.Forms.Label();
            this.LimitMinRPM = new System.Windows.Forms.CustomNumericUpDown();
            this.inputType = new System.Windows.Forms.ComboBox();
            this.label25 = new System.Windows.Forms.Label();
            this.LimitMaxRPM = new System.Windows.Forms.CustomNumericUpDown();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.maxRPM)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.minRPM)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.address)).BeginInit();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.LimitMinRPM)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LimitMaxRPM)).BeginInit();
            this.SuspendLayout();
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // maxRPM
            // 
            resources.ApplyResources(this.maxRPM, "maxRPM");
            this.maxRPM.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.maxRPM.Name = "maxRPM";
            this.maxRPM.ValueChanged += new System.EventHandler(this.maxRPM_ValueChanged);
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // minRPM
            // 
            resources.ApplyResources(this.minRPM, "minRPM");
            this.minRPM.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.minRPM.Name = "minRPM";
            this.minRPM.ValueChanged += new System.EventHandler(this.minRPM_ValueChanged);
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // address
            // 
            resources.ApplyResources(this.address, "address");
            this.address.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.address.Name = "address";
            this.address.ValueChanged += new System.EventHandler(this.address_ValueChanged);
            // 
            // label15
            // 
            resources.ApplyResources(this.label15, "label15");
            this.label15.Name = "label15";
            // 
            // label17
            // 
            resources.ApplyResources(this.label17, "label17");
            this.label17.Name = "label17";
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.label22, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.StatRes, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.PmFlux, 1, 2);
            this.tableLayoutPanel3.Controls.Add(this.label23, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this.SynchInd, 1, 1);
            this.tableLayoutPanel3.Controls.Add(this.label24, 0, 2);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // label22
            // 
            resources.ApplyResources(this.label22, "label22");
            this.label22.Name = "label22";
            // 
            // StatRes
            // 
            resources.ApplyResources(this.StatRes, "StatRes");
            this.StatRes.Name = "StatRes";
            // 
            // PmFlux
            // 
            resources.ApplyResources(this.PmFlux, "PmFlux");
            this.PmFlux.Name = "PmFlux";
            // 
            // label23
            // 
            resources.ApplyResources(this.label23, "label23");
            this.label23.Name = "label23";
            // 
            // SynchInd
            // 
            resources.ApplyResources(this.SynchInd, "SynchInd");
            this.SynchInd.Name = "SynchInd";
            // 
            // label24
            // 
            resources.ApplyResources(this.label24, "label24");
            this.label24.Name = "label24";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel1, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.password, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.minRPM, 3, 7);
            this.tableLayoutPanel2.Controls.Add(this.label12, 2, 7);
            this.tableLayoutPanel2.Controls.Add(this.label3, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.special, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this.reverse, 1, 2);
            this.tableLayoutPanel2.Controls.Add(this.address, 1, 4);
            this.tableLayoutPanel2.Controls.Add(this.label2, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.MotorSet, 1, 6);
            this.tableLayoutPanel2.Controls.Add(this.label14, 0, 4);
            this.tableLayoutPanel2.Controls.Add(this.label15, 0, 6);
            this.tableLayoutPanel2.Controls.Add(this.label26, 0, 7);
            this.tableLayoutPanel2.Controls.Add(this.label17, 0, 3);
            this.tableLayoutPanel2.Controls.Add(this.LimitMinRPM, 1, 7);
            this.tableLayoutPanel2.Controls.Add(this.inputType, 1, 3);
            this.tableLayoutPanel2.Controls.Add(this.label25, 0, 8);
            this.tableLayoutPanel2.Controls.Add(this.LimitMaxRPM, 1, 8);
            this.tableLayoutPanel2.Controls.Add(this.label11, 2, 8);
            this.tableLayoutPanel2.Controls.Add(this.maxRPM, 3, 8);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel2.SetColumnSpan(this.tableLayoutPanel1, 2);
            this.tableLayoutPanel1.Controls.Add(this.FactoryDefault, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.Auto, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.Clear_Error_Button, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 0, 3);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel2.SetRowSpan(this.tableLayoutPanel1, 7);
            // 
            // FactoryDefault
            // 
            resources.ApplyResources(this.FactoryDefault, "FactoryDefault");
            this.FactoryDefault.ForeColor = System.Drawing.Color.Black;
            this.FactoryDefault.Name = "FactoryDefault";
            this.FactoryDefault.UseVisualStyleBackColor = true;
            this.FactoryDefault.Click += new System.EventHandler(this.button1_Click);
            // 
            // Auto
            // 
            resources.ApplyResources(this.Auto, "Auto");
            this.Auto.ForeColor = System.Drawing.Color.Black;
            this.Auto.Name = "Auto";
            this.Auto.UseVisualStyleBackColor = true;
            // 
            // Clear_Error_Button
            // 
            resources.ApplyResources(this.Clear_Error_Button, "Clear_Error_Button");
            this.Clear_Error_Button.ForeColor = System.Drawing.Color.Black;
            this.Clear_Error_Button.Name = "Clear_Error_Button";
            this.Clear_Error_Button.UseVisualStyleBackColor = true;
            // 
            // password
            // 
            resources.ApplyResources(this.password, "password");
            this.password.Name = "password";
            this.password.TextChanged += new System.EventHandler(this.password_TextChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // special
            // 
            resources.ApplyResources(this.special, "special");
            this.special.Name = "special";
            this.special.KeyDown += new System.Windows.Forms.KeyEventHandler(this.special_KeyDown);
            // 
            // reverse
            // 
            resources.ApplyResources(this.reverse, "reverse");
            this.reverse.FormattingEnabled = true;
            this.reverse.Items.AddRange(new object[] {
            resources.GetString("reverse.Items"),
            resources.GetString("reverse.Items1")});
            this.reverse.Name = "reverse";
            this.reverse.SelectedIndexChanged += new System.EventHandler(this.reverse_SelectedIndexChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // MotorSet
            // 
            this.MotorSet.AcceptsReturn = true;
            this.MotorSet.AcceptsTab = true;
            resources.ApplyResources(this.MotorSet, "MotorSet");
            this.MotorSet.Name = "MotorSet";
            this.MotorSet.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MotorSet_KeyDown);
            this.MotorSet.Leave += new System.EventHandler(this.MotorSet_UpdateValue);
            // 
            // label26
            // 
            resources.ApplyResources(this.label26, "label26");
            this.label26.Name = "label26";
            // 
            // LimitMinRPM
            // 
            resources.ApplyResources(this.LimitMinRPM, "LimitMinRPM");
            this.LimitMinRPM.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.LimitMinRPM.Name = "LimitMinRPM";
            this.LimitMinRPM.ValueChanged += new System.EventHandler(this.LimitMinRPM_ValueChanged);
            // 
            // inputType
            // 
            resources.ApplyResources(this.inputType, "inputType");
            this.inputType.FormattingEnabled = true;
            this.inputType.Items.AddRange(new object[] {
            resources.GetString("inputType.Items"),
            resources.GetString("inputType.Items1"),
            resources.GetString("inputType.Items2"),
            resources.GetString("inputType.Items3"),
            resources.GetString("inputType.Items4")});
            this.inputType.Name = "inputType";
            this.inputType.SelectedIndexChanged += new System.EventHandler(this.inputType_SelectedIndexChanged);
            // 
            // label25
            // 
            resources.ApplyResources(this.label25, "label25");
            this.label25.Name = "label25";
            // 
            // LimitMaxRPM
            // 
            resources.ApplyResources(this.LimitMaxRPM, "LimitMaxRPM");
            this.LimitMaxRPM.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.LimitMaxRPM.Name = "LimitMaxRPM";
            this.LimitMaxRPM.ValueChanged += new System.EventHandler(this.LimitMaxRPM_ValueChanged);
            // 
            // timer1
            // 
            this.timer1.Interval = 500;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // Setup
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel2);
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.HideOnClose = true;
            this.Name = "Setup";
            ((System.ComponentModel.ISupportInitialize)(this.maxRPM)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.minRPM)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.address)).EndInit();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.LimitMinRPM)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LimitMaxRPM)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.CustomNumericUpDown maxRPM;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.CustomNumericUpDown minRPM;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.CustomNumericUpDown address;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Button Auto;
        private System.Windows.Forms.Button Clear_Error_Button;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.Label StatRes;
        private System.Windows.Forms.Label SynchInd;
        private System.Windows.Forms.Label PmFlux;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.CustomNumericUpDown LimitMinRPM;
        private System.Windows.Forms.CustomNumericUpDown LimitMaxRPM;
        private System.Windows.Forms.ComboBox inputType;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.TextBox password;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.ComboBox reverse;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button FactoryDefault;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox special;
        private System.Windows.Forms.TextBox MotorSet;
    }
}
