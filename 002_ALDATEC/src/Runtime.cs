/*
 * Shows live drive readings from an inverter board in a dockable panel, and lets the user send a
 * speed reference or a zero speed. Init binds the panel to an Inverter instance. Initialize then
 * attaches one PropertyChanged handler per displayed variable, and each handler refreshes its
 * label or LED on the UI thread; a connection-change handler refreshes them all at once. A 500 ms
 * timer computes power from d/q axis currents and voltages and builds the status text from error
 * and status codes. Until the board is initialized, open and visible, the timer blanks every
 * readout instead.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using PcProtLibrary;
using System.Windows.Forms;
using WMonNet;
using WMonNet.Controller;
using Newtonsoft.Json;

namespace ALDATEC
{
    /// <summary>
    /// Implements IPluginContent so a host can query where to dock the panel (right side, bottom
    /// alignment, order 1) and what user level it needs.
    /// </summary>
    public class Runtime : WeifenLuo.WinFormsUI.Docking.DockContent, IPluginContent
    {

        /// <summary>
        /// Null until Init runs, so the board property also returns null before then.
        /// </summary>
        private Inverter inverter;
        public Runtime()
        {
            // Must run first so pictureBoxLogo exists before its designer image is replaced below.
            InitializeComponent();

            //Load logo
            Image img = ApplicationUtils.LoadLogo();
            // When LoadLogo returns null, the logo set in InitializeComponent stays in place.
            if (img != null)
            {
                // Disposes the designer image before replacing it, so its GDI resources are not
                // left behind.
                if (pictureBoxLogo.Image != null) pictureBoxLogo.Image.Dispose();
                pictureBoxLogo.Image = img;
            }
        }


        /// <summary>
        /// Reads through the inverter on each access. The timer checks it for null, but the Find
        /// overloads and click handlers dereference it directly.
        /// </summary>
        private Board board { get => inverter == null ? null : inverter.Board; }

        /// <summary>
        /// Returns the first entry in board.parList that is flagged as a parameter and whose idVar
        /// equals the enum's integer value, or null if there is none.
        /// </summary>
        private GesVar Find(IDPars var)
        {
            return board.parList.FirstOrDefault(delegate (GesVar i)
            {
                return i.IsParameter && i.idVar == (int)var;
            });
        }

        /// <summary>
        /// Same lookup as above, but over board.varList and for entries not flagged as parameters;
        /// the timer uses it for the d/q and power variables.
        /// </summary>
        private GesVar Find(IDVars var)
        {
            return board.varList.FirstOrDefault(delegate (GesVar i)
            {
                return !i.IsParameter && i.idVar == (int)var;
            });
        }

        /// <summary>
        /// 
        /// IPluginContent
        /// 
        /// </summary>

        public WeifenLuo.WinFormsUI.Docking.DockContent Page
        {
            get
            {
                return this;
            }
        }

        public WeifenLuo.WinFormsUI.Docking.DockState Position
        {
            get
            {
                return WeifenLuo.WinFormsUI.Docking.DockState.DockRight;
            }
        }

        public WeifenLuo.WinFormsUI.Docking.DockAlignment? Align
        {
            get
            {
                return WeifenLuo.WinFormsUI.Docking.DockAlignment.Bottom;
            }
        }

        public int Order
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Level 0 lets any user open the panel; CurrentUserLevel is only stored here.
        /// </summary>
        public int MinimumUserLevel { get => 0; }
        public int CurrentUserLevel { get; set; }

        /// <summary>
        /// The inverter must be assigned before Initialize runs, because Initialize looks up
        /// variables through it. If the board is already initialized, handlers are attached at
        /// once; the BoardInitialized subscription covers a board that finishes initializing later.
        /// </summary>
        public void Init(TBoard dscBoard, Board board)
        {
            inverter = Inverter.GetInstance(dscBoard, board);
            if (board.initialized) Initialize(this, EventArgs.Empty);
            board.BoardInitialized += Initialize;
            // On each connection change, every label and LED is refreshed from current values,
            // without relying on per-variable events. No handler is attached when the board has no
            // protocol.
            if (board.Protocol != null) board.Protocol.ConnectionChanged += delegate (object sender, ConnectionEventArgs e)
            {
                Update(VBus, IDVars.VBus, "V", "N1");
                // VBus3 shows the bus voltage divided by √2; for example, 565.7 becomes "400.0 V".
                UpdateSQRT2(VBus3, IDVars.VBus, "V", "N1");
                Update(Vpeak, IDVars.Voltage, "V", "N1");
                Update(Ipeak, IDVars.Current, "A", "N2");
                Update(TargetRPM, IDVars.TargetRPM, "rpm", "N1");
                Update(MeasuredRPM, IDVars.CurrentRPM, "rpm", "N1");
                Update(TempMotor, IDVars.TemperatureMotor, "ºC", "N1");
                Update(TempModule, IDVars.TemperatureIGBT, "ºC", "N1");
                Update(analogInput, IDVars.AnalogInput, "V", "N1");
                // With an empty unit and no format, the text is the raw value followed by a single
                // trailing space.
                Update(Error1, IDVars.Error1, string.Empty);
                Update(Error2, IDVars.Error2, string.Empty);
                Update(ledStart, (uint)DInputValue.LedStart);
                Update(ledReverse, (uint)DInputValue.LedReverse);
            };
        }

        /// <summary>
        /// Reads the digital input word and lights the LED when any bit in the mask is set. For
        /// example, a value of 5 with mask 4 gives 5 &amp; 4 = 4, so the LED is on; with mask 2 it
        /// is off. The value is truncated to uint first. If the variable is missing, the LED keeps
        /// its state.
        /// </summary>
        private void Update(Led control, uint mask)
        {
            // Invoke blocks the calling thread until the UI thread has run the same overload
            // again.
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)delegate
                {
                    Update(control, mask);
                });
            }
            else
            {
                GesVar var = inverter.Find(IDVars.DigitalInput);
                if (var != null)
                {
                    // Assumes PrintableValue is non-negative and fits in uint; the bitwise test
                    // only works on whole numbers.
                    control.On = ((uint)var.PrintableValue & mask) != 0;
                }
            }
        }

        /// <summary>
        /// Builds the format string at run time; for example, formatter "N1" gives "{0:N1} {1}", so
        /// 230.456 with "V" shows "230.5 V", using the current culture's separators. A missing
        /// variable clears the label.
        /// </summary>
        private void Update(Label control, IDVars par, string measure, string formatter = null)
        {
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)delegate
                {
                    Update(control, par, measure, formatter);
                });
            }
            else
            {
                GesVar var = inverter.Find(par);
                if (var == null) control.Text = string.Empty;
                else if (formatter == null) control.Text = string.Format("{0} {1}", var.PrintableValue, measure);
                else control.Text = string.Format("{0:" + formatter + "} {1}", var.PrintableValue, measure);
            }
        }

        /// <summary>
        /// Same as Update, but divides the value by √2 before formatting.
        /// </summary>
        private void UpdateSQRT2(Label control, IDVars par, string measure, string formatter = null)
        {
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)delegate
                {
                    UpdateSQRT2(control, par, measure, formatter);
                });
            }
            else
            {
                GesVar var = inverter.Find(par);
                if (var == null) control.Text = string.Empty;
                else if (formatter == null) control.Text = string.Format("{0} {1}", var.PrintableValue / Math.Sqrt(2), measure);
                else control.Text = string.Format("{0:" + formatter + "} {1}", var.PrintableValue / Math.Sqrt(2), measure);
            }
        }

        /// <summary>
        /// Runs on the UI thread via Invoke. Each handler looks its variable up again by id rather
        /// than using the event sender. Variables missing from the board get no handler, so their
        /// labels change only on connection changes or when the timer blanks them.
        /// </summary>
        private void Initialize(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)delegate
                {
                    Initialize(sender, e);
                });
            }
            else
            {
                GesVar var;
                var = inverter.Find(IDVars.VBus);
                // The handlers are never removed, so they live as long as the variable objects do.
                if (var != null) var.PropertyChanged += delegate (object s, PropertyChangedEventArgs ev)
                {
                    Update(VBus, IDVars.VBus, "V", "N1");
                };
                // VBus gets a second handler to feed the √2-scaled label.
                var = inverter.Find(IDVars.VBus);
                if (var != null) var.PropertyChanged += delegate (object s, PropertyChangedEventArgs ev)
                {
                    UpdateSQRT2(VBus3, IDVars.VBus, "V", "N1");
                };
                var = inverter.Find(IDVars.Voltage);
                if (var != null) var.PropertyChanged += delegate (object s, PropertyChangedEventArgs ev)
                {
                    Update(Vpeak, IDVars.Voltage, "V", "N1");
                };
                var = inverter.Find(IDVars.Current);
                if (var != null) var.PropertyChanged += delegate (object s, PropertyChangedEventArgs ev)
                {
                    Update(Ipeak, IDVars.Current, "A", "N2");
                };
                var = inverter.Find(IDVars.TargetRPM);
                if (var != null) var.PropertyChanged += delegate (object s, PropertyChangedEventArgs ev)
                {
                    Update(TargetRPM, IDVars.TargetRPM, "rpm", "N1");
                };
                var = inverter.Find(IDVars.CurrentRPM);
                if (var != null) var.PropertyChanged += delegate (object s, PropertyChangedEventArgs ev)
                {
                    Update(MeasuredRPM, IDVars.CurrentRPM, "rpm", "N1");
                };
                var = inverter.Find(IDVars.TemperatureMotor);
                if (var != null) var.PropertyChanged += delegate (object s, PropertyChangedEventArgs ev)
                {
                    Update(TempMotor, IDVars.TemperatureMotor, "ºC", "N1");
                };
                var = inverter.Find(IDVars.TemperatureIGBT);
                if (var != null) var.PropertyChanged += delegate (object s, PropertyChangedEventArgs ev)
                {
                    Update(TempModule, IDVars.TemperatureIGBT, "ºC", "N1");
                };
                var = inverter.Find(IDVars.AnalogInput);
                if (var != null) var.PropertyChanged += (s, ev) => Update(analogInput, IDVars.AnalogInput, "V", "N1");
                var = inverter.Find(IDVars.Error1);
                if (var != null) var.PropertyChanged += (s, ev) => Update(Error1, IDVars.Error1, string.Empty);
                var = inverter.Find(IDVars.Error2);
                if (var != null) var.PropertyChanged += (s, ev) => Update(Error2, IDVars.Error2, string.Empty);
                // DigitalInput also gets two handlers, one per LED, each testing its own mask bit.
                var = inverter.Find(IDVars.DigitalInput);
                if (var != null) var.PropertyChanged += (s, ev) => Update(ledStart, (uint)DInputValue.LedStart);
                var = inverter.Find(IDVars.DigitalInput);
                if (var != null) var.PropertyChanged += (s, ev) => Update(ledReverse, (uint)DInputValue.LedReverse);
            }
        }

        /// <summary>
        /// Writes a zero speed reference, the same as Stop_Click.
        /// </summary>
        private void buttonStop_Click(object sender, EventArgs e)
        {
            GesVar sp = GetSpeed();
            sp.setPrintableValue(0);
            board.Protocol.Write(board.DeviceId, sp);
        }

        /// <summary>
        /// Builds a fresh SpeedReference parameter object with a 0.1 multiplier on each call.
        /// Because it is not taken from board.parList, writing it leaves the board's list entries
        /// unchanged.
        /// </summary>
        private static GesVar GetSpeed()
        {
            GesVar sp = new GesVar((int)IDPars.SpeedReference);
            sp.IsParameter = true;
            sp.Multiplier = 0.1;
            return sp;
        }

        /// <summary>
        /// Fires every 500 ms. It skips all work and shows dashes unless the board exists, is
        /// initialized, and has an open protocol, and the panel is visible.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (board != null && board.initialized && board.Protocol != null && board.Protocol.Opened && Visible)
            {
                GesVar varD_Current = Find(IDVars.D_Current);
                GesVar varQ_Current = Find(IDVars.Q_Current);
                GesVar varD_Voltage = Find(IDVars.D_Voltage);
                GesVar varQ_Voltage = Find(IDVars.Q_Voltage);

                double qAxisPower = 0;
                double dAxisPower = 0;

                // Q-axis power = Iq × Vq × 3/2. For example, 10 A and 20 V give "300.0 W". The P
                // label and its caption show only when both variables exist and are marked
                // visible.
                if (varQ_Current != null && varQ_Voltage != null && varQ_Current.Visible && varQ_Voltage.Visible)
                {
                    qAxisPower = varQ_Current.PrintableValue * varQ_Voltage.PrintableValue * 3 / 2; P.Text = string.Format("{0:N1} W", qAxisPower);
                }
                P.Visible = labelP.Visible = (varQ_Current != null && varQ_Voltage != null && varQ_Current.Visible && varQ_Voltage.Visible);

                // The d-axis product is computed the same way and shown in the Q label.
                if (varD_Current != null && varD_Voltage != null && varD_Current.Visible && varD_Voltage.Visible)
                {
                    dAxisPower = varD_Current.PrintableValue * varD_Voltage.PrintableValue * 3 / 2; Q.Text = string.Format("{0:N1} W", dAxisPower);
                }
                Q.Visible = labelQ.Visible = (varD_Current != null && varD_Voltage != null && varD_Current.Visible && varD_Voltage.Visible);

                // When both axes are available, total power is √(P² + Q²); for example, 300 and
                // 400 give "500.0 W". Otherwise the board's own Power variable is used, and if it
                // is absent or hidden the row is hidden.
                if (varD_Current != null && varD_Voltage != null && varD_Current.Visible && varD_Voltage.Visible && varQ_Current != null && varQ_Voltage != null && varQ_Current.Visible && varQ_Voltage.Visible)
                {
                    Power.Text = string.Format("{0:N1} W", Math.Sqrt(qAxisPower * qAxisPower + dAxisPower * dAxisPower));
                    Power.Visible = labelPower.Visible = true;
                }
                else
                {
                    GesVar var = Find(IDVars.Power);
                    if (var != null && var.Visible)
                    {
                        Power.Text = string.Format("{0:N1} W", var.PrintableValue);
                        Power.Visible = labelPower.Visible = true;
                    }
                    else Power.Visible = labelPower.Visible = false;
                }

                GesVar v_e1 = inverter.Find(IDVars.Error1);
                GesVar v_e2 = inverter.Find(IDVars.Error2);
                GesVar status = inverter.Status;

                // A missing error variable counts as 0, meaning no error.
                int e1 = v_e1 == null ? 0 : (int)v_e1.PrintableValue;
                int e2 = v_e2 == null ? 0 : (int)v_e2.PrintableValue;
                // A nonzero Error1 overrides the status with red error text from the inverter;
                // only Error1 selects the branch.
                switch (e1)
                {
                    case 0:
                        {
                            this.status.ForeColor = Color.Blue;

                            // A missing status variable maps to 0 ("Stopped"), but the label is
                            // hidden below anyway. A code not listed here leaves the previous text
                            // in place.
                            int st = status == null ? 0 : (int)status.PrintableValue;
                            switch (st)
                            {
                                case 0: this.status.Text = "Stopped"; break;
                                case 0x0004: this.status.Text = "Ramp"; break;
                                case 0x0084: this.status.Text = "Braking"; break;
                                case 0x0006:
                                    // When the inverter reports a derating reason, it is appended,
                                    // giving "Running - " followed by the reason.
                                    string derating = inverter.Derating;
                                    if (string.IsNullOrEmpty(derating))
                                        this.status.Text = "Running";
                                    else this.status.Text = string.Format("Running - {0}", derating);
                                    break;
                                case 0x0097: this.status.Text = "Stopped + brake"; break;
                            }
                            this.status.Visible = status != null;
                            break;
                        }
                    default:
                        this.status.ForeColor = Color.Red;
                        this.status.Text = inverter.Error;
                        this.status.Visible = true;
                        break;
                }
            }
            else
            {
                // Replaces every readout with dashes and turns off both LEDs, overwriting whatever
                // the change handlers last wrote.
                VBus3.Text = "-----";
                VBus.Text = "-----";
                P.Text = "-----";
                Q.Text = "-----";
                Power.Text = "-----";
                Vpeak.Text = "-----";
                Ipeak.Text = "-----";
                TargetRPM.Text = "-----";
                MeasuredRPM.Text = "-----";
                TempMotor.Text = "-----";
                TempModule.Text = "-----";
                analogInput.Text = "-----";
                Error1.Text = "-----";
                Error2.Text = "-----";
                status.Visible = false;
                ledStart.On = false;
                ledReverse.On = false;
            }
        }

        /// <summary>
        /// Does nothing if the text does not parse. Otherwise the value is clamped by rewriting the
        /// text box, so the user sees what is sent. For example, with MaxSpeed 3000, an entry of
        /// 3500 becomes "3000" and 3000 is written. Each Parse reads the rewritten text.
        /// </summary>
        private void SpeedSet_Click(object sender, EventArgs e)
        {
            double value;
            // Invariant culture makes '.' the decimal separator, matching the only separator the
            // key filter allows.
            if (!double.TryParse(setRPM.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)) return;
            GesVar sp = GetSpeed();
            if (double.Parse(setRPM.Text, CultureInfo.InvariantCulture) < inverter.MinSpeed)
            {
                setRPM.Text = inverter.MinSpeed.ToString(CultureInfo.InvariantCulture);
            }
            if (double.Parse(setRPM.Text, CultureInfo.InvariantCulture) > inverter.MaxSpeed)
            {
                setRPM.Text = inverter.MaxSpeed.ToString(CultureInfo.InvariantCulture);
            }
            // setPrintableValue rounds to the nearest 0.1 step.
            sp.setPrintableValue(double.Parse(setRPM.Text, CultureInfo.InvariantCulture));
            board.Protocol.Write(board.DeviceId, sp);
        }

        /// <summary>
        /// Wired to the Stop button; writes a speed reference of 0.
        /// </summary>
        private void Stop_Click(object sender, EventArgs e)
        {
            GesVar sp = GetSpeed();
            sp.setPrintableValue(0);
            board.Protocol.Write(board.DeviceId, sp);
        }

        /// <summary>
        /// Text pasted into the box skips this filter; SpeedSet_Click's TryParse still rejects text
        /// that does not parse.
        /// </summary>
        private void textBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Lets through control keys (Backspace, Enter), digits and '.', and drops every other
            // character.
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && e.KeyChar != '.')
            {
                e.Handled = true;
            }

            // only allow one decimal point
            if (e.KeyChar == '.' && (sender as TextBox).Text.IndexOf('.') > -1)
            {
                e.Handled = true;
            }

            // Enter is a control character, so it passes the first check. Marking it handled keeps
            // it out of the text, and the current value is then sent as if SpeedSet were clicked.
            if (e.KeyChar == '\n' || e.KeyChar == '\r')
            {
                e.Handled = true;
                this.SpeedSet_Click(sender, e);
            }
        }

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
            // The container owns timer1, so disposing it stops the ticks.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The timer is enabled here with a 500 ms interval, so ticks start at
        /// construction and show dashes until Init supplies a ready board.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Runtime));
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.label5 = new System.Windows.Forms.Label();
            this.SpeedSet = new System.Windows.Forms.Button();
            this.Stop = new System.Windows.Forms.Button();
            this.setRPM = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.label13 = new System.Windows.Forms.Label();
            this.P = new System.Windows.Forms.Label();
            this.Q = new System.Windows.Forms.Label();
            this.labelP = new System.Windows.Forms.Label();
            this.labelQ = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.TargetRPM = new System.Windows.Forms.Label();
            this.MeasuredRPM = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.TempMotor = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.TempModule = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.Error1 = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.Error2 = new System.Windows.Forms.Label();
            this.labelPower = new System.Windows.Forms.Label();
            this.Power = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label21 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.analogInput = new System.Windows.Forms.Label();
            this.VBus3 = new System.Windows.Forms.Label();
            this.VBus = new System.Windows.Forms.Label();
            this.Ipeak = new System.Windows.Forms.Label();
            this.Vpeak = new System.Windows.Forms.Label();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.status = new System.Windows.Forms.Label();
            this.pictureBoxLogo = new System.Windows.Forms.PictureBox();
            this.ledReverse = new Led();
            this.ledStart = new Led();
            this.tableLayoutPanel4.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 500;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // tableLayoutPanel4
            // 
            resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
            this.tableLayoutPanel4.Controls.Add(this.label5, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.SpeedSet, 0, 1);
            this.tableLayoutPanel4.Controls.Add(this.Stop, 1, 1);
            this.tableLayoutPanel4.Controls.Add(this.setRPM, 1, 0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // SpeedSet
            // 
            resources.ApplyResources(this.SpeedSet, "SpeedSet");
            this.SpeedSet.ForeColor = System.Drawing.Color.Green;
            this.SpeedSet.Name = "SpeedSet";
            this.SpeedSet.UseVisualStyleBackColor = true;
            this.SpeedSet.Click += new System.EventHandler(this.SpeedSet_Click);
            // 
            // Stop
            // 
            resources.ApplyResources(this.Stop, "Stop");
            this.Stop.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.Stop.Name = "Stop";
            this.Stop.UseVisualStyleBackColor = true;
            this.Stop.Click += new System.EventHandler(this.Stop_Click);
            // 
            // setRPM
            // 
            resources.ApplyResources(this.setRPM, "setRPM");
            this.setRPM.Name = "setRPM";
            this.setRPM.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox1_KeyPress);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.label13, 3, 8);
            this.tableLayoutPanel1.Controls.Add(this.P, 1, 5);
            this.tableLayoutPanel1.Controls.Add(this.Q, 1, 6);
            this.tableLayoutPanel1.Controls.Add(this.labelP, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.labelQ, 0, 6);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.label3, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.TargetRPM, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.MeasuredRPM, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.label10, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.TempMotor, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.label9, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.TempModule, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.label18, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.Error1, 4, 0);
            this.tableLayoutPanel1.Controls.Add(this.label20, 3, 1);
            this.tableLayoutPanel1.Controls.Add(this.Error2, 4, 1);
            this.tableLayoutPanel1.Controls.Add(this.labelPower, 0, 7);
            this.tableLayoutPanel1.Controls.Add(this.Power, 1, 7);
            this.tableLayoutPanel1.Controls.Add(this.ledReverse, 4, 8);
            this.tableLayoutPanel1.Controls.Add(this.label19, 0, 8);
            this.tableLayoutPanel1.Controls.Add(this.label11, 3, 2);
            this.tableLayoutPanel1.Controls.Add(this.label21, 3, 4);
            this.tableLayoutPanel1.Controls.Add(this.label7, 3, 5);
            this.tableLayoutPanel1.Controls.Add(this.label8, 3, 6);
            this.tableLayoutPanel1.Controls.Add(this.label12, 3, 7);
            this.tableLayoutPanel1.Controls.Add(this.analogInput, 1, 8);
            this.tableLayoutPanel1.Controls.Add(this.VBus3, 4, 2);
            this.tableLayoutPanel1.Controls.Add(this.VBus, 4, 4);
            this.tableLayoutPanel1.Controls.Add(this.Ipeak, 4, 5);
            this.tableLayoutPanel1.Controls.Add(this.Vpeak, 4, 6);
            this.tableLayoutPanel1.Controls.Add(this.ledStart, 4, 7);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // P
            // 
            resources.ApplyResources(this.P, "P");
            this.P.Name = "P";
            // 
            // Q
            // 
            resources.ApplyResources(this.Q, "Q");
            this.Q.Name = "Q";
            // 
            // labelP
            // 
            resources.ApplyResources(this.labelP, "labelP");
            this.labelP.Name = "labelP";
            // 
            // labelQ
            // 
            resources.ApplyResources(this.labelQ, "labelQ");
            this.labelQ.Name = "labelQ";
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
            // TargetRPM
            // 
            resources.ApplyResources(this.TargetRPM, "TargetRPM");
            this.TargetRPM.Name = "TargetRPM";
            // 
            // MeasuredRPM
            // 
            resources.ApplyResources(this.MeasuredRPM, "MeasuredRPM");
            this.MeasuredRPM.Name = "MeasuredRPM";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // TempMotor
            // 
            resources.ApplyResources(this.TempMotor, "TempMotor");
            this.TempMotor.Name = "TempMotor";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // TempModule
            // 
            resources.ApplyResources(this.TempModule, "TempModule");
            this.TempModule.Name = "TempModule";
            // 
            // label18
            // 
            resources.ApplyResources(this.label18, "label18");
            this.label18.Name = "label18";
            // 
            // Error1
            // 
            resources.ApplyResources(this.Error1, "Error1");
            this.Error1.Name = "Error1";
            // 
            // label20
            // 
            resources.ApplyResources(this.label20, "label20");
            this.label20.Name = "label20";
            // 
            // Error2
            // 
            resources.ApplyResources(this.Error2, "Error2");
            this.Error2.Name = "Error2";
            // 
            // labelPower
            // 
            resources.ApplyResources(this.labelPower, "labelPower");
            this.labelPower.Name = "labelPower";
            // 
            // Power
            // 
            resources.ApplyResources(this.Power, "Power");
            this.Power.Name = "Power";
            // 
            // label19
            // 
            resources.ApplyResources(this.label19, "label19");
            this.label19.Name = "label19";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // label21
            // 
            resources.ApplyResources(this.label21, "label21");
            this.label21.Name = "label21";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // analogInput
            // 
            resources.ApplyResources(this.analogInput, "analogInput");
            this.analogInput.Name = "analogInput";
            // 
            // VBus3
            // 
            resources.ApplyResources(this.VBus3, "VBus3");
            this.VBus3.Name = "VBus3";
            // 
            // VBus
            // 
            resources.ApplyResources(this.VBus, "VBus");
            this.VBus.Name = "VBus";
            // 
            // Ipeak
            // 
            resources.ApplyResources(this.Ipeak, "Ipeak");
            this.Ipeak.Name = "Ipeak";
            // 
            // Vpeak
            // 
            resources.ApplyResources(this.Vpeak, "Vpeak");
            this.Vpeak.Name = "Vpeak";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.status, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel1, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel4, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.pictureBoxLogo, 0, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // status
            // 
            resources.ApplyResources(this.status, "status");
            this.status.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.status.Name = "status";
            // 
            // pictureBoxLogo
            // 
            resources.ApplyResources(this.pictureBoxLogo, "pictureBoxLogo");
            this.pictureBoxLogo.Image = global::ALDATEC.Properties.Resources.logo;
            this.pictureBoxLogo.Name = "pictureBoxLogo";
            this.pictureBoxLogo.TabStop = false;
            // 
            // ledReverse
            // 
            resources.ApplyResources(this.ledReverse, "ledReverse");
            this.ledReverse.Name = "ledReverse";
            this.ledReverse.On = false;
            // 
            // ledStart
            // 
            resources.ApplyResources(this.ledStart, "ledStart");
            this.ledStart.Name = "ledStart";
            this.ledStart.On = false;
            // 
            // Runtime
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel2);
            this.HideOnClose = true;
            this.Name = "Runtime";
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel4.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLogo)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button SpeedSet;
        private System.Windows.Forms.Button Stop;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label TargetRPM;
        private System.Windows.Forms.Label MeasuredRPM;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label TempModule;
        private System.Windows.Forms.Label TempMotor;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label analogInput;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Label Error1;
        private System.Windows.Forms.Label Error2;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label Ipeak;
        private System.Windows.Forms.Label Vpeak;
        private System.Windows.Forms.Label Power;
        private System.Windows.Forms.Label labelPower;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label VBus;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Label status;
        private System.Windows.Forms.Label P;
        private System.Windows.Forms.Label Q;
        private System.Windows.Forms.Label labelP;
        private System.Windows.Forms.Label labelQ;
        private System.Windows.Forms.PictureBox pictureBoxLogo;
        private System.Windows.Forms.Label VBus3;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label12;
        /// <summary>
        /// Both LEDs are driven from bits of the DigitalInput variable.
        /// </summary>
        private Led ledStart;
        private Led ledReverse;
        /// <summary>
        /// Input box for the speed reference, filtered by textBox1_KeyPress and read by
        /// SpeedSet_Click.
        /// </summary>
        private System.Windows.Forms.TextBox setRPM;
    }
}
