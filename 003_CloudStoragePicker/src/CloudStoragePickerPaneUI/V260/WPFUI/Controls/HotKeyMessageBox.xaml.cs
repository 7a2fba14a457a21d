/*
 * Shows a modal prompt with an icon, a message and an optional checkbox, and saves the checkbox
 * choice per prompt name as a string value under a current-user registry key. Each static Show
 * overload builds the window and first reads the stored value; when that value is nonzero it skips
 * the dialog and returns false. Otherwise it shows the dialog modally and then writes the checkbox
 * state back. The write happens only when the user answered with Yes, No or Return, which clear
 * _isCancel; closing with Escape or the window frame leaves the stored value untouched.
 */
using CloudStoragePicker;
using Microsoft.Win32;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SystemIcons = CloudStoragePickerPaneUI.WPFUI.Controls.SystemIcons;

namespace CloudStoragePickerPaneUI.V260.WPFUI.Controls
{
	/// <summary>
	/// Interaction logic for HotKeyMessageBox.xaml
	/// </summary>
	public partial class HotKeyMessageBox : Window
	{
       #region 一bool
        /// <summary>
        /// Subkey under HKEY_CURRENT_USER that holds one value per named prompt; it is opened but
        /// never created here, so if it is absent no choice is read or saved.
        /// </summary>
        private const string WzKey = @"Software\QuavoTor Computing\Quavotor\caution";
        /// <summary>
        /// Value name under WzKey; it stays empty when none is given, which addresses the key's
        /// default (unnamed) value.
        /// </summary>
        private string _registerName = string.Empty;
        /// <summary>
        /// Starts true and is cleared only by an explicit answer; SetRegisterValue checks it so
        /// that a dismissed dialog saves nothing.
        /// </summary>
        private bool _isCancel = true;
        #endregion

        #region 构造函数
        public HotKeyMessageBox()
        {
            InitializeComponent();
        }

        public HotKeyMessageBox(IntPtr owner, string content, SystemIcons icon, string title,
            bool isCheckBoxVis, string dontAskAgainText,string registerName): this()
        {
            SetWindowStartupCenterExtension.SetWindowStartupCenter(this, owner);

            contentText.Text = content;
            iconImage.Source = IconToImageConvert(icon);
            if (!string.IsNullOrEmpty(title))
            {
                Title = title;
            }

            // Hidden rather than Collapsed, so the checkbox keeps its layout space when not shown.
            askCheckBox.Visibility = isCheckBoxVis ? Visibility.Visible : Visibility.Hidden;
            if (!string.IsNullOrEmpty(dontAskAgainText))
            {
                askCheckBox.Content = dontAskAgainText;
            }
            // A null or empty name keeps the string.Empty default instead of storing null.
            if (!string.IsNullOrEmpty(registerName))
            {
                _registerName = registerName;
            }
        }

