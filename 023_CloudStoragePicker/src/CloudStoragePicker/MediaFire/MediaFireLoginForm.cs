/*
 * A login dialog that takes a username from a text box and a password from a WPF password box
 * hosted in an ElementHost. It checks that both are filled in and then passes them to the base
 * class's LoginSecure as a two-element array. The overrides lock the inputs while a login runs and
 * unlock them afterwards. An unauthorized result shows a message, clears the password and puts
 * focus back on it. The link and sign-up handlers open fixed pages in the default browser, and
 * InitializeComponent builds the layout from the form's resource file.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.Remoting;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;

using CloudStoragePicker.RALMETIA.WPFUI.Controls;

namespace CloudStoragePicker.MediaFire
{
    public class MediaFireLoginForm : DialogLoginForm
    {
        /// <summary>
        /// loginAction goes to the base unchanged; the array it later receives is the [username,
        /// encoded password] pair that loginButton_Click builds.
        /// </summary>
        public MediaFireLoginForm(Func<SecureStringOperations.MelveRix[], CancellationToken, Task<SecureStringOperations.MelveRix>> loginAction)
            : base(loginAction)
        {
            this.InitializeComponent();
            WzFlatUtils.InitFlatForm(this);
        }

        /// <summary>
        /// Looks up the WPF control in elementHostPassword on every access; the 'as' cast gives
        /// null if the host's Child is not a WPFPasswordBox, and InitializeComponent sets it to
        /// wpfPasswordBox.
        /// </summary>
        private WPFPasswordBox passwordBox
        {
            get { return this.elementHostPassword.Child as WPFPasswordBox; }
        }

        #region override methods

        /// <summary>
        /// Disables exactly the three inputs that OnEndLogin re-enables, so a control added to one
        /// list must be added to the other as well.
        /// </summary>
        protected override void OnBeginLogin()
        {
            this.textBoxUsername.Enabled = false;
            this.passwordBox.IsEnabled = false;
            this.buttonLogin.Enabled = false;
        }

        protected override void OnEndLogin()
        {
            this.textBoxUsername.Enabled = true;
            this.passwordBox.IsEnabled = true;
            this.buttonLogin.Enabled = true;
        }

        protected override void OnLoginUnauthorized()
        {
            this.labelErrorMessage.Text = MediaFire.Resources.DIALOGLOGIN_INVALID_USERNAME_OR_PASSWORD;
            // Only the password is cleared; the username stays, so a retry needs only the password
            // to be typed again.
            this.passwordBox.Clear();
            this.passwordBox.Focus();
        }

        protected override void OnLoginException()
        {
            this.buttonLogin.Focus();
        }
        
        #endregion

        /// <summary>
        /// Checks the username first and then the password; each failure shows its message, focuses
        /// that field and returns before LoginSecure. For example, if both fields are empty, only
        /// the username message appears.
        /// </summary>
        private void loginButton_Click(object sender, EventArgs e)
        {
            string username = this.textBoxUsername.Text;
            // The password is read in Base64-encoded form, and the emptiness check below is made
            // on that encoded value; the service later tries to decode it from Base64 when it
            // computes the signature.
            var securePassword = this.passwordBox.SecurePassword.ToBase64();
            // Clears any earlier error first, so a message from a previous attempt does not remain
            // after a successful check.
            labelErrorMessage.Text = null;

            if (username.Length == 0)
            {
                this.labelErrorMessage.Text = MediaFire.Resources.DIALOGLOGIN_REQUIRE_USERNAME;
                this.textBoxUsername.Focus();
                return;
            }

            if (securePassword.IsEmpty)
            {
                this.labelErrorMessage.Text = MediaFire.Resources.DIALOGLOGIN_REQUIRE_PASSWORD;
                this.passwordBox.Focus();
                return;
            }

            // Order matters: index 0 is the username and index 1 the password, which is how the
            // service's login routine reads the array, and that routine rejects any array whose
            // length is not two.
            this.LoginSecure(new SecureStringOperations.MelveRix[] { SecureStringOperations.MelveRix.ToMelveRix(username), securePassword });
        }

        private void linkLabelToS_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Process.Start with a URL string opens it through the shell's default handler.
            Process.Start("https://www.mediafire.com/policies/terms_of_service.php");
        }

        private void linkLabelPP_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start("https://www.mediafire.com/policies/privacy_policy.php");
        }

        private void buttonSignUp_Click(object sender, EventArgs e)
        {
            Process.Start("https://www.mediafire.com/upgrade/");
        }

        private void linkLabelAccess_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start("https://www.mediafire.com/lost_password.php");
        }

        #region Windows Forms Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Text, positions and images come from the form's resource file through ApplyResources.
        /// AcceptButton makes Enter run loginButton_Click. CancelButton, together with
        /// DialogResult.Cancel on buttonCancel, lets Esc or that button close the dialog with a
        /// Cancel result.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MediaFireLoginForm));
            this.labelUsername = new System.Windows.Forms.Label();
            this.textBoxUsername = new System.Windows.Forms.TextBox();
            this.labelPassword = new System.Windows.Forms.Label();
            this.buttonLogin = new System.Windows.Forms.Button();
            this.pictureBoxLogo = new System.Windows.Forms.PictureBox();
            this.buttonSignUp = new System.Windows.Forms.Button();
            this.pictureBoxLine1 = new System.Windows.Forms.PictureBox();
            this.labelLogin = new System.Windows.Forms.Label();
            this.linkLabelAccess = new System.Windows.Forms.LinkLabel();
            this.pictureBoxLine2 = new System.Windows.Forms.PictureBox();
            this.linkLabelToS = new System.Windows.Forms.LinkLabel();
            this.linkLabelPP = new System.Windows.Forms.LinkLabel();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelErrorMessage = new System.Windows.Forms.Label();
            this.elementHostPassword = new System.Windows.Forms.Integration.ElementHost();
            this.wpfPasswordBox = new CloudStoragePicker.RALMETIA.WPFUI.Controls.WPFPasswordBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLogo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLine1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLine2)).BeginInit();
            this.SuspendLayout();
            // 
            // labelUsername
            // 
            resources.ApplyResources(this.labelUsername, "labelUsername");
            this.labelUsername.Name = "labelUsername";
            // 
            // textBoxUsername
            // 
            resources.ApplyResources(this.textBoxUsername, "textBoxUsername");
            this.textBoxUsername.Name = "textBoxUsername";
            // 
            // labelPassword
            // 
            resources.ApplyResources(this.labelPassword, "labelPassword");
            this.labelPassword.Name = "labelPassword";
            // 
            // buttonLogin
            // 
            resources.ApplyResources(this.buttonLogin, "buttonLogin");
            this.buttonLogin.Name = "buttonLogin";
            this.buttonLogin.UseVisualStyleBackColor = true;
            this.buttonLogin.Click += new System.EventHandler(this.loginButton_Click);
            // 
            // pictureBoxLogo
            // 
            resources.ApplyResources(this.pictureBoxLogo, "pictureBoxLogo");
            this.pictureBoxLogo.Name = "pictureBoxLogo";
            this.pictureBoxLogo.TabStop = false;
            // 
            // buttonSignUp
            // 
            resources.ApplyResources(this.buttonSignUp, "buttonSignUp");
            this.buttonSignUp.BackColor = System.Drawing.Color.Blue;
            this.buttonSignUp.ForeColor = System.Drawing.SystemColors.ButtonFace;
            this.buttonSignUp.Name = "buttonSignUp";
            this.buttonSignUp.UseVisualStyleBackColor = false;
            this.buttonSignUp.Click += new System.EventHandler(this.buttonSignUp_Click);
            // 
            // pictureBoxLine1
            // 
            resources.ApplyResources(this.pictureBoxLine1, "pictureBoxLine1");
            this.pictureBoxLine1.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.pictureBoxLine1.Name = "pictureBoxLine1";
            this.pictureBoxLine1.TabStop = false;
            // 
            // labelLogin
            // 
            resources.ApplyResources(this.labelLogin, "labelLogin");
            this.labelLogin.Name = "labelLogin";
            // 
            // linkLabelAccess
            // 
            resources.ApplyResources(this.linkLabelAccess, "linkLabelAccess");
            this.linkLabelAccess.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.linkLabelAccess.Name = "linkLabelAccess";
            this.linkLabelAccess.TabStop = true;
            this.linkLabelAccess.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelAccess_LinkClicked);
            // 
            // pictureBoxLine2
            // 
            resources.ApplyResources(this.pictureBoxLine2, "pictureBoxLine2");
            this.pictureBoxLine2.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.pictureBoxLine2.Name = "pictureBoxLine2";
            this.pictureBoxLine2.TabStop = false;
            // 
            // linkLabelToS
            // 
            resources.ApplyResources(this.linkLabelToS, "linkLabelToS");
            this.linkLabelToS.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.linkLabelToS.Name = "linkLabelToS";
            this.linkLabelToS.TabStop = true;
            this.linkLabelToS.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelToS_LinkClicked);
            // 
            // linkLabelPP
            // 
            resources.ApplyResources(this.linkLabelPP, "linkLabelPP");
            this.linkLabelPP.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.linkLabelPP.Name = "linkLabelPP";
            this.linkLabelPP.TabStop = true;
            this.linkLabelPP.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelPP_LinkClicked);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // labelErrorMessage
            // 
            resources.ApplyResources(this.labelErrorMessage, "labelErrorMessage");
            this.labelErrorMessage.ForeColor = System.Drawing.Color.Red;
            this.labelErrorMessage.Name = "labelErrorMessage";
            // 
            // elementHostPassword
            // 
            resources.ApplyResources(this.elementHostPassword, "elementHostPassword");
            this.elementHostPassword.Name = "elementHostPassword";
            this.elementHostPassword.Child = this.wpfPasswordBox;
            // 
            // MediaFireLoginForm
            // 
            this.AcceptButton = this.buttonLogin;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.elementHostPassword);
            this.Controls.Add(this.labelErrorMessage);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.linkLabelPP);
            this.Controls.Add(this.linkLabelToS);
            this.Controls.Add(this.pictureBoxLine2);
            this.Controls.Add(this.linkLabelAccess);
            this.Controls.Add(this.labelLogin);
            this.Controls.Add(this.pictureBoxLine1);
            this.Controls.Add(this.buttonSignUp);
            this.Controls.Add(this.pictureBoxLogo);
            this.Controls.Add(this.buttonLogin);
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.textBoxUsername);
            this.Controls.Add(this.labelUsername);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MediaFireLoginForm";
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLogo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLine1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLine2)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelUsername;
        private System.Windows.Forms.TextBox textBoxUsername;
        private System.Windows.Forms.Label labelPassword;
        private System.Windows.Forms.Button buttonLogin;
        private System.Windows.Forms.PictureBox pictureBoxLogo;
        private System.Windows.Forms.Button buttonSignUp;
        private System.Windows.Forms.PictureBox pictureBoxLine1;
        private System.Windows.Forms.Label labelLogin;
        private System.Windows.Forms.LinkLabel linkLabelAccess;
        private System.Windows.Forms.PictureBox pictureBoxLine2;
        private System.Windows.Forms.LinkLabel linkLabelToS;
        private System.Windows.Forms.LinkLabel linkLabelPP;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label labelErrorMessage;
        private System.Windows.Forms.Integration.ElementHost elementHostPassword;
        private WPFPasswordBox wpfPasswordBox;
        
        #endregion
    }
}
