using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using PcProtLibrary;
using WeifenLuo.WinFormsUI.Docking;
using WMonNet;
using WMonNet.Controller;

namespace ALDATEC
{
    /// <summary>
    /// My Class Setup
    /// </summary>
    public partial class Setup : DockContent, IPluginContent
    {
        /// <summary>
        /// Inverter
        /// </summary>
        private Inverter inverter;

        /// <summary>
        /// Board
        /// </summary>
        /// <value>
        /// The Board
        /// </value>
        private Board board => inverter == null ? null : inverter.Board;

        /// <summary>
        /// Board
        /// </summary>
        /// <value>
        /// The DSco Board
        /// </value>
        private TBoard dscBoard => inverter == null ? null : inverter.DscBoard;

        /// <summary>
        ///     Gets the controlled from winform
        /// </summary>
        /// <value>
        ///     The controlled from winform.
        /// </value>
        public DockContent Page => this;

        /// <summary>
        /// Gets the position.
        /// </summary>
        /// <value>
        /// The position.
        /// </value>
        public DockState Position => DockState.DockRight;

        /// <summary>
        /// Gets the align.
        /// </summary>
        /// <value>
        /// The align.
        /// </value>
        public DockAlignment? Align => null;

        /// <summary>
        ///     Gets the order.
        /// </summary>
        /// <value>
        ///     The order.
        /// </value>
        public int Order => 0;

        /// <summary>
        /// Gets the minimum user level.
        /// </summary>
        public int MinimumUserLevel => 1;

        /// <summary>
        /// Gets or sets the current user level.
        /// </summary>
        public int CurrentUserLevel { get; set; }

        private int count = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="Setup"/> class.
        /// </summary>
        public Setup()
        {
            this.InitializeComponent();
            // InitializeComponent has already attached the selection handlers, so these
            // assignments fire them. No inverter exists yet at this point, so Clone returns null
            // and nothing is written.
            this.inputType.SelectedIndex = 0;
            this.reverse.SelectedIndex = 0;
        }

        /// <summary>
        ///     Inits the specified device identifier.
        /// </summary>
        /// <param name="dscBoard">
        /// The DSCo board.
        /// </param>
        /// <param name="board">
        /// The current board.
        /// </param>
        public void Init(TBoard dscBoard, Board board)
        {
            // If the board is already initialized, the bindings are made at once. BoardInitialized
            // covers boards that finish initializing later.
            this.inverter = Inverter.GetInstance(dscBoard, board);
            if (board.initialized)
                this.Initialize(this, EventArgs.Empty);
            board.BoardInitialized += this.Initialize;

            // Resending the password on reconnect applies it to the new connection without waiting
            // for the timer cycle.
            if (board.Protocol != null)
                board.Protocol.ConnectionChanged += this.SetPassword;

            this.timer1.Start();
        }

