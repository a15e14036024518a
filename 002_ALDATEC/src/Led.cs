/*
 * Draws a round indicator lamp as a WinForms user control. Setting On repaints the control only
 * when the state changes. OnPaint fills the ellipse lime when on and light gray when off, then
 * outlines it in black.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ALDATEC
{
    public class Led : UserControl
    {
        private bool _on = false;

        private System.ComponentModel.IContainer components = null;

        public Led()
        {
            InitializeComponent();
        }

        public bool On
        {
            get
            {
                return _on;
            }
            set
            {
                // Skipping equal values avoids needless repaints; Invalidate only queues the
                // redraw.
                if (_on != value)
                {
                    _on = value;
                    this.Invalidate();
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Width and height are reduced by one so the one-pixel outline's right and bottom
            // edges stay inside the client area. The default 32x32 control gives a 31x31 box.
            Rectangle rectangle = new Rectangle(ClientRectangle.Location, new Size(ClientRectangle.Width - 1, ClientRectangle.Height - 1));
            using (Brush brush = new SolidBrush(On? Color.Lime : Color.LightGray))
            {
                e.Graphics.FillEllipse(brush, rectangle);
            }
            using (Pen pen = new Pen(Color.Black))
            {
                e.Graphics.DrawEllipse(pen, rectangle);
            }
        }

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

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Led
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Led";
            this.Size = new System.Drawing.Size(32, 32);
            this.ResumeLayout(false);

        }
    }
}
