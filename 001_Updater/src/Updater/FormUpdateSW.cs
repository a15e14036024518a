using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Updater
{
    public partial class FormUpdateSW : Form
    {
        public int Address { get; set; } = 1;
        public int Speed { get; set; } = 115200;
        public COMPortInfo Serial { get; set; }

        public FormUpdateSW()
        {
            InitializeComponent();
        }

        private void FormUpdateSW_Load(object sender, EventArgs e)
        {
            comboBoxPort.DataSource = COMPortInfo.GetCOMPortsInfo();
            if (Serial != null)
                comboBoxPort.SelectedItem = Serial;
            comboBoxSpeed.Text = Speed.ToString();
            numericUpDownUnit.Value = Address;
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            if (openFileDialog1.ShowDialog(this) == DialogResult.OK)
                textBoxFile.Text = openFileDialog1.FileName;
        }

        private async void buttonSend_Click(object sender, EventArgs e)
        {
            Serial = comboBoxPort.SelectedItem as COMPortInfo;
            Speed = int.Parse(comboBoxSpeed.Text);
            Address = (int)numericUpDownUnit.Value;
            string fileName = textBoxFile.Text;

            buttonSend.Enabled = false;
            string result = await Task.Run(() => SendFile(fileName));
            buttonSend.Enabled = true;
            MessageBox.Show(this, result, Text);
        }

        /// <summary>
        /// Restarts the unit into its loader, moves the line to 115200 (the loader's speed, Mod8.Open's
        /// default) when Speed differs, sends the file and starts the application. Returns the failing
        /// step's MOD8_ERROR, or the start result, as text for the user.
        /// </summary>
        public string SendFile(string fileName)
        {
            using (var mod8 = new Mod8())
            {
                try
                {
                    mod8.Open(Serial.Name, Speed);
                    int res = mod8.Restart(Address, Mod8.LOADER_SUBUNIT);
                    if (res != 0)
                        return "Restart: " + (Mod8.MOD8_ERROR)res;

                    if (Speed != 115200)
                    {
                        res = mod8.ChangeSpeed(Address, Mod8.LOADER_SUBUNIT, 115200);
                        if (res != 0)
                            return "Change speed: " + (Mod8.MOD8_ERROR)res;
                        mod8.Open(Serial.Name);
                    }

                    mod8.SendSxFile(Address, Mod8.LOADER_SUBUNIT, fileName, Path.GetFileName(fileName), Mod8_Progress);
                    return "Start application: " + (Mod8.MOD8_ERROR)mod8.StartApplication(Address, Mod8.LOADER_SUBUNIT);
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }
        }

        private void Mod8_Progress(object sender, ProgressEventArgs e)
        {
            // 0 of 0 lines (an empty file) comes as NaN percent: 0 %.
            progressBar1.Invoke((Action)(() => progressBar1.Value = float.IsNaN(e.Percent) ? 0 : (int)e.Percent));
        }
    }
}