        private void Update(NumericUpDown control, IDPars par, EventHandler _event)
        {
            // PropertyChanged can be raised off the UI thread. Invoke runs the update
            // synchronously on the control's thread.
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)(() =>
                {
                    this.Update(control, par, _event);
                }));
                return;
            }

            try
            {
                // The handler is detached while the control is refreshed from the device, so that
                // setting Value does not fire a write that echoes the same value back to the
                // board.
                control.ValueChanged -= _event;
                var gesVar = this.inverter.Find(par);
                var value = (decimal)gesVar.PrintableValue;

                // NumericUpDown.Value throws ArgumentOutOfRangeException outside Minimum..Maximum,
                // so the device value is clamped first and the clamped value is stored back into
                // the variable. For example, 12000 against a Maximum of 10000 is shown and stored
                // as 10000.
                if (value > control.Maximum)
                {
                    value = control.Maximum;
                    gesVar.setPrintableValue((double)value);
                }

                if (value < control.Minimum)
                {
                    value = control.Minimum;
                    gesVar.setPrintableValue((double)value);
                }

                control.Value = (decimal)this.inverter.Find(par).PrintableValue;
            }
            finally
            {
                // The handler is re-attached even if the read or clamp throws, so the control
                // keeps sending user edits.
                if (_event != null)
                    control.ValueChanged += _event;
            }
        }

        private void Update(ComboBox control, IDPars par, EventHandler _event)
        {
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)(() =>
                {
                    this.Update(control, par, _event);
                }));
                return;
            }

            try
            {
                control.SelectedIndexChanged -= _event;
                // A device value with no matching item makes SelectedIndex throw
                // ArgumentOutOfRangeException. That exception is ignored and the current selection
                // stays.
                control.SelectedIndex = (int)this.inverter.Find(par).PrintableValue;
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            finally
            {
                control.SelectedIndexChanged += _event;
            }
        }

        private void Update(TextBox control, IDPars par, EventHandler _event)
        {
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)(() =>
                {
                    this.Update(control, par, _event);
                }));
                return;
            }

            try
            {
                control.TextChanged -= _event;
                var gesVar = this.inverter.Find(par);
                var value = (decimal)gesVar.PrintableValue;
                gesVar.setPrintableValue((double)value);
                control.Text = this.inverter.Find(par).PrintableValue.ToString();
            }
            finally
            {
                if (_event != null)
                    control.TextChanged += _event;
            }
        }

        private void Update(Label control, IDPars par, string formatter = null)
        {
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)(() =>
                {
                    this.Update(control, par, formatter);
                }));
                return;
            }

            // The formatter sets the displayed precision. For example, "N2" turns 1.2345 into
            // "1.23" in the current culture.
            control.Text = this.inverter.Find(par).PrintableValue.ToString(formatter);
        }

        private void Initialize(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)(() =>
                {
                    this.Initialize(sender, e);
                }));
                return;
            }

            // A parameter the board does not report gets no subscription, so its control is never
            // refreshed from the device.
            var speedMax = this.inverter.Find(IDPars.MaxSpeed);
            if (speedMax != null)
                speedMax.PropertyChanged += (s, ev) => this.Update(this.maxRPM, IDPars.MaxSpeed, this.maxRPM_ValueChanged);

            var speedMin = this.inverter.Find(IDPars.MinSpeed);
            if (speedMin != null)
                speedMin.PropertyChanged += (s, ev) => this.Update(this.minRPM, IDPars.MinSpeed, this.minRPM_ValueChanged);

            var hardwareSpeedMax = this.inverter.Find(IDPars.LimitMaxSpeed);
            if (hardwareSpeedMax != null)
                hardwareSpeedMax.PropertyChanged += (s, ev) => this.Update(this.LimitMaxRPM, IDPars.LimitMaxSpeed, this.LimitMaxRPM_ValueChanged);

            var hardwareSpeedMin = this.inverter.Find(IDPars.LimitMinSpeed);
            if (hardwareSpeedMin != null)
                hardwareSpeedMin.PropertyChanged += (s, ev) => this.Update(this.LimitMinRPM, IDPars.LimitMinSpeed, this.LimitMinRPM_ValueChanged);

            var inputType = this.inverter.Find(IDPars.InputType);
            if (inputType != null)
                inputType.PropertyChanged += (s, ev) => this.Update(this.inputType, IDPars.InputType, this.inputType_SelectedIndexChanged);

            var reverse = this.inverter.Find(IDPars.Reverse);
            if (reverse != null)
                reverse.PropertyChanged += (s, ev) => this.Update(this.reverse, IDPars.Reverse, this.reverse_SelectedIndexChanged);

            var address = this.inverter.Find(IDPars.Address);
            if (address != null)
                address.PropertyChanged += (s, ev) => this.Update(this.address, IDPars.Address, this.address_ValueChanged);

            var defPars = this.inverter.Find(IDPars.DefaultSet);

            var R_sts = this.inverter.Find(IDPars.Resistance);
            if (R_sts != null)
                R_sts.PropertyChanged += (s, ev) => this.Update(this.StatRes, IDPars.Resistance, "N2");

            var Lq = this.inverter.Find(IDPars.Inductance);
            if (Lq != null)
                Lq.PropertyChanged += (s, ev) => this.Update(this.SynchInd, IDPars.Inductance, "N1");

            var Fi1 = this.inverter.Find(IDPars.B_EMF);
            if (Fi1 != null)
                Fi1.PropertyChanged += (s, ev) => this.Update(this.PmFlux, IDPars.B_EMF, "N1");
        }

        /// <summary>
        /// Clones the Variable from parameter list.
        /// </summary>
        /// <param name="var">The parameter list required</param>
        /// <returns>The Clone BoardVariable</returns>
        private GesVar Clone(IDPars var)
        {
            if (this.board == null)
                return null;

            // Only entries flagged as parameters with a matching id are used. The result is null
            // when there is no board or no such entry, and every caller then skips the write.
            // Writes work on the object returned by Clone rather than on the list entry.
            var variable = this.board.parList.FirstOrDefault(i => i.IsParameter && i.idVar == (int)var);
            if (variable == null)
                return null;
            return (GesVar)variable.Clone();
        }

        /// <summary>
        /// Clones the Variable from variable list.
        /// </summary>
        /// <param name="var">The variable required</param>
        /// <returns>The Clone BoardVariable</returns>
        private GesVar Clone(IDVars var)
        {
            var variable = this.board.varList.FirstOrDefault(i => !i.IsParameter && i.idVar == (int)var);
            return (GesVar)variable.Clone();
        }

        /// <summary>
        /// Clones the speed reference from parameter list.
        /// </summary>
        /// <returns>The Clone BoardVariable</returns>
        private GesVar GetSpeed()
        {
            return this.Clone(IDPars.SpeedReference);
        }

        /// <summary>
        ///     Handles the Tick event of the timer1 control.
        /// </summary>
        /// <param name="sender">
        ///     The source of the event.
        /// </param>
        /// <param name="e">
        ///     The <see cref="EventArgs"/> instance containing the event data.
        /// </param>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (this.board != null && this.board.initialized && this.board.Protocol != null && this.board.Protocol.Opened && this.Visible)
            {
                // An empty password box resets the cycle. It is filled from the inverter only for
                // users at or above MinimumUserLevel. Setting Text raises password_TextChanged,
                // which sends the password and enables FactoryDefault.
                if (string.IsNullOrEmpty(this.password.Text))
                {
                    this.count = 0;
                    if (this.CurrentUserLevel >= this.MinimumUserLevel)
                    {
                        this.password.Text = this.inverter.Password;
                    }
                }
                else if (this.count == 0)
                {
                    this.SendPassword(this.password.Text);
                }

                // The count runs from 0 to 99. With the 500 ms timer interval, a non-empty
                // password is resent about every 50 seconds while the board is initialized, the
                // protocol is open and the panel is visible.
                this.count = (this.count + 1) % 100;
            }
            else
            {
                // The count restarts while disconnected or hidden, so the password is sent on the
                // first tick once the panel is usable again.
                this.count = 0;
            }
        }

        /// <summary>
        ///     Handles the ValueChanged event of the maxRPM control.
        /// </summary>
        /// <param name="sender">
        ///     The source of the event.
        /// </param>
        /// <param name="e">
        ///     The <see cref="EventArgs"/> instance containing the event data.
        /// </param>
        private void maxRPM_ValueChanged(object sender, EventArgs e)
        {
            var par = this.Clone(IDPars.MaxSpeed);

            if (par != null)
            {
                par.setPrintableValue((double)this.maxRPM.Value);
                this.board.Protocol.Write(this.board.DeviceId, par);
            }
        }

        /// <summary>
        ///     Handles the ValueChanged event of the minRPM control.
        /// </summary>
        /// <param name="sender">
        ///     The source of the event.
        /// </param>
        /// <param name="e">
        ///     The <see cref="EventArgs"/> instance containing the event data.
        /// </param>
        private void minRPM_ValueChanged(object sender, EventArgs e)
        {
            var par = this.Clone(IDPars.MinSpeed);

            if (par != null)
            {
                par.setPrintableValue((double)this.minRPM.Value);
                this.board.Protocol.Write(this.board.DeviceId, par);
            }
        }

        /// <summary>
        ///     Handles the ValueChanged event of the LimitMaxRPM control.
        /// </summary>
        /// <param name="sender">
        ///     The source of the event.
        /// </param>
        /// <param name="e">
        ///     The <see cref="EventArgs"/> instance containing the event data.
        /// </param>
        private void LimitMaxRPM_ValueChanged(object sender, EventArgs e)
        {
            var par = this.Clone(IDPars.LimitMaxSpeed);

            if (par != null)
            {
                par.setPrintableValue((double)this.LimitMaxRPM.Value);
                this.board.Protocol.Write(this.board.DeviceId, par);
            }
        }

        /// <summary>
        ///     Handles the ValueChanged event of the LimitMinRPM control.
        /// </summary>
        /// <param name="sender">
        ///     The source of the event.
        /// </param>
        /// <param name="e">
        ///     The <see cref="EventArgs"/> instance containing the event data.
        /// </param>
        private void LimitMinRPM_ValueChanged(object sender, EventArgs e)
        {
            var par = this.Clone(IDPars.LimitMinSpeed);

            if (par != null)
            {
                par.setPrintableValue((double)this.LimitMinRPM.Value);
                this.board.Protocol.Write(this.board.DeviceId, par);
            }
        }

        /// <summary>
        ///     Handles the SelectedIndexChanged event of the inputType control.
        /// </summary>
        /// <param name="sender">
        ///     The source of the event.
        /// </param>
        /// <param name="e">
        ///     The <see cref="EventArgs"/> instance containing the event data.
        /// </param>
        private void inputType_SelectedIndexChanged(object sender, EventArgs e)
        {
            var par = this.Clone(IDPars.InputType);

            // SelectedIndex is -1 when nothing is selected. In that case nothing is written.
            if (par != null && this.inputType.SelectedIndex >= 0)
            {
                par.setPrintableValue(this.inputType.SelectedIndex);
                this.board.Protocol.Write(this.board.DeviceId, par);
            }
        }

        /// <summary>
        ///     Handles the ValueChanged event of the address control.
        /// </summary>
        /// <param name="sender">
        ///     The source of the event.
        /// </param>
        /// <param name="e">
        ///     The <see cref="EventArgs"/> instance containing the event data.
        /// </param>
        private void address_ValueChanged(object sender, EventArgs e)
        {
            var par = this.Clone(IDPars.Address);

            if (par != null)
            {
                par.setPrintableValue((double)this.address.Value);
                this.board.Protocol.Write(this.board.DeviceId, par);
            }
        }

        /// <summary>
        ///     Handles the SelectedIndexChanged event of the reverse control.
        /// </summary>
        /// <param name="sender">
        ///     The source of the event.
        /// </param>
        /// <param name="e">
        ///     The <see cref="EventArgs"/> instance containing the event data.
        /// </param>
        private void reverse_SelectedIndexChanged(object sender, EventArgs e)
        {
            var par = this.Clone(IDPars.Reverse);

            // SelectedIndex is -1 when nothing is selected. In that case nothing is written.
            if (par != null && this.reverse.SelectedIndex >= 0)
            {
                par.setPrintableValue(this.reverse.SelectedIndex);
                this.board.Protocol.Write(this.board.DeviceId, par);
            }
        }

        /// <summary>
        /// Motors the set value changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        /// <returns>Command done successfully</returns>
        private bool MotorSet_ValueChanged(object sender, EventArgs e)
        {
            // The result is true only when a read shows the raw value equal to the entered number.
            // Non-numeric text, a failed read, a failed write or a timeout all give false.
            bool result = false;
            var par = this.Clone(IDPars.DefaultSet);

            if (par != null)
            {
                if (int.TryParse(this.MotorSet.Text, out int val))
                {
                    // The value is read first, so an entry the device already holds is confirmed
                    // without writing.
                    if (board.Protocol.Read(board.DeviceId, par))
                    {
                        if (par.value == val)
                        {
                            result = true;
                        }
                        else
                        {
                            par.setPrintableValue(val);
                            if (board.Protocol.Write(board.DeviceId, par))
                            {
                                var ok = false;
                                // The value is polled up to 50 times, 100 ms apart, which is about
                                // 5 seconds. This runs on the UI thread, so the panel is blocked
                                // until the value matches or the attempts run out.
                                for (int i = 0; i < 50 && !ok; i++)
                                {
                                    Thread.Sleep(100);
                                    if (board.Protocol.Read(board.DeviceId, par))
                                    {
                                        if (par.value == val)
                                        {
                                            result = true;
                                            ok = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Cyan marks a confirmed preset and red a failed one. Either colour clears the yellow
            // pending mark that the Leave handler checks.
            if (result)
                this.MotorSet.BackColor = Color.Cyan;
            else
                this.MotorSet.BackColor = Color.Red;

            return result;
        }

        /// <summary>
        /// Handles the TextChanged event of the password control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void password_TextChanged(object sender, EventArgs e)
        {
            this.SendPassword(this.password.Text);
            // Factory default is available only while some password text is present.
            this.FactoryDefault.Enabled = !string.IsNullOrEmpty(this.password.Text);
        }

        /// <summary>
        /// Sends the password.
        /// </summary>
        /// <param name="password">The password.</param>
        private void SendPassword(string password)
        {
            var par = this.Clone(IDPars.Password);

            if (par != null)
            {
                // Text that does not parse as an int is not sent, so a partly typed or non-numeric
                // password leaves the device unchanged.
                if (int.TryParse(password, out int result))
                {
                    par.setPrintableValue(result);
                    this.board.Protocol.Write(this.board.DeviceId, par);
                }
            }
        }

        /// <summary>
        /// Sets the password.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ConnectionEventArgs"/> instance containing the event data.</param>
        private void SetPassword(object sender, ConnectionEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)(() =>
                {
                    this.SetPassword(sender, e);
                }));
                return;
            }

            if (!string.IsNullOrEmpty(this.password.Text) && e.Connected)
                this.SendPassword(this.password.Text);
        }

        /// <summary>
        /// Handles the Click event of the FactoryDefault control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void button1_Click(object sender, EventArgs e)
        {
            var par = this.Clone(IDPars.SpecialSet);

            if (par != null)
            {
                // With no password, nothing is written, even if the button is reached while
                // enabled.
                if (string.IsNullOrEmpty(this.password.Text))
                    return;

                // setValue stores the raw value, unlike the printable values written elsewhere.
                par.setValue(110);
                this.board.Protocol.Write(this.board.DeviceId, par);
            }
        }

        /// <summary>
        /// Handles the KeyDown event of the MotorSet control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void MotorSet_KeyDown(object sender, KeyEventArgs e)
        {
            // Any key marks the text as edited but unsent. Return sends it now. Otherwise
            // MotorSet_UpdateValue sends it when focus leaves.
            this.MotorSet.BackColor = Color.Yellow;
            if (e.KeyCode == Keys.Return)
            {
                this.MotorSet_ValueChanged(sender, e);
            }
        }

        /// <summary>
        /// Handles the KeyDown event of the special control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void special_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                var par = this.Clone(IDPars.SpecialSet);
                if (par != null)
                {
                    if (int.TryParse(this.special.Text, out int val))
                    {
                        par.setPrintableValue(val);
                        this.board.Protocol.Write(this.board.DeviceId, par);
                        // The box is cleared only after a numeric value has been sent. Invalid
                        // text stays for correction.
                        this.special.Text = "";
                    }
                }
            }
        }

        /// <summary>
        /// Handles the Leave event of the MotorSet control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void MotorSet_UpdateValue(object sender, EventArgs e)
        {
            // Only a pending (yellow) edit is sent on Leave, so leaving after Return has already
            // confirmed or failed the value does not send it again.
            if (this.MotorSet.BackColor == Color.Yellow)
            {
                this.MotorSet_ValueChanged(sender, e);
            }
        }
    }
}
