namespace CloudStoragePicker.FTP
{
    partial class FTPProxySetupForm
    {
        /// <summary>
        /// 필수 디자이너 변수입니다.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 사용 중인 모든 리소스를 정리합니다.
        /// </summary>
        /// <param name="disposing">관리되는 리소스를 삭제해야 하면 true이고, 그렇지 않으면 false입니다.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form 디자이너에서 생성한 코드

        /// <summary>
        /// 디자이너 지원에 필요한 메서드입니다.
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FTPProxySetupForm));
            groupBox1 = new System.Windows.Forms.GroupBox();
            labelErrorMessage = new System.Windows.Forms.Label();
            label5 = new System.Windows.Forms.Label();
            elementHostPassword = new System.Windows.Forms.Integration.ElementHost();
            wpfPasswordBox = new CloudStoragePicker.RALMETIA.WPFUI.Controls.WPFPasswordBox();
            textBoxProxyHost = new System.Windows.Forms.TextBox();
            label4 = new System.Windows.Forms.Label();
            textBoxProxyPort = new System.Windows.Forms.TextBox();
            label3 = new System.Windows.Forms.Label();
            comboBoxProxyType = new System.Windows.Forms.ComboBox();
            label2 = new System.Windows.Forms.Label();
            textBoxProxyUserName = new System.Windows.Forms.TextBox();
            label1 = new System.Windows.Forms.Label();
            checkBoxIEDefaults = new System.Windows.Forms.CheckBox();
            buttonOK = new System.Windows.Forms.Button();
            groupBox1.SuspendLayout();
            SuspendLayout();
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(labelErrorMessage);
            groupBox1.Controls.Add(label5);
            groupBox1.Controls.Add(elementHostPassword);
            groupBox1.Controls.Add(textBoxProxyHost);
            groupBox1.Controls.Add(label4);
            groupBox1.Controls.Add(textBoxProxyPort);
            groupBox1.Controls.Add(label3);
            groupBox1.Controls.Add(comboBoxProxyType);
            groupBox1.Controls.Add(label2);
            groupBox1.Controls.Add(textBoxProxyUserName);
            groupBox1.Controls.Add(label1);
            groupBox1.Controls.Add(checkBoxIEDefaults);
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            // 
            // labelErrorMessage
            // 
            resources.ApplyResources(labelErrorMessage, "labelErrorMessage");
            labelErrorMessage.ForeColor = System.Drawing.Color.Red;
            labelErrorMessage.Name = "labelErrorMessage";
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // elementHostPassword
            // 
            resources.ApplyResources(elementHostPassword, "elementHostPassword");
            elementHostPassword.Name = "elementHostPassword";
            elementHostPassword.Child = wpfPasswordBox;
            // 
            // textBoxProxyHost
            // 
            resources.ApplyResources(textBoxProxyHost, "textBoxProxyHost");
            textBoxProxyHost.Name = "textBoxProxyHost";
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // textBoxProxyPort
            // 
            resources.ApplyResources(textBoxProxyPort, "textBoxProxyPort");
            textBoxProxyPort.Name = "textBoxProxyPort";
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // comboBoxProxyType
            // 
            comboBoxProxyType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(comboBoxProxyType, "comboBoxProxyType");
            comboBoxProxyType.FormattingEnabled = true;
            comboBoxProxyType.Items.AddRange(new object[] { resources.GetString("comboBoxProxyType.Items"), resources.GetString("comboBoxProxyType.Items1"), resources.GetString("comboBoxProxyType.Items2") });
            comboBoxProxyType.Name = "comboBoxProxyType";
            comboBoxProxyType.SelectedIndexChanged += comboBoxProxyType_SelectedIndexChanged;
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // textBoxProxyUserName
            // 
            resources.ApplyResources(textBoxProxyUserName, "textBoxProxyUserName");
            textBoxProxyUserName.Name = "textBoxProxyUserName";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // checkBoxIEDefaults
            // 
            checkBoxIEDefaults.Checked = true;
            checkBoxIEDefaults.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(checkBoxIEDefaults, "checkBoxIEDefaults");
            checkBoxIEDefaults.Name = "checkBoxIEDefaults";
            checkBoxIEDefaults.UseVisualStyleBackColor = true;
            checkBoxIEDefaults.CheckedChanged += checkBoxIEDefaults_CheckedChanged;
            // 
            // buttonOK
            // 
            resources.ApplyResources(buttonOK, "buttonOK");
            buttonOK.Name = "buttonOK";
            buttonOK.UseVisualStyleBackColor = true;
            buttonOK.Click += buttonOK_Click;
            // 
            // FTPProxySetupForm
            // 
            AcceptButton = buttonOK;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            BackColor = System.Drawing.SystemColors.ControlLightLight;
            Controls.Add(buttonOK);
            Controls.Add(groupBox1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FTPProxySetupForm";
            ShowInTaskbar = false;
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBoxProxyUserName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox checkBoxIEDefaults;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Label labelErrorMessage;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox comboBoxProxyType;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBoxProxyPort;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox textBoxProxyHost;
        private System.Windows.Forms.Integration.ElementHost elementHostPassword;
        private CloudStoragePicker.RALMETIA.WPFUI.Controls.WPFPasswordBox wpfPasswordBox;
    }
}