        /// <summary>
        /// SystemIcons 到 ImageSource 的转换
        /// </summary>
		/// <param name="icon">用于系统信息的图标的 System.Drawing.Icon 提示。</param>
		/// <returns></returns>
        private ImageSource IconToImageConvert(SystemIcons icon)
        {
            // Maps each member of the custom enum to the matching System.Drawing stock icon; the
            // empty Int32Rect takes the whole icon.
            switch(icon)
            {
                case SystemIcons.Application:
                    return Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Application.Handle,
                                new Int32Rect(), BitmapSizeOptions.FromEmptyOptions());
                case SystemIcons.Asterisk:
                    return Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Asterisk.Handle,
                                new Int32Rect(), BitmapSizeOptions.FromEmptyOptions());
                case SystemIcons.Error:
                    return Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Error.Handle,
                                new Int32Rect(), BitmapSizeOptions.FromEmptyOptions());
                case SystemIcons.Exclamation:
                    return Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Exclamation.Handle,
                                new Int32Rect(), BitmapSizeOptions.FromEmptyOptions());
                case SystemIcons.Hand:
                    return Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Hand.Handle,
                                new Int32Rect(), BitmapSizeOptions.FromEmptyOptions());
                case SystemIcons.Information:
                    return Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Information.Handle,
                                new Int32Rect(), BitmapSizeOptions.FromEmptyOptions());
                case SystemIcons.Question:
                    return Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Question.Handle,
                                new Int32Rect(), BitmapSizeOptions.FromEmptyOptions());
                case SystemIcons.Warning:
                    return Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Warning.Handle,
                                new Int32Rect(), BitmapSizeOptions.FromEmptyOptions());
                case SystemIcons.WinLogo:
                    return Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.WinLogo.Handle,
                                new Int32Rect(), BitmapSizeOptions.FromEmptyOptions());
                case SystemIcons.Shield:
                return Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Shield.Handle,
                                new Int32Rect(), BitmapSizeOptions.FromEmptyOptions());
                // Any value outside the listed members yields null, leaving the image empty.
                default:
                    return null;
            }
        }

        #endregion

        #region 事件处理
        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            // Clearing _isCancel lets SetRegisterValue save the checkbox; setting DialogResult on
            // a modal window also closes it.
            _isCancel = false;
            DialogResult = true;
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            _isCancel = false;
            DialogResult = false;
        }
        #endregion

        #region 公共函数
        /// <summary>
        /// 热键提示框
        /// </summary>
        /// <returns>true表示热键被按下，false表示热键未被按下。</returns>
        public static bool Show(IntPtr owner, string content, SystemIcons icon)
        {
            // Title, don't-ask text and name are all null, so the checkbox is hidden and the
            // registry check and save use the key's default value.
            HotKeyMessageBox hotKeyBox = new HotKeyMessageBox(owner, content, icon, null, false, null, null);

            //根据注册表检查对话框是否显示
            if (hotKeyBox.CheckRegisterValue() == true)
                return false;

            // Blocks until the window closes; the registry write must come after it so it sees the
            // final checkbox state and _isCancel.
            hotKeyBox.ShowDialog();
            hotKeyBox.SetRegisterValue();
            // Yes and Return give true, No and Escape give false, and a window closed from its
            // frame leaves DialogResult null, which also becomes false.
            return hotKeyBox.DialogResult.GetValueOrDefault();
        }

        public static bool Show(IntPtr owner, string content, SystemIcons icon, string registerName,
            string dontAskAgainText = null, string title = null)
        {
            // In this overload the checkbox is always visible, so the user can opt out of future
            // prompts stored under registerName.
            HotKeyMessageBox hotKeyBox = new HotKeyMessageBox(owner, content, icon, title, true, dontAskAgainText,registerName);

            //根据注册表检查对话框是否显示
            if (hotKeyBox.CheckRegisterValue() == true)
                return false;

            hotKeyBox.ShowDialog();
            hotKeyBox.SetRegisterValue();
            return hotKeyBox.DialogResult.GetValueOrDefault();
        }

        /// <summary>
        /// Returns true, meaning Show skips the dialog, only when the stored value parses to a
        /// nonzero integer. For example, "1" skips the dialog, while "0" shows it.
        /// </summary>
        private bool CheckRegisterValue()
        {
            bool needShow = false;
            using (RegistryKey reg = Registry.CurrentUser.OpenSubKey(WzKey, true))
            {
                if (reg != null)
                {
                    int tempValue = -1;
                    // A failed parse, including a missing or non-string value, sets tempValue to
                    // 0, so the -1 guard below only filters a stored "-1". Every such case leaves
                    // needShow false.
                    int.TryParse(reg.GetValue(_registerName) as string, out tempValue);
                    if (tempValue != -1)
                        needShow = Convert.ToBoolean(tempValue);
                }
            }
            return needShow;
        }

        private void SetRegisterValue()
        {
            // Nothing is saved unless the user answered explicitly.
            if (_isCancel)
                return;

            using (RegistryKey reg = Registry.CurrentUser.OpenSubKey(WzKey, true))
            {
                if (reg != null)
                {
                    // Stores "1" when checked and "0" when unchecked or indeterminate (null), the
                    // same format CheckRegisterValue parses.
                    reg.SetValue(_registerName, Convert.ToInt32(askCheckBox.IsChecked).ToString());
                }
            }
        }

        #endregion

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Alt-modified keys arrive as Key.System, with the real key in SystemKey.
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (key == Key.Escape)
            {
                // Escape answers No without clearing _isCancel, so unlike the No button it does
                // not save the checkbox.
                DialogResult =  false;
                Close();
            }
            else if (key == Key.Return)
            {
                _isCancel = false;
                DialogResult =  true;
                Close();
            }
            // Every key is marked handled, including keys this handler ignores.
            e.Handled = true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Yes takes focus first, matching Return as the accept key.
            yesBtn.Focus();
        }
    }
}
