/*
 * Shows a modal notice whose text, layout and images come from the form's localized resources,
 * with only the title and the icon image supplied by the caller. The constructor is private, so
 * the static ShowDisableConversionDialog is the only way to use the form: it builds the dialog,
 * shows it modally and disposes it once it closes.
 */
namespace MiraTia.Utils
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Show a message box.
    /// </summary>
    public class AdminPolicyMessage : DialogForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The button of dialog.
        /// </summary>
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.PictureBox pictureBoxAdminPolicy;
        private System.Windows.Forms.Label labelConversionDisable;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label labelDetailMessageFirst;
        private System.Windows.Forms.Label labelDetailMessageSecond;

        /// <summary>
        /// Initializes a new instance of the AdminPolicyMessage class.
        /// </summary>
        /// <param name="product">The title of dialog.</param>
        /// <param name="icon">The icon of dialog.</param>
        private AdminPolicyMessage(string product, System.Drawing.Icon icon)
        {
            // Only the designer setup runs inside the UILanguage scope, so the resource lookups
            // happen there.
            using (new UILanguage())
            {
                this.InitializeComponent();
            }

            // This is set after InitializeComponent, so the product name replaces any caption that
            // ApplyResources gave the form.
            this.Text = product;
            // A null icon throws a NullReferenceException here, before the dialog is ever shown.
            this.pictureBoxAdminPolicy.Image = icon.ToBitmap();
        }

        /// <summary>
        /// Show a message box dialog.
        /// </summary>
        /// <param name="parent">The owner of the dialog.</param>
        /// <param name="product">The title of dialog.</param>
        /// <param name="icon">The icon of dialog.</param>
        public static void ShowDisableConversionDialog(IWin32Window parent, string product, Icon icon)
        {
            // ShowDialog does not dispose a modal form, so the using block releases it. The result
            // is ignored: buttonOK is both the AcceptButton and a DialogResult.OK button, so Enter
            // or a click simply closes the dialog.
            using (AdminPolicyMessage dlg = new AdminPolicyMessage(product, icon))
            {
                dlg.ShowDialog(parent);
            }
        }

        /// <summary>
        /// Clean up any used resources.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed.</param>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so this null check is what keeps
            // disposal from failing.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdminPolicyMessage));
            this.buttonOK = new System.Windows.Forms.Button();
            this.pictureBoxAdminPolicy = new System.Windows.Forms.PictureBox();
            this.labelConversionDisable = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.labelDetailMessageFirst = new System.Windows.Forms.Label();
            this.labelDetailMessageSecond = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxAdminPolicy)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // pictureBoxAdminPolicy
            // 
            resources.ApplyResources(this.pictureBoxAdminPolicy, "pictureBoxAdminPolicy");
            this.pictureBoxAdminPolicy.Name = "pictureBoxAdminPolicy";
            this.pictureBoxAdminPolicy.TabStop = false;
            // 
            // labelConversionDisable
            // 
            resources.ApplyResources(this.labelConversionDisable, "labelConversionDisable");
            this.labelConversionDisable.ForeColor = System.Drawing.Color.RoyalBlue;
            this.labelConversionDisable.Name = "labelConversionDisable";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Controls.Add(this.buttonOK);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // labelDetailMessageFirst
            // 
            resources.ApplyResources(this.labelDetailMessageFirst, "labelDetailMessageFirst");
            this.labelDetailMessageFirst.Name = "labelDetailMessageFirst";
            // 
            // labelDetailMessageSecond
            // 
            resources.ApplyResources(this.labelDetailMessageSecond, "labelDetailMessageSecond");
            this.labelDetailMessageSecond.Name = "labelDetailMessageSecond";
            // 
            // AdminPolicyMessage
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.labelDetailMessageSecond);
            this.Controls.Add(this.labelDetailMessageFirst);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.labelConversionDisable);
            this.Controls.Add(this.pictureBoxAdminPolicy);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AdminPolicyMessage";
            this.ShowIcon = false;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxAdminPolicy)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
