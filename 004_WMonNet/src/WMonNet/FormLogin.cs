/*
 * A modal login dialog. The constructor pre-fills the user name, and the caller reads Username and
 * Password after the dialog closes. Login returns DialogResult.OK and Exit returns Cancel, and the
 * two buttons are also bound to Enter and Escape. ControlBox is turned off, so the title bar has
 * no close box and the dialog is closed with the buttons or those keys.
 */
namespace WMonNet
{
    using System.ComponentModel;
    using System.Windows.Forms;

    public class FormLogin : Form
    {
        private IContainer components;

        private Button btnLogin;

        private TextBox userPassword;

        private Label label2;

        private TextBox userName;

        private Label label1;

        public string Username
        {
            get
            {
                return this.userName.Text;
            }
        }
        public string Password
        {
            get
            {
                return this.userPassword.Text;
            }
        }

        private Button btnExit;

        public FormLogin(string userTxt)
        {
            this.InitializeComponent();
            // The text box exists only after InitializeComponent, so the pre-fill has to come
            // after that call.
            userName.Text = userTxt;            
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(WMonNet.FormLogin));
            this.btnLogin = new System.Windows.Forms.Button();
            this.userPassword = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.userName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btnExit = new System.Windows.Forms.Button();
            this.SuspendLayout();

            this.btnLogin.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.btnLogin, "btnLogin");
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.UseVisualStyleBackColor = true;
            
            resources.ApplyResources(this.userPassword, "userPassword");
            this.userPassword.Name = "userPassword";
            
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            
            resources.ApplyResources(this.userName, "userName");
            this.userName.Name = "userName";
            
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            
            this.btnExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnExit, "btnExit");
            this.btnExit.Name = "btnExit";
            this.btnExit.UseVisualStyleBackColor = true;
            
            this.AcceptButton = this.btnLogin;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
           
            this.CancelButton = this.btnExit;
            this.ControlBox = false;
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.btnLogin);
            this.Controls.Add(this.userPassword);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.userName);
            this.Controls.Add(this.label1);
            
            this.Name = "FormLogin";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
