/*
 * Implements a modal prompt dialog that reads a string, a masked password or a bounded integer.
 * GetInstance builds each form with its caption, prompt and a label sized to the prompt. Each
 * public entry point then shows either the text box or the numeric box. It focuses that box when
 * the form is shown, runs the dialog and returns OK or Cancel. On Cancel it writes a fallback
 * value to the out parameter.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace System.Windows.Forms
{
    public partial class InputBox : Form
    {
        public TextBox txtInput;

        public CustomNumericUpDown numericInput;

        /// <summary>
        /// Passes through to the text box, so it affects only the string overloads.
        /// </summary>
        public CharacterCasing CharacterCasing
        {
            get
            {
                return this.txtInput.CharacterCasing;
            }

            set
            {
                this.txtInput.CharacterCasing = value;
            }
        }

        /// <summary>
        /// Private so instances come only from GetInstance, which replaces this default title when
        /// a caption is given.
        /// </summary>
        private InputBox()
        {
            this.InitializeComponent();
            this.Text = Application.ProductName;
        }

        public static DialogResult ShowDialog(IWin32Window owner, out string input)
        {
            return ShowDialog(owner, null, null, null, out input);
        }

        public static DialogResult ShowDialog(IWin32Window owner, string caption, out string input)
        {
            return ShowDialog(owner, caption, null, null, out input);
        }

        public static DialogResult ShowDialog(IWin32Window owner, string caption, string prompt, out string input)
        {
            return ShowDialog(owner, caption, prompt, null, out input);
        }

        /// <summary>
        /// The string overloads above all end here with null caption, prompt and default, and
        /// normal casing.
        /// </summary>
        public static DialogResult ShowDialog(IWin32Window owner, string caption, string prompt, string defaultValue, out string input, CharacterCasing characterCasing = CharacterCasing.Normal)
        {
            using (InputBox inputBox = GetInstance(caption, prompt))
            {
                inputBox.CharacterCasing = characterCasing;

                // An empty default leaves the text box with whatever the designer resources set.
                if (!string.IsNullOrEmpty(defaultValue))
                {
                    inputBox.txtInput.Text = defaultValue;
                }

                inputBox.txtInput.Visible = true;

                // Focus is set again once the form is visible, after InputBox_Load has already
                // run.
                inputBox.Shown += (sender, e) =>
                {
                    inputBox.txtInput.Focus();
                };

                // Any result other than OK, including a close without a button, is reported as
                // Cancel.
                if (inputBox.ShowDialog(owner) == DialogResult.OK)
                {
                    input = inputBox.txtInput.Text;
                    return DialogResult.OK;
                }
                // On cancel the caller gets the default value back, or an empty string instead of
                // null, so the out value is never null.
                input = string.IsNullOrEmpty(defaultValue) ? string.Empty : defaultValue;
                return DialogResult.Cancel;
            }
        }

        public static DialogResult ShowPassword(IWin32Window owner, string caption, string prompt, out string input)
        {
            using (InputBox inputBox = GetInstance(caption, prompt))
            {
                // UseSystemPasswordChar is also set, so the system mask character takes over from
                // this one.
                inputBox.txtInput.PasswordChar = '●';
                inputBox.txtInput.UseSystemPasswordChar = true;
                inputBox.txtInput.Visible = true;

                inputBox.Shown += (sender, e) =>
                {
                    inputBox.txtInput.Focus();
                };

                if (inputBox.ShowDialog(owner) == DialogResult.OK)
                {
                    input = inputBox.txtInput.Text;
                    return DialogResult.OK;
                }
                // Unlike ShowDialog, a cancelled password prompt never returns a default.
                input = string.Empty;
                return DialogResult.Cancel;
            }
        }

        /// <summary>
        /// The integer overloads default to value 0 within the range 0 to 100.
        /// </summary>
        public static DialogResult ShowDialog(IWin32Window owner, out int input)
        {
            return ShowDialog(owner, null, null, 0, 0, 100, out input);
        }

        public static DialogResult ShowDialog(IWin32Window owner, string caption, out int input)
        {
            return ShowDialog(owner, caption, null, 0, 0, 100, out input);
        }

        public static DialogResult ShowDialog(IWin32Window owner, string caption, string prompt, out int input)
        {
            return ShowDialog(owner, caption, prompt, 0, 0, 100, out input);
        }

        public static DialogResult ShowDialog(IWin32Window owner, string caption, string prompt, int defaultValue, int min, int max, out int input)
        {
            using (InputBox inputBox = GetInstance(caption, prompt))
            {
                inputBox.numericInput.Visible = true;
                // Bounds are set before Value, because NumericUpDown throws
                // ArgumentOutOfRangeException for a value outside Minimum and Maximum.
                inputBox.numericInput.Minimum = min;
                inputBox.numericInput.Maximum = max;
                inputBox.numericInput.Value = defaultValue;

                inputBox.Shown += (sender, e) =>
                {
                    inputBox.numericInput.Focus();
                };

                if (inputBox.ShowDialog(owner) == DialogResult.OK)
                {
                    // The decimal is truncated to int; with integer bounds it stays inside the int
                    // range.
                    input = (int)inputBox.numericInput.Value;
                    return DialogResult.OK;
                }
                input = defaultValue;
                return DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Sizes the prompt label to fit the prompt text. Text is measured at the client width
        /// minus 10 pixels, padded by 4 pixels when it needs more height than the label has. The
        /// label then keeps the larger height. For example, a measured height of 26 against a
        /// 13-pixel label becomes 30.
        /// </summary>
        private static InputBox GetInstance(string caption, string prompt)
        {
            InputBox f = new InputBox();

            if (string.IsNullOrEmpty(caption))
            {
                f.Text = Application.ProductName;
            }
            else
            {
                f.Text = caption;
            }

            if (!string.IsNullOrEmpty(prompt))
            {
                f.lblPrompt.Text = prompt;
            }

            Size tSize;
            using (Graphics g = f.lblPrompt.CreateGraphics())
                tSize = g.MeasureString(prompt, f.lblPrompt.Font, f.ClientRectangle.Width - 10).ToSize();
            if (tSize.Height > f.lblPrompt.Height)
            {
                tSize.Width += 4;
                tSize.Height += 4;
            }

            f.lblPrompt.Width = f.ClientRectangle.Width - 10;
            f.lblPrompt.Height = Math.Max(f.lblPrompt.Height, tSize.Height);

            return f;
        }

        /// <summary>
        /// Selects all existing text so typing replaces the default instead of appending to it.
        /// </summary>
        private void InputBox_Load(object sender, EventArgs e)
        {
            if (this.txtInput.Visible)
            {
                this.txtInput.Focus();
                //Automatic selection text if exist
                this.txtInput.Select(0, this.txtInput.Text.Length);
            }
            else if (this.numericInput.Visible)
            {
                this.numericInput.Focus();
                //Automatic selection text if exist
                this.numericInput.Select(0, this.numericInput.Value.ToString().Length);
            }
        }
    }

    /// <summary>
    /// Numeric box that selects its digits on focus and commits typed text during validation.
    /// </summary>
    public class CustomNumericUpDown : NumericUpDown
    {
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            this.Select(0, this.Value.ToString().Length);
        }

        protected override void OnValidating(System.ComponentModel.CancelEventArgs e)
        {
            // ValidateEditText parses the user's typed text into Value before Validating handlers
            // run, so a typed but uncommitted number is not lost. It is skipped when validation is
            // already cancelled.
            if (!e.Cancel && this.UserEdit)
                ValidateEditText();
            base.OnValidating(e);
        }
    }
}
