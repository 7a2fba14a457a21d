/*
 * Lets the user edit proxy settings for a connection and reads them back through properties once
 * the dialog closes. The checkbox stands for "no proxy": the constructor checks it when given
 * ProxyTypes.None, and while it is checked every property returns None, empty or zero values,
 * whatever the fields hold. The OK handler validates the fields only when the box is unchecked.
 * The proxy password arrives converted with ToBase64 and is shown after FromBase64; ProxyPassword
 * applies ToBase64 again on the way out.
 */
using System;
using Renci.SshNet;
using SecureStringOperations;
using System.Windows.Forms;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using CloudStorageService;
using CloudStoragePicker.RALMETIA;
using CloudStoragePicker.RALMETIA.WPFUI.Controls;

namespace CloudStoragePicker.FTP
{
    internal partial class FTPProxySetupForm : DialogForm
    {
        /// <summary>
        /// The password box is a WPF control hosted in an ElementHost; the `as` cast yields null if
        /// the host's child is a different type.
        /// </summary>
        WPFPasswordBox passwordBox => elementHostPassword.Child as WPFPasswordBox;

        public FTPProxySetupForm(ProxyTypes proxyTypes, string proxyHost, int proxyPort, string proxyUserName, MelveRix proxyPassword)
        {
            InitializeComponent();

            checkBoxIEDefaults.Checked = proxyTypes == ProxyTypes.None;
            if (!checkBoxIEDefaults.Checked)
            {
                // The combo index is the enum value minus one, so an enum value of 2 selects item
                // 1; the ProxyTypes getter adds the one back.
                comboBoxProxyType.SelectedIndex = (int)proxyTypes - 1;
            }
            else
            {
                // The designer already starts the box checked, so assigning true changes nothing
                // and raises no CheckedChanged; the password box has to be disabled here directly.
                passwordBox.IsEnabled = false;
                passwordBox.IsHideEyeball = true;
            }

            textBoxProxyHost.Text = proxyHost;
            // A port of 0 means "not set" and is shown as an empty field.
            textBoxProxyPort.Text = proxyPort == 0 ? string.Empty : proxyPort.ToString();
            textBoxProxyUserName.Text = proxyUserName;
            passwordBox.SetText(proxyPassword.FromBase64().ToString());
            WzFlatUtils.InitFlatForm(this);
        }

        public ProxyTypes ProxyTypes
        {
            get
            {
                if (checkBoxIEDefaults.Checked)
                    return ProxyTypes.None;
                else
                    return (ProxyTypes)comboBoxProxyType.SelectedIndex + 1;
            }
        }

        public string ProxyHost
        {
            get
            {
                if (checkBoxIEDefaults.Checked)
                    return string.Empty;
                else
                    return textBoxProxyHost.Text;
            }
        }

        public int ProxyPort
        {
            get
            {
                if (checkBoxIEDefaults.Checked)
                    return 0;
                else
                {
                    int proxyPort = 0;
                    // TryParse leaves 0 on failure, so an empty or non-numeric port reads as 0.
                    int.TryParse(textBoxProxyPort.Text, out proxyPort);
                    return proxyPort;
                }
            }
        }

        public string ProxyUserName
        {
            get
            {
                if (checkBoxIEDefaults.Checked)
                    return string.Empty;
                else
                    return textBoxProxyUserName.Text;
            }
        }

        public MelveRix ProxyPassword
        {
            get
            {
                if (checkBoxIEDefaults.Checked)
                    return new MelveRix(new System.Security.SecureString());
                else
                    return passwordBox.SecurePassword.ToBase64();
            }
        }

        /// <summary>
        /// Unchecking enables every field. Checking clears and disables them all, so no old values
        /// stay behind the "no proxy" state.
        /// </summary>
        private void checkBoxIEDefaults_CheckedChanged(object sender, EventArgs e)
        {
            if (sender as CheckBox == checkBoxIEDefaults)
            {
                if (checkBoxIEDefaults.CheckState == CheckState.Unchecked)
                {
                    comboBoxProxyType.Enabled = true;
                    textBoxProxyHost.Enabled = true;
                    textBoxProxyPort.Enabled = true;
                    textBoxProxyUserName.Enabled = true;
                    passwordBox.IsEnabled = true;
                    passwordBox.IsHideEyeball = false;
                    checkBoxIEDefaults.Focus();
                }
                else
                {
                    // This raises SelectedIndexChanged. Because the box is already checked,
                    // ProxyTypes returns None there, so no default port is filled in, and the port
                    // field is cleared anyway.
                    comboBoxProxyType.SelectedIndex = -1;
                    textBoxProxyHost.Clear();
                    textBoxProxyPort.Clear();
                    textBoxProxyUserName.Clear();
                    passwordBox.Clear();

                    comboBoxProxyType.Enabled = false;
                    textBoxProxyHost.Enabled = false;
                    textBoxProxyPort.Enabled = false;
                    textBoxProxyUserName.Enabled = false;
                    passwordBox.IsEnabled = false;
                    passwordBox.IsHideEyeball = true;
                }
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (checkBoxIEDefaults.CheckState == CheckState.Unchecked)
            {
                if (comboBoxProxyType.SelectedIndex < 0)
                {
                    labelErrorMessage.Visible = true;
                    labelErrorMessage.Focus();
                    return;
                }
                else if (string.IsNullOrEmpty(ProxyHost) || ProxyHost.Contains(",") || ProxyHost.Contains("|"))
                {
                    labelErrorMessage.Visible = true;
                    textBoxProxyHost.Clear();
                    textBoxProxyHost.Focus();
                    return;
                }
                else
                {
                    int port = 0;
                    // The port must parse and lie between 0 and 65535. For example, "70000" and ""
                    // are rejected, while "0" passes.
                    if (!int.TryParse(textBoxProxyPort.Text, out port) || port < 0 || port > UInt16.MaxValue)
                    {
                        labelErrorMessage.Visible = true;
                        textBoxProxyPort.Clear();
                        textBoxProxyPort.Focus();
                        return;
                    }
                }
            }
            // Setting DialogResult closes the modal dialog. Every failed check above returns
            // before this point, so the dialog stays open with the error label shown.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Picking a type overwrites the port field with that type's usual port: 80 for Http and
        /// 1080 for Socks4 or Socks5. A port the user typed earlier is lost.
        /// </summary>
        private void comboBoxProxyType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.ProxyTypes == ProxyTypes.Http)
            {
                textBoxProxyPort.Text = "80";
            }
            if (this.ProxyTypes == ProxyTypes.Socks4)
            {
                textBoxProxyPort.Text = "1080";
            }
            if (this.ProxyTypes == ProxyTypes.Socks5)
            {
                textBoxProxyPort.Text = "1080";
            }
        }
    }
}
